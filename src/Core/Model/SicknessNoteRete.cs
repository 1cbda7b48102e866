/*
 * Stores a full sickness note in SQLite under a Guid key, with inherited properties as columns;
 * LastPublishedDate is kept in the LastModifiedDate column.
 */
using System;
using SQLite;

namespace cyriLia.Certificati.Core.Model
{
	public class SicknessNoteRete : SicknessNoteMEF
	{
		[PrimaryKey]
		public Guid Id { get; set; }

		public string Owner { get; set; }

		public string PatientRecord { get; set; }

		public DateTime CreationDate { get; set; }

		[Column("LastModifiedDate")]
		public DateTime LastPublishedDate { get; set; }

		public string ProblemICD9 { get; set; }

		public string ProblemDescription { get; set; }

		public bool Sent { get; set; }
	}
}
