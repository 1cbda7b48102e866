/*
 * Maps the SQLite table Cities, keyed by a string UID; every field is text, and Suppressed is
 * stored in the Soppresso column.
 */
using SQLite;

namespace cyriLia.Certificati.Core.Model{
    
	[Table("Cities")]
	public class City{
		
		[PrimaryKey] 
		public string UID {get;set;}

		public string Name {get;set;}
		
		[Column("Soppresso")]
		public string Suppressed {get;set;}
		
		public string CAP {get;set;}
		
		public string Istat {get;set;}

		public string TaxCode {get;set;}

		public string RegionalCode {get;set;}

		public string Province { get; set; }
	}
}
