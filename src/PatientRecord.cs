/*
 * Defines two SQLite-net entities. PatientRecord links a patient to its author and owning
 * practitioner and is filled from an Atom entry; Problem is stored in table CIM and keyed by Code.
 */
using cyriLia.Certificati.Core.Client;
using cyriLia.Certificati.Core.Model;
using SQLite;
using System;
using System.Linq;
using System.Xml.Linq;

namespace cyriLia.Certificati
{
    public class PatientRecord : IEntity
    {
        public PatientRecord()
        {
        }

        /// <summary>
        /// Retrieves the identifier of the entity.
        /// </summary>
        [PrimaryKey, Indexed]
        public string Id { get; set; }

        /// <summary>
        /// PatientId and OwnerId are indexed because the DAL queries filter and join on them.
        /// </summary>
        [Indexed]
        public string PatientId { get; set; }
        public string AuthorId { get; set; }
        [Indexed]
        public string OwnerId { get; set; }

        /// <summary>
        /// Retrieves the date of the last publish of the record.
        /// </summary>
        public DateTime LastPublishedDate { get; set; }

        /// <summary>
        /// Loads data from an Atom Entry synchronously, to retrieve the desired record.
        /// </summary>
        /// <param name="entry">The reference to the Atom Entry to load from.</param>
        public void LoadFromXml(XElement entry)
        {
            // Keeps only the text after the last colon: "a:b:123" becomes "123", and a value with
            // no colon is kept whole.
            Id = NvcParser.GetElementValue(entry, "Id").Split(':').LastOrDefault();
            LastPublishedDate = NvcParser.GetElementValueAsDateTime(entry, "published");
            // Matched by local name, so the element's namespace is ignored. Without a content
            // element, the three reference ids stay null.
            var content = entry.Elements().FirstOrDefault(n => n.Name.LocalName == "content");
            if (content != null)
            {
                // First() throws when content has no child element.
                var data = content.Elements().First();
                // Ids are stored lowercase; the DAL lookups compare them with = (case-sensitive in
                // SQLite), so callers must pass lowercase ids.
                AuthorId = NvcParser.GetElementValue(NvcParser.GetElement(data, "Author"), "RefId").ToLowerInvariant();
                PatientId = NvcParser.GetElementValue(NvcParser.GetElement(data, "Patient"), "RefId").ToLowerInvariant();
                OwnerId = NvcParser.GetElementValue(NvcParser.GetElement(data, "Owner"), "RefId").ToLowerInvariant();
            }
        }
    }

    /// <summary>
    /// Problem rows live in table CIM, with Code as the unique key.
    /// </summary>
    [Table("CIM")]
    public class Problem
    {
        [PrimaryKey]
        public string Code { get; set; }

        public string StudioCode { get; set; }

        public int Level { get; set; }

        public string Description { get; set; }

        public string Note { get; set; }

    }

}
