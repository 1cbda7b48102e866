/*
 * Holds a patient exemption stored in SQLite under a string Id and filled from a feed entry by
 * LoadFromXml. The entry supplies the Id and the publish date. The first child of its content
 * element supplies the code and the RefIds of the linked patient record, author and owner.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using SQLite;
using cyriLia.Certificati.Core.Client;

namespace cyriLia.Certificati.Core.Model
{
	public class PatientExemption : IEntity
	{
		[PrimaryKey]
		public string Id { get; set; }

		public string Code { get; set; }

		public string Description { get; set; }

		public string PatientRecordId { get; set; }

		public string AuthorId { get; set; }

		public string OwnerId { get; set; }

		public DateTime LastPublishedDate { get; set; }
		
		public void LoadFromXml(XElement entry)
		{
			this.Id = NvcParser.GetElementValue(entry, "Id").Split(':').LastOrDefault();
			this.LastPublishedDate = NvcParser.GetElementValueAsDateTime(entry, "published");
			var content = entry.Elements().FirstOrDefault(n => n.Name.LocalName == "content");
			if (content != null)
			{
				var data = content.Elements().First();
				var code = NvcParser.GetElementValue(data, "Code");
				// The code is trimmed only when it is non-empty, so a null code stays null instead
				// of throwing.
				if (!string.IsNullOrEmpty(code))
				{
					code = code.Trim();
				}
				this.Code = code;
				// RefIds are lowercased with the invariant culture, so the result does not depend
				// on the device locale.
				this.PatientRecordId = NvcParser.GetElementValue(NvcParser.GetElement(data, "PatientRecord"), "RefId").ToLowerInvariant();
				this.AuthorId = NvcParser.GetElementValue(NvcParser.GetElement(data, "Author"), "RefId").ToLowerInvariant();
				this.OwnerId = NvcParser.GetElementValue(NvcParser.GetElement(data, "Owner"), "RefId").ToLowerInvariant();
			}
		}
	}
}
