/*
 * Names the three database files; ConnectionProvider appends ".db" to each.
 */
namespace cyriLia.Certificati.Code.Data
{
	public static class Databases
	{
		public static readonly string Base = "base";
		public static readonly string AppData = "data";
		public static readonly string ClinicalRecords = "clinicalrecords";
	}
}
