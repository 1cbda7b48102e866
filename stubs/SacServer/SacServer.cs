/*
 * Stands in for the SAC (SOGEI) certificate service, which can't be reached here: a SOAP 1.1
 * endpoint on 127.0.0.1 for the operations SogeiClient sends (InvioCertificato, ListaCertificati,
 * AnnullaCertificato). Each call carries the MEF user name, password and PIN; the PIN arrives
 * encrypted with the stand-in certificate's public key and is decrypted with its private key.
 * Users come from a JSON file; certificates are kept in memory while the server runs and, with a
 * state file, saved to it after each change and loaded at start. Bad credentials and an unknown
 * protocol answer a SOAP fault.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;

public sealed class SacServer : IDisposable
{
    public static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
    public static readonly XNamespace Ns = "urn:sac.certificati";

    public class User
    {
        public string Password { get; set; }
        public string Pincode { get; set; }
    }

    private readonly HttpListener _listener = new HttpListener();
    private readonly Thread _thread;
    private readonly RSA _key = RSA.Create();
    private readonly Dictionary<string, User> _users = new Dictionary<string, User>();
    // Certificati ricevuti, ciascuno con l'utente che l'ha inviato
    private readonly List<(string User, XElement Certificate)> _certificates = new List<(string, XElement)>();
    private long _lastNumber = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    private readonly string _statePath;

    // What a state file holds: the last number given, and each certificate as user and XML.
    private class State { public long LastNumber { get; set; } public List<string[]> Certificates { get; set; } }

    public string Url { get; private set; }

    public static string DefaultKeyPath => Path.Combine(AppContext.BaseDirectory, "sac_key.pem");
    public static string DefaultUsersPath => Path.Combine(AppContext.BaseDirectory, "users.json");

    /// <summary>Starts the server; port 0 picks a free one. A state file, if given, keeps the certificates.</summary>
    public static SacServer Start(int port, string keyPath, string usersPath, string statePath = null)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        return new SacServer(port, keyPath, usersPath, statePath);
    }

    private SacServer(int port, string keyPath, string usersPath, string statePath)
    {
        _statePath = statePath;
        if (statePath != null && File.Exists(statePath))
        {
            State state = JsonSerializer.Deserialize<State>(File.ReadAllText(statePath));
            _lastNumber = Math.Max(_lastNumber, state.LastNumber);
            _certificates.AddRange(state.Certificates.Select(c => (c[0], XElement.Parse(c[1]))));
        }
        _key.ImportFromPem(File.ReadAllText(keyPath));
        using (JsonDocument users = JsonDocument.Parse(File.ReadAllText(usersPath)))
            foreach (JsonElement u in users.RootElement.EnumerateArray())
                _users[u.GetProperty("User").GetString()] = new User { Password = u.GetProperty("Password").GetString(), Pincode = u.GetProperty("Pincode").GetString() };
        Url = "http://127.0.0.1:" + port + "/";
        _listener.Prefixes.Add(Url);
        _listener.Start();
        _thread = new Thread(Loop) { IsBackground = true };
        _thread.Start();
    }

    private void Loop()
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = _listener.GetContext(); }
            catch (Exception) { return; } // listener stopped
            int status = 200;
            XElement answer;
            try
            {
                XElement call = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
                answer = Handle(call);
            }
            catch (Exception exc)
            {
                status = 500;
                answer = new XElement(Soap + "Fault",
                    new XElement("faultcode", "soap:" + (exc is FaultException ? "Client" : "Server")),
                    new XElement("faultstring", exc.Message));
            }
            byte[] body = Encoding.UTF8.GetBytes(new XDocument(new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", Soap.NamespaceName), new XElement(Soap + "Body", answer))).ToString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    private XElement Handle(XElement call)
    {
        string user = Value(call, "Utente");
        if (user == null || !_users.TryGetValue(user, out User known) || known.Password != Value(call, "Password") || known.Pincode != DecryptPin(Value(call, "Pincode")))
            throw new FaultException("Credenziali non valide (utente, password o PIN)");

        switch (call.Name.LocalName)
        {
            case "InvioCertificato":
                {
                    XElement certificate = new XElement(call.Element(Ns + "Certificato"));
                    if (String.IsNullOrEmpty(Value(certificate, "CodiceFiscale")))
                        throw new FaultException("Codice fiscale del lavoratore mancante");
                    string protocol = Interlocked.Increment(ref _lastNumber).ToString();
                    DateTime received = DateTime.Now;
                    certificate.Add(new XElement(Ns + "IdCertificato", protocol), new XElement(Ns + "DataRicezione", received), new XElement(Ns + "Annullato", false));
                    _certificates.Add((user, certificate));
                    Save();
                    return new XElement(Ns + "InvioCertificatoResponse", new XElement(Ns + "IdCertificato", protocol), new XElement(Ns + "DataRicezione", received));
                }
            case "ListaCertificati":
                {
                    string taxCode = Value(call, "CodiceFiscale");
                    return new XElement(Ns + "ListaCertificatiResponse",
                        _certificates.Where(c => c.User == user && Value(c.Certificate, "CodiceFiscale") == taxCode).Select(c => c.Certificate));
                }
            case "AnnullaCertificato":
                {
                    string protocol = Value(call, "IdCertificato");
                    XElement certificate = _certificates
                        .Where(c => c.User == user && Value(c.Certificate, "IdCertificato") == protocol && Value(c.Certificate, "CodiceFiscale") == Value(call, "CodiceFiscale"))
                        .Select(c => c.Certificate).FirstOrDefault();
                    if (certificate == null)
                        throw new FaultException("Protocollo " + protocol + " sconosciuto");
                    if ((bool)certificate.Element(Ns + "Annullato"))
                        throw new FaultException("Il certificato " + protocol + " è già annullato");
                    string cancellation = "A" + Interlocked.Increment(ref _lastNumber);
                    DateTime received = DateTime.Now;
                    certificate.Element(Ns + "Annullato").Value = "true";
                    certificate.Add(new XElement(Ns + "IdAnnullamento", cancellation), new XElement(Ns + "DataAnnullamento", received));
                    Save();
                    return new XElement(Ns + "AnnullaCertificatoResponse", new XElement(Ns + "IdAnnullamento", cancellation), new XElement(Ns + "DataRicezione", received));
                }
            default:
                throw new FaultException("Operazione sconosciuta: " + call.Name.LocalName);
        }
    }

    private void Save()
    {
        if (_statePath != null)
            File.WriteAllText(_statePath, JsonSerializer.Serialize(new State
            {
                LastNumber = _lastNumber,
                Certificates = _certificates.Select(c => new[] { c.User, c.Certificate.ToString() }).ToList(),
            }));
    }

    private string DecryptPin(string encrypted)
    {
        try
        {
            return Encoding.ASCII.GetString(_key.Decrypt(Convert.FromBase64String(encrypted), RSAEncryptionPadding.Pkcs1));
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static string Value(XElement parent, string name)
    {
        return (string)parent.Element(Ns + name);
    }

    public void Dispose()
    {
        _listener.Close();
        _thread.Join();
        _key.Dispose();
    }

    private class FaultException : Exception
    {
        public FaultException(string message) : base(message) { }
    }
}
