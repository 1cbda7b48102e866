/*
 * Looks up cities, regions, ASL records and exemption descriptions. Most methods run a
 * parameterized query through ConnectionProvider.Get(Databases.Base) and return either an array or
 * the first match. The FirstOrDefault lookups return null when nothing matches. GetCityByName
 * instead opens its own SqliteConnection on the path from ConnectionProvider.GetDatabasePath and
 * maps the columns by hand. Regions come from a fixed in-memory list, with no database involved.
 */
using System.Linq;
using System.Data;
using cyriLia.Certificati.Code.Data;
using cyriLia.Certificati.Core.Model;
using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Data.Sqlite;
using cyriLia.Certificati.Shared;

namespace cyriLia.Certificati.Core.Data
{
    public class ClassificationDAL
    {
        public static City[] SearchCity(string searchText)
        {
            // Only active cities that have a postal code are fetched. The text is wrapped in % so
            // it matches anywhere in the name, ignoring case.
            var cities = ConnectionProvider.Get(Databases.Base).Query<City>("SELECT * FROM Cities WHERE CAP <> '' AND Soppresso = 0 AND Name LIKE ? COLLATE NOCASE", "%" + searchText + "%");
            // Results are ranked by where the text occurs, then alphabetically, so prefix matches
            // come first: searching "ab" puts "ABC" (index 0) before "XAB" (index 1). Rows with a
            // null Name are dropped so IndexOf is never called on null.
            var items = from c in cities
                        where c.Name != null
                        orderby c.Name.IndexOf(searchText, StringComparison.OrdinalIgnoreCase), c.Name
                        select c;
            return items.ToArray();
        }

        public static Region[] SearchRegion(string searchText)
        {
            // Fixed list of code and description pairs, sorted below by DescrizioneRegione.
            var regions = new List<Region> {
               new Region("010", "Piemonte"), new Region("020", "Valle d'Aosta"), new Region("030", "Lombardia"), new Region("040", "Trentino Alto Adige"), new Region("050", "Veneto"),
               new Region("060", "Friuli Venezia Giulia"), new Region("070", "Liguria"), new Region("080", "Emilia Romagna"), new Region("090", "Toscana"), new Region("100", "Umbria"),
               new Region("110", "Marche"), new Region("120", "Lazio"), new Region("130", "Abruzzo"), new Region("140", "Molise"), new Region("150", "Campania"), new Region("160", "Puglia"),
               new Region("170", "Basilicata"), new Region("180", "Calabria"), new Region("190", "Sicilia"), new Region("200", "Sardegna")
            };

            var items = from c in regions
                        orderby c.DescrizioneRegione
                        select c;

            return items.ToArray();
        }

        public static Asl[] SearchAslByRegion(string codiceRegione)
        {
            // The code "040" is expanded into the two codes "041" and "042". Any other code is
            // trimmed and used alone.
            object[] codes = codiceRegione == "040"
                ? new object[] { "041", "042" }
                : new object[] { codiceRegione.Trim() };

            // One ? placeholder is emitted per code, so the parameter count always matches codes.
            // The EXISTS clause keeps only ASL rows with at least one non-deleted AslRegion entry.
            var strquery = "SELECT a.* FROM Asl a WHERE a.CodiceRegione IN (" + string.Join(", ", codes.Select(c => "?")) + ") AND EXISTS (SELECT * FROM AslRegion ar WHERE a.CodiceAsl = ar.CodiceAsl AND ar.Cancellato = 0)" +
                            "ORDER BY a.DescrizioneAsl"; 

            var items = ConnectionProvider.Get(Databases.Base).Query<Asl>(strquery, codes);
            return items.ToArray();
        }

        public static City GetCityByIstat(string istatCode)
        {
            var cities = ConnectionProvider.Get(Databases.Base).Query<City>("SELECT * FROM Cities WHERE Istat = ?", istatCode);
            return cities.FirstOrDefault();
        }

        public static City GetCityByName(string cityName)
        {
            City city = null;
            // Uses a dedicated connection rather than ConnectionProvider. It is opened just before
            // the query runs and closed in the finally block.
            var conn = new SqliteConnection("Data Source=" + ConnectionProvider.GetDatabasePath(Databases.Base));

            IDataReader reader = null;
            try
            {
                var command = conn.CreateCommand();
                command.CommandText = "SELECT * FROM Cities WHERE CAP <> '' AND Soppresso = 0 AND Name = @cityName COLLATE NOCASE";
                // The name is upper-cased and also compared with COLLATE NOCASE, so letter case
                // never affects the match.
                command.Parameters.Add(new SqliteParameter("cityName", cityName.ToUpper()));
                conn.Open();

                reader = command.ExecuteReader();

                // Only the first matching row is mapped. If there is none, the method returns
                // null.
                if (reader.Read())
                {
                    city = new City();
                    city.CAP = reader.GetString(reader.GetOrdinal("CAP"));
                    city.Istat = reader.GetString(reader.GetOrdinal("Istat"));
                    city.Name = reader.GetString(reader.GetOrdinal("Name"));
                    city.Province = reader.GetString(reader.GetOrdinal("Province"));
                    city.RegionalCode = reader.GetString(reader.GetOrdinal("RegionalCode"));
                    // Soppresso is read as an integer and stored as text. Because the query keeps
                    // only Soppresso = 0, this is always "0" here.
                    city.Suppressed = reader.GetInt32(reader.GetOrdinal("Soppresso")).ToString();
                    city.TaxCode = reader.GetString(reader.GetOrdinal("TaxCode"));
                    city.UID = reader.GetString(reader.GetOrdinal("UID"));
                }
            }
            finally
            {
                // The reader and connection are closed even when reading or mapping throws. The
                // exception still reaches the caller.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }

                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }

            return city;
        }

        public static City GetCityByPostalCode(string postalCode)
        {
            // Several active cities can share a postal code. Only the first row returned is kept,
            // and no ORDER BY decides which one that is.
            var cities = ConnectionProvider.Get(Databases.Base).Query<City>("SELECT * FROM Cities WHERE Soppresso = 0 AND CAP = ?", postalCode);
            return cities.FirstOrDefault();
        }

        public static AslRegion GetAslByIstat(string istatCode)
        {
            // Deleted mappings (Cancellato <> 0) are excluded. The first remaining one is
            // returned, or null if there is none.
            var items = ConnectionProvider.Get(Databases.Base).Query<AslRegion>("SELECT * FROM AslRegion WHERE CodiceIstat = ? AND Cancellato = 0", istatCode);
            return items.FirstOrDefault();
        }

        public static string GetExemptionDescription(string code, string regionCode)
        {
            // A trailing zero is stripped before parsing: "010" becomes "01" and then 1, and "100"
            // becomes 10, while "041" stays 41. A non-numeric code makes int.Parse throw
            // FormatException.
            if (regionCode.EndsWith("0"))
                regionCode = regionCode.Remove(regionCode.Length - 1);


            var codeRegion = int.Parse(regionCode);
            // Underscores in the incoming code become dots before the lookup.
            var exemptionCode = code.Replace('_', '.');
            
            // Both the regional row and the CodRegion 99 row are selected and sorted by CodRegion.
            // For any region number below 99, the region-specific description therefore comes
            // first and the 99 row acts as the fallback; the scalar is taken from the first row.
            return ConnectionProvider.Get(Databases.Base)
                .ExecuteScalar<string>("SELECT Description FROM Exemptions " +
                                       "WHERE (Code = ? AND CodRegion = " + codeRegion + ") OR (Code = ? AND CodRegion = 99) ORDER BY CodRegion", exemptionCode, exemptionCode);
        }
    }
}
