/*
 * Opens and caches one SQLite connection per database name in a process-wide pool, and creates,
 * wipes and rekeys the database files under the app's database directory. The read-only base
 * database is opened without a key, and every other database goes through GetSecuredConnection.
 * That method opens the file with an encryption key; on failure it tries rekeying, then recreating
 * a non-database file, before giving up. Initialize clears the pool before deleting files, and
 * CreateDatabase then reopens the databases through Get to build the tables.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cyriLia.Certificati.Core;
using cyriLia.Certificati.Core.Model;
using Android.App;
using Microsoft.Data.Sqlite;
using System;
using SQLite;

namespace cyriLia.Certificati.Code.Data
{
	public class ConnectionProvider
	{
		/// <summary>
		/// Guards _connectionPool so two threads asking for the same database never both open and
		/// add a connection; the second Add would throw.
		/// </summary>
		static object poolLock = new object ();
		
		/// <summary>
		/// Keyed by the database name from Databases, not by path; ClearPool empties it.
		/// </summary>
		static IDictionary<string, SQLiteConnection> _connectionPool = new Dictionary<string, SQLiteConnection>();

		public static SQLiteConnection Get (string database)
		{
			lock (poolLock) {
				// Only the first call for a name opens a connection; later calls return the pooled
				// instance.
				if (!_connectionPool.ContainsKey (database))
				{
					SQLiteConnection conn;
					if (database != Databases.Base)
					{
						conn = GetSecuredConnection(GetDatabasePath(database));
					}
					else
					{
						// The base database is opened read-only and without a key; FullMutex
						// serializes use of the single pooled connection across threads, and the
						// true argument stores DateTime values as ticks.
						conn = new SQLiteConnection (
							GetDatabasePath (database), 
							SQLiteOpenFlags.ReadOnly | SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.SharedCache,
							true);
					}
					
					_connectionPool.Add (database, conn);
				}
				return _connectionPool[database];
			}
		}

		public static string GetDatabasePath (string database)
		{
			// For example, "data" maps to data.db inside DatabasePath.
			return Path.Combine (DatabasePath, database + ".db");
		}

		public static void Initialize()
		{
			// The pool is cleared first because the pooled connections would otherwise still hold
			// these files open while they are deleted.
			ClearPool();

			var path = GetDatabasePath(Databases.Base);
			var data = GetDatabasePath(Databases.AppData);
			var records = GetDatabasePath(Databases.ClinicalRecords);

			if (System.IO.File.Exists (path))
				System.IO.File.Delete (path);
			
			if (System.IO.File.Exists (data))
				System.IO.File.Delete (data);

			if (System.IO.File.Exists (records))
				System.IO.File.Delete (records);
		}

		public static void CreateDatabase()
		{
			// Get opens the database files afresh after Initialize; CreateTable creates each table
			// only if it does not exist yet.
			var conn = Get (Databases.AppData);
			conn.CreateTable<Patient> ();
			conn.CreateTable<PatientRecord> ();
			conn.CreateTable<PatientExemption> ();
			conn.CreateTable<PatientPostalCode> ();
			conn.CreateTable<GlobalSettings> ();
			conn.CreateTable<Practitioner> ();

			var connRecords = Get (Databases.ClinicalRecords);
			connRecords.CreateTable<SicknessNoteRete> ();
		}
			
		public static void ClearPool ()
		{
			// Null entries are skipped; every pooled connection is closed before the dictionary is
			// emptied, so the next Get opens a fresh one.
			foreach (var conn in _connectionPool.Where(c => c.Value != null).Select(c => c.Value))
				conn.Close ();
			
			_connectionPool.Clear ();
		}

		static SQLiteConnection GetSecuredConnection(string databasePath)
		{
			SQLiteConnection conn = null;

			var securityService = ApplicationController.Current.GetService<ISecurityService> ();
			var deviceInfo = ApplicationController.Current.GetService<IDeviceInfo> ();

			// The two rekey flags are cleared only after their rekey succeeds, so each successful
			// rekey happens at most once per call; tryMakeDatabase is set only after a
			// non-database file has been deleted.
			var tryChangePassword = true;
			var tryChangePasswordToArchiveId = true;
			var tryMakeDatabase = false;

			string databaseKey;
			// TryChangePassword below uses ArchiveId as the old key, so a file keyed with
			// ArchiveId can be moved onto the access code once one exists.
			if (securityService.HasAccessCode())
			{
				databaseKey = securityService.GetAccessCode ();
			}
			else
			{
				databaseKey = deviceInfo.ArchiveId;
			}
			while (true)
			{
				try
				{
					// The callback sets cipher_compatibility 3 as the connection opens;
					// TryChangePassword sets the same compatibility and kdf_iter values, so files
					// it rekeys can be read here.
					conn = new SQLiteConnection(
						new SQLiteConnectionString(
							databasePath, 
							true, 
							databaseKey, 
							null,
							(c) => { c.Execute ("PRAGMA cipher_compatibility = 3"); },
							null));
					
					conn.ExecuteScalar<int>("PRAGMA cipher_license = 'YOUR_CIPHER_LICENSE'");
					conn.Execute ("PRAGMA kdf_iter = '4000'");

					// TO CHECK ON FILE EXISTENCE AND TO FORCE EXCEPTIONS ETC
					conn.GetTableInfo ("patients");

					// The tables are built here only after a non-database file was deleted and
					// reopened, and the file-name suffix decides which tables to build.
					if (tryMakeDatabase)
					{
						Console.WriteLine ("checking db: " + databasePath);
						if (databasePath.EndsWith (Databases.AppData + ".db"))
						{
							Console.WriteLine ("checking tables on db: " + databasePath);
							conn.CreateTable<Patient> ();
							conn.CreateTable<PatientRecord> ();
							conn.CreateTable<PatientExemption> ();
							conn.CreateTable<PatientPostalCode> ();
							conn.CreateTable<GlobalSettings> ();

							conn.CreateTable<Practitioner> ();
						}
						if (databasePath.EndsWith (Databases.ClinicalRecords + ".db"))
						{
							Console.WriteLine ("checking tables on db: " + databasePath);
							conn.CreateTable<SicknessNoteRete> ();
						}
					}
					break;
				}
				catch (SQLiteException ex)
				{
					// Each failure closes the half-opened connection and tries the recovery steps
					// in order: rekey from ArchiveId to the current key, then rekey a file that
					// has no key, then delete a file SQLite does not recognise. After a successful
					// rekey, neither break nor continue runs, so the loop retries the open with
					// the new key.
					conn?.Close ();
					if (tryChangePassword && TryChangePassword(databasePath, deviceInfo.ArchiveId, databaseKey))
					{
						tryChangePassword = false;
					}
					else if (tryChangePasswordToArchiveId && TryChangePassword(databasePath, null, databaseKey))
					{
						tryChangePasswordToArchiveId = false;
					}
					else if (ex.Result == SQLite.SQLite3.Result.NonDBFile)
					{
						Console.WriteLine ("NonDBFile: "+databasePath);
						File.Delete (databasePath);
						tryMakeDatabase = true;
						continue;
					}
					else
					{
						// Any failure that neither rekey fixes and that is not a non-database file
						// propagates to the caller of Get.
						throw ex;
					}
				}
			}
			return conn;
		}
			
		internal static bool TryChangePassword(string databasePath, string oldPassword, string newPassword)
		{
			var connectionString = "Data Source=" + databasePath;
			SqliteConnection conn = null;
			try
			{
				conn = new SqliteConnection(connectionString);
				conn.Open ();
				
				// ////////////////////////////////
				// SET NEW PASSWORD ON THE DB
				// ////////////////////////////////
				var cmd = conn.CreateCommand();
				
				// raw sqlite does not accept parameters for setting the password, so we need to escape it within the command sring
				if (oldPassword != null)
				{
					// the old key opens the database with the cipher settings it was written with
					cmd.CommandText = "SELECT quote($oldPassword);";
					cmd.Parameters.AddWithValue("$oldPassword", oldPassword);
					cmd.CommandText = "PRAGMA key = " + (string)cmd.ExecuteScalar () + "; PRAGMA cipher_compatibility = 3; PRAGMA kdf_iter = '4000';";
					cmd.Parameters.Clear();
					cmd.ExecuteNonQuery ();
				}
				cmd.CommandText = "SELECT quote($newPassword);";
				cmd.Parameters.AddWithValue("$newPassword", newPassword);

				var quotedNewPassword = (string)cmd.ExecuteScalar ();
				cmd.CommandText = "PRAGMA rekey = " + quotedNewPassword;
				// clear cmd parameters, so the next ExecuteNonQuery will not result in: 
				// parameters not in use exception due to the previous use of parameters for the select quoted_new_password command
				cmd.Parameters.Clear(); 

				cmd.ExecuteNonQuery ();

				Console.WriteLine ("Password changed on " + databasePath);
				return true;
			}
			catch (Exception ex)
			{
				Console.WriteLine (ex.ToString ());
				return false;
			}
			finally
			{
				if (conn.State == System.Data.ConnectionState.Open) {
					conn.Close ();
					conn.Dispose ();
				}
			}
		}

		static string DatabasePath
		{
			get
			{
				// Only the directory of the path Android reports is kept; the "my-db" file name
				// just gives GetDatabasePath something to resolve.
				return Path.GetDirectoryName (Application.Context.GetDatabasePath ("my-db").AbsolutePath);
			}
		}
	}
}
