/*
 * Contract for entities with an id, a publication date and loading from XML.
 */
using System;
using System.Xml.Linq;

namespace cyriLia.Certificati.Core.Model
{
  public interface IEntity
  {
    string Id { get; set; }
    DateTime LastPublishedDate { get; set; }

    void LoadFromXml(XElement rootNote);
  }
}
