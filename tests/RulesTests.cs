// The rules the jobs rest on: the cloud's XML fallbacks, the birth date from the tax code, the
// date conversions, the logged-in flag and the classification queries on the shipped data.
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;
using cyriLia.Certificati.Core;
using cyriLia.Certificati.Core.Client;
using cyriLia.Certificati.Core.Data;
using cyriLia.Certificati.Core.Model;
using Xamarin.Auth;
using Xunit;

namespace cyriLia.Certificati.Tests
{
    public class RulesTests
    {
        [Fact]
        public void NvcParser_ReadsNamedValuesPlainElementsAndFlags()
        {
            // The XML mixes the forms the parser reads: an n element with a name attribute and a v
            // child, a plain element, a c element with a c attribute, a c element with text only,
            // and an empty n.
            var data = XElement.Parse("<d><n n='Name'><v>Maria</v></n><SURNAME>Rossi</SURNAME><c n='Active' c='1'/><c n='Trap'>0</c><n n='Empty'/></d>");
            // Names match regardless of case: name finds Name, and Surname finds SURNAME.
            Assert.Equal("Maria", NvcParser.GetElementValue(data, "name"));
            Assert.Equal("Rossi", NvcParser.GetElementValue(data, "Surname"));
            // A c element gives its c attribute; without one, as Trap shows, its text is read.
            Assert.Equal("1", NvcParser.GetElementValue(data, "Active"));
            Assert.Equal("0", NvcParser.GetElementValue(data, "Trap"));
            // A missing name and a null element both give an empty string.
            Assert.Equal("", NvcParser.GetElementValue(data, "Missing"));
            Assert.Equal("", NvcParser.GetElementValue(null, "Name"));
        }

        [Fact]
        public void NvcParser_DatesFallBackAndUnreadableOnesAreMinValue()
        {
            // Text that is not a date and an empty element both give DateTime.MinValue.
            var data = XElement.Parse("<d><a>2020-03-12T10:00:00Z</a><c>not a date</c><d/><e>1948-02-12T01:00:00Z</e></d>");
            // The result is compared in UTC, so the check holds whatever the machine's time zone.
            Assert.Equal(new DateTime(2020, 3, 12, 10, 0, 0, DateTimeKind.Utc), NvcParser.GetElementValueAsDateTime(data, "a").ToUniversalTime());
            Assert.Equal(DateTime.MinValue, NvcParser.GetElementValueAsDateTime(data, "c"));
            Assert.Equal(DateTime.MinValue, NvcParser.GetElementValueAsDateTime(data, "d"));
            Assert.Equal(new DateTime(1948, 2, 12), NvcParser.GetElementValueAsDateTime(data, "e").Date);
        }

        [Fact]
        public void NvcParser_DecompressesOnlyGzip()
        {
            var plain = Encoding.ASCII.GetBytes("picture");
            var zipped = new MemoryStream();
            // leaveOpen is true so the memory stream can still be read after disposing the gzip
            // stream, which flushes the compressed bytes.
            using (var gzip = new GZipStream(zipped, CompressionMode.Compress, true))
                gzip.Write(plain, 0, plain.Length);
            // Gzip data is inflated back to the original bytes, and the plain bytes come back
            // unchanged.
            Assert.Equal(plain, NvcParser.Decompress(zipped.ToArray()));
            Assert.Equal(plain, NvcParser.Decompress(plain));
        }

        [Fact]
        public void Patient_BirthDateComesFromTheTaxCodeWhenTheCloudHasNone()
        {
            // With no birth date in the entry, it is derived from the tax code, even in lower
            // case. Year digits 85 and month letter m give August 1985. Day digits 52 are above
            // 40, the rule for women, so the day is 12.
            var entry = XElement.Parse("<entry><id>urn:x:patient:A1</id><published>2024-01-02T10:00:00Z</published><content><data>"
                + "<Name>Anna</Name><Surname>Neri</Surname><TaxCode>nrenna85m52h501x</TaxCode>"
                + "<Residence><Address>Via Appia 3</Address><City>ROMA</City></Residence><MobilePhone><Number>3331234567</Number></MobilePhone>"
                + "</data></content></entry>");
            var patient = new Patient();
            patient.LoadFromXml(entry);
            // The id is the last colon-separated part of the entry id.
            Assert.Equal("A1", patient.Id);
            Assert.Equal(new DateTime(1985, 8, 12), patient.DateOfBirth);
            Assert.Equal("Via Appia 3", patient.ResidenceAddress);
            Assert.Equal("3331234567", patient.MobilePhone);

            // Year digits 10 are read as 2010, not 1910, and loading onto the same object replaces
            // the earlier birth date.
            var young = XElement.Parse("<entry><id>B2</id><content><data><TaxCode>VRDLCU10A01H501Z</TaxCode></data></content></entry>");
            patient.LoadFromXml(young);
            Assert.Equal(new DateTime(2010, 1, 1), patient.DateOfBirth);
        }

