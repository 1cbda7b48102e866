/*
 * Holds a patient record that sqlite-net stores with an indexed id, name, surname and birth date.
 * LoadFromXml fills it from a feed entry: identity and publish date come from the entry itself,
 * and the rest from the first child of its content element. When no birth date is read but a tax
 * code is present, GetDateFromTaxCode derives the date from the tax code.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using SQLite;
using cyriLia.Certificati.Core.Client;
using System.Collections.Generic;

namespace cyriLia.Certificati.Core.Model
{
	public class Patient : IEntity
	{
		public Patient ()
		{
		}
		
		[PrimaryKey, Indexed]
		public string Id { get; set; }

		[Indexed]
		public string Name { get; set; }

		[Indexed]
		public string Surname { get; set; }

		public string TaxCode { get; set; }

		public string Gender { get; set; }

		[Indexed]
		public DateTime DateOfBirth { get; set; }

		public DateTime LastPublishedDate { get; set; }

		public string ResidenceAddress { get; set; }

		public string ResidenceCity { get; set; }

		public string ResidencePostalCode { get; set; }

		public string ResidenceProvince { get; set; }

		public string AvailabilitySurname { get; set; }

		public string AvailabilityAddress { get; set; }

		public string AvailabilityCity { get; set; }

		public string AvailabilityPostalCode { get; set; }

		public string AvailabilityProvince { get; set; }

		public string HomePhone { get; set; }

		public string WorkPhone { get; set; }

		public string MobilePhone { get; set; }

		public string Email { get; set; }

		public byte[] Picture { get; set; }

		public string RecordId { get; set; }
		
		/// <summary>
		/// Residence postal code, residence province and RecordId are set to empty strings rather
		/// than read. If the entry has no content element, only Id and LastPublishedDate change.
		/// </summary>
		public void LoadFromXml(XElement entry)
		{
			// Keeps only the text after the last colon, so an id like "a:b:c" becomes "c"; an id
			// without a colon is kept whole.
			this.Id = NvcParser.GetElementValue(entry, "Id").Split(':').LastOrDefault();
			this.LastPublishedDate = NvcParser.GetElementValueAsDateTime(entry, "published");
			var content = entry.Elements().FirstOrDefault(n => n.Name.LocalName == "content");
			if (content != null)
			{
				// First throws if content has no child element.
				var data = content.Elements().First();
				this.Name = NvcParser.GetElementValue(data, "Name");
				this.Surname = NvcParser.GetElementValue(data, "Surname");
				this.DateOfBirth = NvcParser.GetElementValueAsDateTime(data, "DateOfBirth");
				this.TaxCode = NvcParser.GetElementValue(data, "TaxCode");
				this.ResidenceAddress = NvcParser.GetElementValue(NvcParser.GetElement(data, "Residence"), "Address");
				this.ResidenceCity = NvcParser.GetElementValue(NvcParser.GetElement(data, "Residence"), "City");
				this.ResidencePostalCode = "";
				this.ResidenceProvince = "";
				this.HomePhone = NvcParser.GetElementValue(NvcParser.GetElement(data, "HomePhone"), "Number");
				this.WorkPhone = NvcParser.GetElementValue(NvcParser.GetElement(data, "WorkPhone"), "Number");
				this.MobilePhone = NvcParser.GetElementValue(NvcParser.GetElement(data, "MobilePhone"), "Number");
				this.Email = NvcParser.GetElementValue(data, "Email");
				this.Gender = NvcParser.GetElementValue(data, "Gender");
				this.Picture = NvcParser.Decompress(NvcParser.GetElementAsBinary(data, "Image"));
				this.RecordId = "";

				// DateTime.MinValue is taken here to mean no birth date. An empty string from
				// GetDateFromTaxCode makes ParseExact throw, and the empty catch then leaves
				// DateOfBirth at MinValue.
				if (this.DateOfBirth == DateTime.MinValue && !string.IsNullOrEmpty(this.TaxCode))
				{
					try
					{
						var strDate = this.GetDateFromTaxCode(this.TaxCode);
						this.DateOfBirth = DateTime.ParseExact(strDate, "yyyy-MM-dd", null);
					}
					catch { }
				}
			}
		}

		/// <summary>
		/// Reads characters 6 to 10 of the tax code as two year digits, a month letter and two day
		/// digits, and returns them as yyyy-MM-dd. Any failure returns an empty string: a short
		/// code, an unknown month letter or non-digit characters.
		/// </summary>
		private string GetDateFromTaxCode(string taxCode)
		{
			try
			{
				taxCode = taxCode.ToUpper();
				// A two-digit year at or below the last two digits of the current year goes to the
				// 2000s, otherwise to the 1900s. If the current year ends in 24, "07" gives 2007
				// and "85" gives 1985.
				var curYear = int.Parse(Core.Extensions.LastChars(DateTime.Now.Year.ToString(), 2));
				var validMonth = new Dictionary<string, string>() {
					{ "A", "01" },{ "B", "02" },{ "C", "03" },{ "D", "04" },{ "E", "05" },{ "H", "06" },
					{ "L", "07" },{ "M", "08" },{ "P", "09" },{ "R", "10" },{ "S", "11" },{ "T", "12" },
				};

				var strDate = taxCode.Substring(6, 5);
				var strYear = int.Parse(strDate.Substring(0, 2));
				var newYear = (strYear <= curYear ? "20" : "19") + strYear.ToString("00");
				var newMonth = validMonth[strDate.Substring(2, 1)];
				// Days above 31 carry an offset of 40, so "85M41" gives 1985-08-01.
				var newDay = int.Parse(strDate.Substring(3, 2));
				if (newDay > 31)
					newDay -= 40;

				return $"{newYear}-{newMonth}-{newDay.ToString("00")}";
			}
			catch
			{
				return string.Empty;
			}
		}
	}
}
