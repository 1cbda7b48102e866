/*
 * Stores a postal code per patient in SQLite under its own string Id, with PatientId indexed for
 * lookups by patient.
 */
using System;
using System.Xml.Linq;
using SQLite;
using cyriLia.Certificati.Core.Client;

namespace cyriLia.Certificati.Core.Model
{
	public class PatientPostalCode : IEntity
	{
		public void LoadFromXml (XElement rootNote)
		{
			
		}

		[PrimaryKey]
		public string Id { get; set; }

		[Indexed]
		public string PatientId { get; set; }

		public string PostalCode { get; set; }

		public DateTime LastPublishedDate { get; set; }
	}
}
