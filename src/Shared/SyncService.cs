/*
 * Synchronises the practitioner's patients, patient records and exemptions from the remote service
 * into the AppData database. SyncAll refreshes the practitioner, then runs Sync for each entity
 * type. Each Sync first pulls active items published since the newest stored one and saves them,
 * then pulls deleted items since a stored watermark and deletes them locally. Paging is driven by
 * the hasNextItems and nextStartIndex values in each XML response. A successful run records
 * LastSyncDate, which MustSync uses to skip syncing within the hour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using cyriLia.Certificati.Code.Data;
using cyriLia.Certificati.Core;
using cyriLia.Certificati.Core.Business;
using cyriLia.Certificati.Core.Model;
using Android.Views;
using Android.Content;
using SQLite;
using ModernHttpClient;
using cyriLia.Certificati.Core.Client;

namespace cyriLia.Certificati.Shared
{
	public class SyncService
	{
		NvcClient _client;

		/// <summary>
		/// Cached after the first successful read, so later SyncAll calls on this instance skip
		/// pm.Read.
		/// </summary>
		Practitioner CurrentPractitioner;

		public SyncService ()
		{
			_client = new NvcClient ();
		}

		public bool MustSync ()
		{
			if (Reachability.InternetConnectionStatus () == NetworkStatus.NotReachable)
				return false;

			var _connCache = ConnectionProvider.Get(Databases.AppData);

			var LastSyncDate = _connCache.Find<GlobalSettings>(gs => gs.Key == "LastSyncDate");
			if (LastSyncDate != null) {
				DateTime lastDate = DateTime.ParseExact (LastSyncDate.Value, Constants.DateTimeFormat, null);
				// Skips syncing only when the last sync was on today's date and less than 60
				// minutes of clock time earlier: last at 10:00 and now 10:45 gives 45, so no sync.
				// A missing record or yesterday's date syncs.
				if (lastDate.Day == DateTime.Now.Day)
					if (lastDate.Month == DateTime.Now.Month)
						if (lastDate.Year == DateTime.Now.Year)
							if (DateTime.Now.TimeOfDay.TotalMinutes - lastDate.TimeOfDay.TotalMinutes < 60)
								return false;
						
			}
			return true;
		}

		public static void ResetSync ()
		{
			try {
				var _connCache = ConnectionProvider.Get (Databases.AppData);

				// Only an existing record is rewritten; setting it to DateTime.MinValue makes
				// MustSync's same-day check fail, so the next check syncs. Failures here are
				// ignored.
				if (_connCache.Find<GlobalSettings> (gs => gs.Key == "LastSyncDate") != null)
					_connCache.InsertOrReplace (
						new GlobalSettings{Key="LastSyncDate", Value = DateTime.MinValue.ToString(Constants.DateTimeFormat)});
			} catch (Exception) {
			}
		}

		public void SyncAll ()
		{
			var _connCache = ConnectionProvider.Get (Databases.AppData);
			var items = _connCache.Table<GlobalSettings>();

			GlobalSettings LastSyncDate = items.FirstOrDefault (gs => gs.Key == "LastSyncDate");
			
			if(LastSyncDate == null)
				LastSyncDate = new GlobalSettings{Key="LastSyncDate", Value = DateTime.MinValue.ToString(Constants.DateTimeFormat)};

			var practitionerIdFull = _client.Account.Properties ["practitionerId"];
			// The stripped id is used for the practitioner lookup, while the full URN is what the
			// entity queries filter on.
			var practitionerId = practitionerIdFull.Replace ("urn:rete.valvivex.it:personnelregistry:personnel:", "");
		
			var monitorInfo = new MonitorInfo ();
			monitorInfo.Start = DateTime.Now;
			
			DateTime syncDate;
			if (DateTime.TryParse (LastSyncDate.Value, out syncDate))
				monitorInfo.LastSuccessful = syncDate;
			
			var pm = new PractitionerManager ();
			try {
				pm.Sync (practitionerId);
			} catch (Exception ex) {
				// A failed practitioner refresh is tolerated when a local copy can be read; only
				// when there is no practitioner at all is the failure traced and thrown.
				if ((CurrentPractitioner ?? (CurrentPractitioner = pm.Read (practitionerId))) == null)
					throw Diagnostics.TraceAndRethrow (ex, monitorInfo);
			} finally {
				// Runs on every path so the monitor data carries the practitioner, which
				// TraceAndRethrow needs before it sends a report.
				monitorInfo.Practitioner = CurrentPractitioner ?? (CurrentPractitioner = pm.Read (practitionerId));
			}

			try {
				MessagingCenter.Send<object, string> (ApplicationController.Current, Messages.LongRunningProcessStarted, "SyncAll");

				// Each type is fully synced before the next; an exception stops the remaining
				// types and leaves LastSyncDate unchanged, so MustSync will ask for a retry.
				Sync<Patient> (practitionerIdFull, monitorInfo, Constants.Master.Addresses.Patients);
				Sync<PatientRecord> (practitionerIdFull, monitorInfo, Constants.Master.Addresses.Secrets);
				Sync<PatientExemption> (practitionerIdFull, monitorInfo, Constants.Master.Addresses.PatientExemption);

				monitorInfo.Finish = monitorInfo.LastSuccessful = DateTime.Now;
				monitorInfo.Status = "success";

				LastSyncDate.Value = monitorInfo.LastSuccessful.ToString (Constants.DateTimeFormat);
				_connCache.InsertOrReplace (LastSyncDate);

				MonitorClient.SendAsync(monitorInfo);
			} catch (MonitorException) {
				//ignoro questo errore perchè blocca il processo di sincronizzazione
			} catch (Exception ex) {
				// Other failures are traced with the monitor data and thrown; the stopped message
				// in finally is sent in every case.
				throw Diagnostics.TraceAndRethrow (ex, monitorInfo);
			} finally {
				MessagingCenter.Send<object,string> (ApplicationController.Current, Messages.LongRunningProcessStopped, "SyncAll");
			}
		}

		public void Sync<TEntity> (string practitionerId, MonitorInfo monitorInfo, string relativeAddress)
			where TEntity : IEntity, new()
		{
			if (Reachability.InternetConnectionStatus () != NetworkStatus.NotReachable) {

				// One parameters object is shared by both passes: PublishedMax is fixed once, so
				// the active and deleted fetches share the same upper bound, while each pass
				// overwrites PublishedMin and Status.
				var parameters = new RetrieveParameters {
					PractitionerId = practitionerId, 
					PublishedMax = DateTime.Now, 
					RelativeAddress = relativeAddress
				};

				SyncActive<TEntity> (parameters, monitorInfo);
				SyncDeleted<TEntity> (parameters, monitorInfo);
			}
		}

		void SyncActive<TEntity> (RetrieveParameters parameters, MonitorInfo monitorInfo) where TEntity : IEntity, new()
		{
			/* NOTA BENE:
		   		Questo codice si interessa di recuperare **SOLTANTO GLI ELEMENTI ATTIVI**
		 	 */

			parameters.PublishedMin = DateTime.SpecifyKind (DAL<TEntity>.GetLastPublishedDateForActive (), DateTimeKind.Local).AddSeconds (1);
			// PublishedMin is one second past the newest stored date, so that item is not fetched
			// again: newest 10:00:00 gives 10:00:01. An empty table starts just after
			// DateTime.MinValue.
			parameters.Status = "Active";

			// Each page is saved as it arrives, and its row count is added to Updated.
			Sync<TEntity> (parameters, result => monitorInfo.Updated += DAL<TEntity>.Save (result.ToArray ()));
		}

		void SyncDeleted<TEntity> (RetrieveParameters parameters, MonitorInfo monitorInfo) where TEntity : IEntity, new()
		{
			/* NOTA BENE:
				Questo codice si interessa di recuperare **ELEMENTI ELIMINATI**, 
				identificati dalla data massima di pubblicazione (presa dai settings, sulla chiave LastSyncDate.<Tipo>.Deleted) 
				e aggiornando il datamassimo di pubblicazione mano a mano che ripulisce il DB delle risorse eliminate
			 */
			DateTime lastDeletedPublishedDate;
			try {
				// A missing setting yields MinValue plus one second; a stored value that cannot be
				// parsed falls back to MinValue.
				lastDeletedPublishedDate = DAL<TEntity>.GetLastPublishedDateForDeleted ();
				lastDeletedPublishedDate = lastDeletedPublishedDate.AddSeconds (1);
			} catch {
				lastDeletedPublishedDate = DateTime.MinValue;
			}

			parameters.PublishedMin = lastDeletedPublishedDate;
			parameters.Status = "Deleted";

			bool lastDateHasChanged = false;
			Sync<TEntity> (parameters, result => {
				foreach (var entity in result) {
					monitorInfo.Deleted += DAL<TEntity>.Delete (entity.Id);
					// The watermark moves to the newest LastPublishedDate seen across all pages
					// and is stored, with its UTC offset, only if it moved, so the next run
					// resumes after it.
					if (entity.LastPublishedDate > lastDeletedPublishedDate) {
						lastDeletedPublishedDate = entity.LastPublishedDate;
						lastDateHasChanged = true;
					}
				}
			});

			if (lastDateHasChanged)
				DAL<TEntity>.SetLastPublishedDateForDeleted (XmlConvert.ToString (lastDeletedPublishedDate, "yyyy-MM-ddTHH:mm:sszzz"));
		}

		IEnumerable<T> Sync<T> (RetrieveParameters parameters, Action<IEnumerable<T>> onretrieve) where T : IEntity, new()
		{
			// Pages are fetched until a response no longer reports hasNextItems as true;
			// onretrieve handles each page before the next request, and all pages are also
			// collected into the returned list.
			var nextStartIndex = 0;
			var hasNext = false;

			var list = new List<T>();
			do {
				var result = RetrieveByPage<T> (parameters, ref nextStartIndex, out hasNext);
				onretrieve (result);
				list.AddRange (result);
			} while (hasNext);

			return list;
		}

		bool IsAuthenticated ()
		{
			return _client != null && _client.Account != null;
		}

		IEnumerable<T> RetrieveByPage<T> (RetrieveParameters parameters, ref int nextStartIndex, out bool hasNext) where T : IEntity, new()
		{
			hasNext = false;

			// Without an account this returns an empty page with hasNext false, which ends the
			// paging loop.
			if (!IsAuthenticated ())
				return new List<T> ();

			var min = XmlConvert.ToString (parameters.PublishedMin, Constants.DateTimeFormat);
			var max = XmlConvert.ToString (parameters.PublishedMax, Constants.DateTimeFormat);

			// The practitioner id fills both owner parameters, and the status is turned into a
			// status URN.
			var queryString = string.Format (
				"start-index={0}&published-min={1}&published-max={2}&patientrecordowner={3}&owner={3}&status={4}",
				nextStartIndex, min, max, parameters.PractitionerId, "urn:rete.valvivex.it:metadata:status:" + 
				parameters.Status);
			
			var document = XDocument.Load (_client.Get(parameters.RelativeAddress, queryString));
			
			// Elements are matched by local name anywhere in the response, ignoring namespaces;
			// when either element is absent, hasNext stays false or nextStartIndex keeps its
			// value.
			var hasNextItems = document.Descendants ().FirstOrDefault (e => e.Name.LocalName == "hasNextItems");
			if (hasNextItems != null)
				hasNext = Convert.ToBoolean (hasNextItems.Value);
			
			var nextIndex = document.Descendants ().FirstOrDefault (e => e.Name.LocalName == "nextStartIndex");
			if (nextIndex != null)
				nextStartIndex = Convert.ToInt32 (nextIndex.Value);
			
			// Entries are built lazily: each entry becomes a new T filled by LoadFromXml when the
			// sequence is enumerated.
			return document.Descendants ().Where (n => n.Name.LocalName == "entry").Select (n => {
				var entity = new T ();
				entity.LoadFromXml (n);
				return entity;
			});
		}
	}
}
