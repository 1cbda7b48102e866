/*
 * Encrypts text with the RSA public key of a certificate embedded in the assembly and returns it
 * as Base64, or an empty string for null input or any failure.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace cyriLia.Certificati.Core
{
    internal static class SecUtil
    {
        /// <summary>
        /// Cifra la stringa di testo
        /// </summary>
        /// <param name="textToEncrypt">The text to encrypt.</param>
        /// <returns>Stringa cifrata con PublicKey del server di SANITELPA</returns>
        internal static string Encrypt(string textToEncrypt)
        {
            var encryptedString = string.Empty;
            if (textToEncrypt != null)
            {
                try
                {
                    // The certificate is reloaded on every call, and a missing resource gives a
                    // null stream whose failure is caught below.
                    var manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("cyriLia.Certificati.Droid.Client.SanitelCF.cer");
                    var array = new byte[manifestResourceStream.Length];
                    manifestResourceStream.Read(array, 0, array.Length);
                    manifestResourceStream.Close();

                    var cert2 = new X509Certificate2(array);
                    using (var rsa = cert2.GetRSAPublicKey())
                    {
                        // ASCII encoding turns non-ASCII characters into '?'. PKCS#1 v1.5 padding
                        // limits the input to the key length in bytes minus 11.
                        var bytes = Encoding.ASCII.GetBytes(textToEncrypt);
                        encryptedString = Convert.ToBase64String(rsa.Encrypt(bytes, RSAEncryptionPadding.Pkcs1));
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only written to the console, so callers see an empty string.
                    Console.WriteLine(ex.Message);
                }
            }
            return encryptedString;
        }
    }
}
