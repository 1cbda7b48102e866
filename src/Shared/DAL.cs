/*
 * Gives generic per-entity access to the encrypted AppData database, used by the sync code to find
 * where each fetch should resume and to save and delete entities by id. Active items resume from
 * the newest LastPublishedDate stored in T's own table. Deleted items resume from a watermark kept
 * in GlobalSettings.
 */
using System;
using System.Xml;
using System.Linq;
using cyriLia.Certificati.Core.Model;
using cyriLia.Certificati.Code.Data;
using cyriLia.Certificati.Core;

namespace cyriLia.Certificati.Shared
{
	public class DAL<T> : IDAL where T : IEntity, new()
	{	
		public static DateTime GetLastPublishedDateForActive ()
		{
			var conn = ConnectionProvider.Get(Databases.AppData);
			// The table name comes from sqlite-net's mapping of T, so the same query serves every
			// entity type.
			var table = conn.Table<T> ().Table.TableName;

			// Only the newest row matters: descending order with LIMIT 1 returns at most one row,
			// and an empty table yields DateTime.MinValue.
			var items = conn.Query<T> ("SELECT LastPublishedDate FROM " + table + " ORDER BY LastPublishedDate DESC LIMIT 1");

			/*”Published” 	defines the time at which the feed was last modified in a major way, 
				generally when first published to the world.*/
			
			var value = items.Any()? items.First().LastPublishedDate: DateTime.MinValue;

			//PER LE CHIAMATE SUCCESSIVE, USO LA DATA E ORA LOCALE, E NON QUELLA DI RIFERIMENTO
			if(value.Kind == DateTimeKind.Utc)
					value = value.ToLocalTime ();
			
			return value;
		}

		public static DateTime GetLastPublishedDateForDeleted ()
		{
			// For Patient the key is LastSyncDate.Patient.Deleted; SetLastPublishedDateForDeleted
			// writes the same key.
			string deleteKey = string.Format ("LastSyncDate.{0}.Deleted", typeof(T).Name);
			var settingsItem = ConnectionProvider.Get(Databases.AppData).Find<GlobalSettings>(gs => gs.Key == deleteKey);
			
			if (settingsItem == null || string.IsNullOrEmpty(settingsItem.Value))
				return DateTime.MinValue;
			
			// A missing row or an empty value gives DateTime.MinValue; a stored value is parsed as
			// an XML date in local time.
			return XmlConvert.ToDateTime (settingsItem.Value, XmlDateTimeSerializationMode.Local);
		}

		public static void SetLastPublishedDateForDeleted (string lastDeleteDate)
		{
			var cache = ConnectionProvider.Get(Databases.AppData);
			
			string key = string.Format ("LastSyncDate.{0}.Deleted", typeof(T).Name);
			cache.InsertOrReplace (new GlobalSettings { Key = key, Value = lastDeleteDate });
		}

		public static T Read (string id)
		{
			return ConnectionProvider.Get(Databases.AppData).Find<T>(id);
		}

		public static int Save (params T[] items)
		{
			// Rows are written in one transaction; the returned count is what SyncActive adds to
			// monitorInfo.Updated.
			return ConnectionProvider.Get(Databases.AppData).InsertOrReplaceAll(items, true);
		}

		public static int Delete (string id)
		{
			return ConnectionProvider.Get(Databases.AppData).Delete<T>(id);	
		}
	}
}
