/*
 * Holds the fields every sickness note shares: release, start and end dates, visit and note kind,
 * diagnosis text, worked and trauma flags, and incentives.
 */
using System;

namespace cyriLia.Certificati.Core.Model
{
	public class SicknessNoteBase
	{
		public DateTime ReleaseDate { get; set; }

		public DateTime StartDate { get; set; }

		public DateTime EndDate { get; set; }

		public string VisitKind { get; set; }

		public string TypeNote { get; set; }

		public string DiagnosisNote { get; set; }

		public bool Worked { get; set; }

		public bool Trauma { get; set; }

		public string Incentives { get; set; }
	}
}
