/*
 * Holds a practitioner stored in SQLite, with its Id kept in the SubjectId column, and filled from
 * a feed entry by LoadFromXml. The entry provides the Id and the publish date. Name, surname,
 * address and email come from the first child of the content element, and the city fields come
 * from its Office element. LoadFromXml does not set AccountId, AslCode or RegionCode.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using SQLite;
using cyriLia.Certificati.Core.Client;

namespace cyriLia.Certificati.Core.Model
{
	public class Practitioner : IEntity
	{
		[PrimaryKey]
		[Column("SubjectId")]
		public string Id { get; set; }
		public string AccountId { get; set; }
		public string Name { get; set; }
		public string Surname { get; set; }
		public string OfficeCity { get; set; }
		public string OfficeCityIstatCode { get; set; }
		public string OfficeAddress { get; set; }
		public string Email { get; set; }
		public string AslCode { get; set; }
		public string RegionCode { get; set; }
		public DateTime LastPublishedDate { get; set; }

		public void LoadFromXml(XElement entry)
		{
			this.Id = NvcParser.GetElementValue(entry, "Id").Split(':').LastOrDefault();
			this.LastPublishedDate = NvcParser.GetElementValueAsDateTime(entry, "published");
			var content = entry.Elements().FirstOrDefault(n => n.Name.LocalName == "content");
			if (content != null)
			{
				var data = content.Elements().First();
				var office = NvcParser.GetElement(data, "Office");
				this.Name = NvcParser.GetElementValue(data, "Name");
				this.Surname = NvcParser.GetElementValue(data, "Surname");
				this.OfficeCity = NvcParser.GetElementValue(office, "City");
				// The Istat code comes from a Code child of Office/City, while OfficeCity is the
				// value of the City element itself.
				this.OfficeCityIstatCode = NvcParser.GetElementValue(NvcParser.GetElement(office, "City"), "Code");
				this.OfficeAddress = NvcParser.GetElementValue(data, "Address");
				this.Email = NvcParser.GetElementValue(data, "Email");
			}
		}
	}
}
