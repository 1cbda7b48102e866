using System.Linq;
using System.Xml.Linq;
using cyriLia.Certificati.Core.Client;
using cyriLia.Certificati.Core.Data;
using cyriLia.Certificati.Core.Model;

namespace cyriLia.Certificati.Core.Business
{
    public class PractitionerManager
    {
        /// <summary>
        /// Il medico salvato sul dispositivo, o null.
        /// </summary>
        public Practitioner Read(string practitionerId)
        {
            return PractitionerDAL.Read(practitionerId);
        }

        /// <summary>
        /// Scarica da cyriLia il medico autenticato, ne ricava ASL e regione dal codice ISTAT del
        /// comune dello studio e lo salva.
        /// </summary>
        public Practitioner Sync(string practitionerId)
        {
            var client = new NvcClient();
            var document = XDocument.Load(client.Get(Constants.Master.Addresses.IdentifyPractitioner, ""));
            var entry = document.Root.DescendantsAndSelf().First(e => e.Name.LocalName == "entry");

            var practitioner = new Practitioner();
            practitioner.LoadFromXml(entry);
            practitioner.AccountId = client.Account.Username;

            var asl = ClassificationDAL.GetAslByIstat(practitioner.OfficeCityIstatCode);
            if (asl == null)
                throw new InvalidOfficeIstatCodeException(string.Format(
                    "Il comune dello studio medico (codice ISTAT {0}) non corrisponde a nessuna ASL. Verificare i dati del medico su cyriLia.",
                    practitioner.OfficeCityIstatCode));
            practitioner.AslCode = asl.CodiceAsl;
            practitioner.RegionCode = asl.CodiceRegione;

            return PractitionerDAL.Save(practitioner);
        }
    }
}
