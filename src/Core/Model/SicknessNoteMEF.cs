/*
 * Extends the base note with a protocol id and receipt date, plus a deletion flag, id and date.
 */
using System;

namespace cyriLia.Certificati.Core.Model
{
	public class SicknessNoteMEF : SicknessNoteBase
	{
		public string ProtocolId { get; set; }

		public DateTime ReceiptDate { get; set; }

		public bool Deleted { get; set; }

		public string DeleteId { get; set; }

		public DateTime DeleteDate { get; set; }
	}
}
