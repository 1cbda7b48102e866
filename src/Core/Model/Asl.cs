/*
 * Maps the SQLite table Asl, holding region code, Asl code and description under a Guid key.
 */
using System;
using SQLite;

namespace cyriLia.Certificati.Core.Model
{
 	[Table("Asl")]
	public class Asl
	{
		[PrimaryKey]
		public Guid Id { get; set; }
		public string CodiceRegione { get; set; }
		public string CodiceAsl { get; set; }
		public string DescrizioneAsl { get; set; }
	}
}