        [Fact]
        public void Dates_ParseToUtcAndRefuseText()
        {
            // Offsets are applied, so 14:00 at +02:00 becomes 12:00 with Utc kind.
            Assert.Equal(new DateTime(2021, 7, 1, 12, 0, 0, DateTimeKind.Utc), "2021-07-01T12:00:00Z".AsUtcDateTime());
            Assert.Equal(DateTimeKind.Utc, "2021-07-01T14:00:00+02:00".AsUtcDateTime().Kind);
            Assert.Equal(new DateTime(2021, 7, 1, 12, 0, 0), "2021-07-01T14:00:00+02:00".AsUtcDateTime());
            // Text that is not a date throws ArgumentException rather than giving a default.
            Assert.Throws<ArgumentException>(() => "domani".AsUtcDateTime());
            // Birth dates are shown day first, with two-digit day and month.
            Assert.Equal("12/03/2020", new DateTime(2020, 3, 12).AdjustDateOfBirth());
            // Every string in the list is replaced by the same replacement.
            Assert.Equal("a-b-c", "a.b_c".Replace(new[] { ".", "_" }, "-"));
            // The full practitioner id prefixes the plain id with a fixed URN.
            Assert.Equal("urn:rete.valvivex.it:personnelregistry:personnel:p1", new Practitioner { Id = "p1" }.GetFullPractitionerId());
        }

        [Fact]
        public void Accounts_LoggedFlagDefaultsToLoggedAndFollowsLoginLogout()
        {
            // IsLogged takes a null account as logged out.
            Account none = null;
            Assert.False(none.IsLogged());
            // A new account has no flag yet and counts as logged in; Logout and Login switch it.
            var account = new Account("doctor");
            Assert.True(account.IsLogged());
            account.Logout();
            Assert.False(account.IsLogged());
            account.Login();
            Assert.True(account.IsLogged());
            // A flag value that is not the one Login writes, such as yes, reads as logged out.
            account.Properties["IsLogged"] = "yes";
            Assert.False(account.IsLogged());
        }

        [Fact]
        public void Classification_QueriesTheShippedData()
        {
            // Start is called first so the classification data is in place.
            TestApp.Start();
            // City search matches any part of the name regardless of case: to finds TRENTO by its
            // ending.
            Assert.Equal(new[] { "ROMA" }, ClassificationDAL.SearchCity("rom").Select(c => c.Name));
            Assert.Empty(ClassificationDAL.SearchCity("maccarese"));
            Assert.Equal(new[] { "TORINO", "TRENTO" }, ClassificationDAL.SearchCity("to").Select(c => c.Name));
            Assert.Equal("00044", ClassificationDAL.GetCityByName("Frascati").CAP);
            Assert.Equal("TORINO", ClassificationDAL.GetCityByPostalCode("10121").Name);
            Assert.Equal("MILANO", ClassificationDAL.GetCityByIstat("015146").Name);

            // ASL search by region code returns that region's ASLs in this order, and an ISTAT
            // code with no ASL gives null.
            Assert.Equal(new[] { "ASL ROMA 1", "ASL ROMA 4", "ASL ROMA 6" }, ClassificationDAL.SearchAslByRegion("120").Select(a => a.DescrizioneAsl));
            Assert.Equal(new[] { "APSS TRENTO" }, ClassificationDAL.SearchAslByRegion("040").Select(a => a.DescrizioneAsl));
            Assert.Equal("201", ClassificationDAL.GetAslByIstat("058091").CodiceAsl);
            Assert.Null(ClassificationDAL.GetAslByIstat("048017"));
            // An empty search returns every region, 20 in this data.
            Assert.Equal(20, ClassificationDAL.SearchRegion("").Length);

            // The same exemption code has a different description per region code, so the region
            // must be passed.
            Assert.Equal("ESENZIONE PER REDDITO (REGIONE LAZIO)", ClassificationDAL.GetExemptionDescription("E01", "120"));
            Assert.Equal("ETA' INFERIORE A 6 ANNI O SUPERIORE A 65 CON REDDITO INFERIORE AI LIMITI DI LEGGE", ClassificationDAL.GetExemptionDescription("E01", "030"));
            Assert.Equal("DIABETE MELLITO", ClassificationDAL.GetExemptionDescription("013_250", "120"));
        }
    }
}
