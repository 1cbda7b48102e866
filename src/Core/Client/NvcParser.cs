/*
 * Reads field values from XML in which a field is an element naming it in an "n" attribute, a
 * child element named after it, or a "c" element holding it in a "c" attribute. GetElementValue
 * does the lookup and returns an empty string when nothing matches, which the date and binary
 * getters turn into DateTime.MinValue or an empty array. Decompress separately unpacks gzip bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.Globalization;

namespace cyriLia.Certificati.Core.Client
{
    public class NvcParser
    {
        /// <summary>
        /// Tries each format in turn and returns the first that succeeds; every failure is
        /// swallowed, so the method never throws and falls back to DateTime.MinValue.
        /// </summary>
        static DateTime ParseDateTime(string input)
        {
            //you never know what you'll get in that soap response...

            if (string.IsNullOrEmpty(input))
                return DateTime.MinValue;

            try
            {
                // Handles XML schema dateTime text, converted to local time.
                return XmlConvert.ToDateTime(input, XmlDateTimeSerializationMode.Local);
            }
            catch { }

            try
            {
                return input.AsUtcDateTime().AsLocalTimeExact();
            }
            catch { }

            try
            {
                DateTime test;
                // With AdjustToUniversal, text that carries an offset comes back as UTC.
                if (DateTime.TryParse(input, DateTimeFormatInfo.CurrentInfo, DateTimeStyles.AdjustToUniversal, out test))
                    return test;
            }
            catch { }

            try
            {
                // Month and day are read from fixed positions, so "1948-07-03..." yields 3 July
                // 1948 at midnight; a too-short or non-numeric string throws into the catch below.
                if (input.StartsWith("1948", StringComparison.InvariantCulture))
                {
                    //2151-12-31T01:00:00Z Sometimes DateTimeOffset value is 1948-02-12T01:00:00Z
                    string month = input.Substring(5, 2); //index 5 is to skip forward after the first dash
                    string day = input.Substring(8, 2);

                    return new DateTime(1948, Convert.ToInt32(month), Convert.ToInt32(day));
                }
            }
            catch { }

            return DateTime.MinValue;
        }

        //<v n="ImportoOpzioni">0.000000000000</v>
        //<c n="HasAvvisoTrapBrowser">0</c> bool

        public static DateTime GetElementValueAsDateTime(XElement content, string elementName)
        {
            return ParseDateTime(GetElementValue(content, elementName));
        }

        public static byte[] GetElementAsBinary(XElement content, string elementName)
        {
            string val = GetElementValue(content, elementName);

            // Text that is not valid Base64 throws here.
            return string.IsNullOrEmpty(val) ? new byte[0] : Convert.FromBase64String(val);
        }

        public static XElement GetElement(XElement content, string elementName)
        {
            XElement result = null;
            if (content != null)
            {
                // Same two-step lookup as GetElementValue, but it returns the matched element
                // itself, or null; elements of the "c" form are not searched.
                result = content.Elements().FirstOrDefault(n =>
                            n.Name.LocalName == "n" && n.Attribute("n").Value.Equals(elementName, StringComparison.InvariantCultureIgnoreCase))
                          ?? content.Elements().FirstOrDefault(n => n.Name.LocalName.Equals(elementName, StringComparison.InvariantCultureIgnoreCase));
            }
            return result;
        }

        public static string GetElementValue(XElement content, string elementName)
        {
            if (content != null)
            {
                // An element whose "n" attribute names the field wins over a child that merely has
                // the field's name, and the first match in document order is taken.
                XElement result = content.Elements().FirstOrDefault(n =>
                            n.Name.LocalName == "n" && n.Attribute("n").Value.Equals(elementName, StringComparison.InvariantCultureIgnoreCase))
                          ?? content.Elements().FirstOrDefault(n => n.Name.LocalName.Equals(elementName, StringComparison.InvariantCultureIgnoreCase));
                if (result != null)
                {
                    XElement value = result.Elements().FirstOrDefault(e => e.Name.LocalName == "v");
                    // A nested "v" element holds the value when present, as in the sample above;
                    // otherwise the element's own text is used.
                    return value != null ? value.Value : result.Value;
                }



                result = content.Elements().FirstOrDefault(n =>
                            n.Name.LocalName == "c" && n.Attribute("n").Value.Equals(elementName, StringComparison.InvariantCultureIgnoreCase));

                if (result != null)
                    return result.Attributes().Where(a => a.Name.LocalName == "c").Select(a => a.Value).FirstOrDefault() ?? result.Value;
            }
            return "";
        }

        public static byte[] Decompress(byte[] buffer)
        {
            if (buffer == null || buffer.Length == 0)
                return buffer;
            try
            {
                // Only input starting with the gzip magic bytes is unpacked; anything else is
                // returned as it came.
                if (buffer[0] == 0x1f && buffer[1] == 0x8b)
                    using (var gzip = new System.IO.Compression.GZipStream(new MemoryStream(buffer), System.IO.Compression.CompressionMode.Decompress))
                    {
                        const int size = 4096;
                        byte[] decompressedBytes = new byte[size];
                        using (var memory = new MemoryStream())
                        {
                            int count = 0;
                            // Reads 4096-byte chunks until Read reports 0.
                            do
                            {
                                count = gzip.Read(decompressedBytes, 0, size);
                                if (count > 0)
                                {
                                    memory.Write(decompressedBytes, 0, count);
                                }
                            }
                            while (count > 0);
                            // The buffer is replaced only after the whole stream has been read, so
                            // an exception part-way leaves the original bytes to be returned.
                            buffer = memory.ToArray();
                        }
                    }
            }
            catch (Exception)
            {
            }

            return buffer;
        }
    }
}
