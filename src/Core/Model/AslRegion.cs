/*
 * Maps the SQLite table AslRegion, linking region and Asl codes to an Istat code, with a
 * Cancellato flag per row.
 */
using System;
using SQLite;

namespace cyriLia.Certificati.Core.Model
{
  	[Table("AslRegion")]
	public class AslRegion
	{
		[PrimaryKey]
		public Guid Id { get; set; }
		public string CodiceRegione { get; set; }
		public string CodiceAsl { get; set; }
		public string CodiceIstat { get; set; }
		public bool Cancellato { get; set; }
	}
}
