// Stand-in for the cyriLia cloud (Constants.Master.BaseAddress): a small HTTP server on 127.0.0.1.
// OAuth 1.0a (request token, login form, access token, logout) with HMAC-SHA1 checked on every data
// request; Atom-like feeds of patients, patient records (secrets) and exemptions with the paging and
// filters SyncService asks for; the signed-in practitioner (authentication/identify); and the entries
// the app posts (monitoring report, sickness notes, problem observations). Data come from a seed file;
// with a state file, access tokens and posted entries are saved to it after each change and loaded at start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace CloudServer
{
    /// <summary>
    /// Serves in-memory lists loaded from the seed file. Each request is parsed outside the lock,
    /// then routed and answered inside one lock. That lock also guards the tokens, the posted
    /// entries, and Add, Update, Delete and RevokeTokens. Route handles the OAuth handshake first,
    /// then requires a valid, unrevoked access token for data. Feeds select rows through the
    /// patient records the practitioner owns, and Entry renders each row as XML.
    /// </summary>
    public class Row
    {
        public string Id { get; set; }
        public DateTimeOffset Published { get; set; }
        public string Status { get; set; } = "Active";
    }

    public class PractitionerRow : Row
    {
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string OfficeCity { get; set; }
        public string OfficeCityIstat { get; set; }
    }

    public class PatientRow : Row
    {
        public string Name { get; set; }
        public string Surname { get; set; }
        public string TaxCode { get; set; }
        public string Gender { get; set; }
        public string DateOfBirth { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string CityIstat { get; set; }
        public string HomePhone { get; set; }
        public string WorkPhone { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
    }

    public class RecordRow : Row
    {
        public string PatientId { get; set; }
        public string OwnerId { get; set; }
    }

    public class ExemptionRow : Row
    {
        public string RecordId { get; set; }
        public string Code { get; set; }
    }

    public class Consumer { public string Key { get; set; } public string Secret { get; set; } }

    public class User { public string Username { get; set; } public string Password { get; set; } public string PractitionerId { get; set; } }

    public class CloudData
    {
        public List<Consumer> Consumers { get; set; } = new();
        public List<User> Users { get; set; } = new();
        public List<PractitionerRow> Practitioners { get; set; } = new();
        public List<PatientRow> Patients { get; set; } = new();
        public List<RecordRow> Records { get; set; } = new();
        public List<ExemptionRow> Exemptions { get; set; } = new();
    }

    /// <summary>An entry the app posted: its resource (relative address), its id and body.</summary>
    public class PostedEntry { public string Resource; public string Id; public XDocument Body; }

    public class Cloud : IDisposable
    {
        const string PersonnelUrn = "urn:rete.valvivex.it:personnelregistry:personnel:";
        const string StatusUrn = "urn:rete.valvivex.it:metadata:status:";
        static readonly XNamespace Hcp = "urn:hcp.valvivex.it";
        static readonly XNamespace Model = "urn:valvivex.it:model";

        class Token { public string Key, Secret, Consumer, Callback, Verifier, PractitionerId; public bool Access, Revoked; }

        readonly HttpListener _listener = new HttpListener();
        readonly object _lock = new object();
        readonly Dictionary<string, Token> _tokens = new Dictionary<string, Token>();
        readonly List<PostedEntry> _posted = new List<PostedEntry>();
        string _statePath;

        // What a state file holds: access tokens, and each posted entry as resource, id and body.
        class State { public List<Token> Tokens { get; set; } public List<string[]> Posted { get; set; } }
        static readonly JsonSerializerOptions StateOptions = new JsonSerializerOptions { IncludeFields = true };

        public CloudData Data { get; }
        public string Url { get; }
        /// <summary>Entries a feed page holds at most.</summary>
        public int PageSize { get; set; } = 50;

        public static string DefaultSeedPath => Path.Combine(AppContext.BaseDirectory, "seed.json");

        Cloud(int port, CloudData data)
        {
            Data = data;
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
        }

        /// <summary>Starts the server; port 0 picks a free one. A state file, if given, keeps tokens and posted entries.</summary>
        public static Cloud Start(int port, string seedPath, string statePath = null)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var data = JsonSerializer.Deserialize<CloudData>(File.ReadAllText(seedPath), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            var cloud = new Cloud(port, data) { _statePath = statePath };
            if (statePath != null && File.Exists(statePath))
            {
                var state = JsonSerializer.Deserialize<State>(File.ReadAllText(statePath), StateOptions);
                foreach (var token in state.Tokens)
                    cloud._tokens[token.Key] = token;
                cloud._posted.AddRange(state.Posted.Select(p => new PostedEntry { Resource = p[0], Id = p[1], Body = XDocument.Parse(p[2]) }));
            }
            cloud._listener.Start();
            Task.Run(cloud.Loop);
            return cloud;
        }

        public void Dispose() => _listener.Close();

        public IReadOnlyList<PostedEntry> Posted { get { lock (_lock) return _posted.ToList(); } }

        /// <summary>Adds a row, published now.</summary>
        public void Add<T>(T row) where T : Row => Change<T>(null, null, row);

        /// <summary>Changes a row; it is published again now.</summary>
        public void Update<T>(string id, Action<T> change) where T : Row => Change(id, change, null);

        /// <summary>Marks a row Deleted, published now.</summary>
        public void Delete<T>(string id) where T : Row => Change<T>(id, r => r.Status = "Deleted", null);

        /// <summary>Revokes every access token given so far: data requests signed with them get 401.</summary>
        public void RevokeTokens()
        {
            lock (_lock)
                foreach (var token in _tokens.Values.Where(t => t.Access))
                    token.Revoked = true;
        }

        void Change<T>(string id, Action<T> change, T added) where T : Row
        {
            lock (_lock)
            {
                // T must be one of the four row classes, since List<T> is invariant and each list
                // matches only its own type. Single throws when the id is missing or duplicated.
                var list = (List<T>)new object[] { Data.Practitioners, Data.Patients, Data.Records, Data.Exemptions }.First(l => l is List<T>);
                var row = added ?? list.Single(r => r.Id == id);
                if (added != null)
                    list.Add(added);
                change?.Invoke(row);
                var now = DateTimeOffset.Now;
                // Published is cut to whole seconds, the precision Format writes. A timestamp read
                // from a feed and sent back as published-min or published-max then compares equal
                // to the row; for example, 10:00:05.730 becomes 10:00:05.
                row.Published = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
            }
        }

        async Task Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                // Each request runs on its own task, and Handle's lock serialises the routing and
                // the state-file writes.
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                var path = request.Url.AbsolutePath.Trim('/');
                var raw = request.RawUrl ?? "";
                var query = ParseForm(raw.Contains('?') ? raw[(raw.IndexOf('?') + 1)..] : "");
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var form = (request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded") ? ParseForm(body) : new Dictionary<string, string>();

                lock (_lock)
                {
                    var (status, contentType, text, location) = Route(request, path, query, form, body);
                    if (_statePath != null) // after every request: small data, and an access token may come by GET
                        File.WriteAllText(_statePath, JsonSerializer.Serialize(new State
                        {
                            Tokens = _tokens.Values.Where(t => t.Access).ToList(),
                            Posted = _posted.Select(p => new[] { p.Resource, p.Id, p.Body.ToString() }).ToList(),
                        }, StateOptions));
                    response.StatusCode = status;
                    if (location != null)
                        response.RedirectLocation = location;
                    var bytes = Encoding.UTF8.GetBytes(text ?? "");
                    response.ContentType = contentType;
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("cloud: " + ex);
                try { response.StatusCode = 500; } catch { }
            }
            finally
            {
                try { response.Close(); } catch { }
            }
        }

        (int, string, string, string) Route(HttpListenerRequest request, string path, Dictionary<string, string> query,
            Dictionary<string, string> form, string body)
        {
            const string Text = "text/plain; charset=utf-8", Xml = "application/xml; charset=utf-8", Html = "text/html; charset=utf-8";
            var oauth = ParseAuthorization(request.Headers["Authorization"]);

            switch (path)
            {
                case "oauth/request_token":
                {
                    if (!Verify(request, query, form, oauth, null))
                        return (401, Text, "firma OAuth non valida", null);
                    var token = NewToken(oauth["oauth_consumer_key"]);
                    token.Callback = oauth.GetValueOrDefault("oauth_callback");
                    return (200, Text, $"oauth_token={token.Key}&oauth_token_secret={token.Secret}&oauth_callback_confirmed=true", null);
                }
                case "oauth/authorize":
                {
                    var key = form.GetValueOrDefault("oauth_token") ?? query.GetValueOrDefault("oauth_token") ?? "";
                    _tokens.TryGetValue(key, out var token);
                    // A token that is already an access token cannot be authorized again. A wrong
                    // username or password falls through to the login form with the error
                    // paragraph shown.
                    if (token == null || token.Access)
                        return (400, Text, "oauth_token sconosciuto", null);
                    if (request.HttpMethod == "POST")
                    {
                        var user = Data.Users.FirstOrDefault(u => u.Username == form.GetValueOrDefault("username") && u.Password == form.GetValueOrDefault("password"));
                        if (user != null)
                        {
                            token.Verifier = NewSecret();
                            token.PractitionerId = user.PractitionerId;
                            var callback = token.Callback ?? Url + "oauth/wait";
                            return (302, Text, "", callback + (callback.Contains('?') ? "&" : "?") +
                                $"oauth_token={Uri.EscapeDataString(token.Key)}&oauth_verifier={Uri.EscapeDataString(token.Verifier)}");
                        }
                    }
                    return (200, Html, LoginForm(key, query.GetValueOrDefault("j_cancel"), request.HttpMethod == "POST"), null);
                }
                case "oauth/access_token":
                {
                    _tokens.TryGetValue(oauth.GetValueOrDefault("oauth_token") ?? "", out var requestToken);
                    if (requestToken == null || requestToken.Access || !Verify(request, query, form, oauth, requestToken)
                        || requestToken.Verifier == null || requestToken.Verifier != oauth.GetValueOrDefault("oauth_verifier"))
                        return (401, Text, "token o verifier non validi", null);
                    // The request token is removed, so its verifier can be exchanged for an access
                    // token only once.
                    _tokens.Remove(requestToken.Key);
                    var token = NewToken(requestToken.Consumer);
                    token.Access = true;
                    token.PractitionerId = requestToken.PractitionerId;
                    return (200, Text, $"oauth_token={token.Key}&oauth_token_secret={token.Secret}&practitionerId={Uri.EscapeDataString(PersonnelUrn + token.PractitionerId)}", null);
                }
                case "oauth/wait":
                    return (200, Text, "autorizzazione completata", null);
            }

            // Data requests: signed with a valid access token.
            _tokens.TryGetValue(oauth.GetValueOrDefault("oauth_token") ?? "", out var access);
            if (access == null || !access.Access || access.Revoked || !Verify(request, query, form, oauth, access))
                return (401, Xml, Error("FRMW0401", "Access token non valido o revocato"), null);

            if (request.HttpMethod == "GET")
                switch (path)
                {
                    case "authentication/identify":
                        var practitioner = Data.Practitioners.Single(p => p.Id == access.PractitionerId);
                        return (200, Xml, new XDocument(Entry(practitioner)).ToString(), null);
                    case "patientregistry/patient":
                    case "secrets":
                    case "clinicalrecords/patientexemption":
                        return (200, Xml, Feed(path, query, access.PractitionerId).ToString(), null);
                }
            else if (request.HttpMethod == "POST")
                switch (path)
                {
                    case "oauth/logout":
                        access.Revoked = true;
                        return (200, Text, "", null);
                    case "monitoring/synchronization":
                    case "clinicalrecords/sicknessnote":
                    case "clinicalrecords/problemobservation":
                        var document = XDocument.Parse(body);
                        var id = document.Root.Elements().FirstOrDefault(e => e.Name.LocalName == "id")?.Value;
                        if (string.IsNullOrEmpty(id))
                            return (400, Xml, Error("FRMW1001", "Entry senza id"), null);
                        // Each sync reports under its archive id again, so monitoring reports are all kept; a clinical entry is never overwritten.
                        if (path != "monitoring/synchronization" && _posted.Any(p => p.Resource == path && p.Id == id))
                            return (409, Xml, Error("FRMW1014", "Risorsa già presente: " + id), null);
                        _posted.Add(new PostedEntry { Resource = path, Id = id, Body = document });
                        return (201, Xml, "", null);
                }
            return (404, Text, "risorsa sconosciuta", null);
        }

        static string Error(string code, string message) =>
            new XElement(Hcp + "error", new XElement(Hcp + "code", code), new XElement(Hcp + "message", message)).ToString();

        static string LoginForm(string token, string cancel, bool failed) =>
            "<!DOCTYPE html><html><head><title>cyriLia - Accesso</title></head><body>" +
            (failed ? "<p class=\"error\">Nome utente o password non validi.</p>" : "") +
            "<form method=\"post\" action=\"/oauth/authorize\">" +
            $"<input type=\"hidden\" name=\"oauth_token\" value=\"{WebUtility.HtmlEncode(token)}\"/>" +
            "<label>Nome utente <input name=\"username\"/></label><label>Password <input type=\"password\" name=\"password\"/></label>" +
            "<button type=\"submit\">Accedi</button>" +
            (cancel != null ? $" <a href=\"{WebUtility.HtmlEncode(cancel)}\">Annulla</a>" : "") +
            "</form></body></html>";

        Token NewToken(string consumer)
        {
            var token = new Token { Key = NewSecret(), Secret = NewSecret(), Consumer = consumer };
            _tokens[token.Key] = token;
            return token;
        }

        static string NewSecret() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

        // The feed of one resource: rows of the status asked, published within [published-min, published-max],
        // owned (through the patient record) by the practitioner asked, oldest first, one page from start-index.
        XElement Feed(string path, Dictionary<string, string> query, string signedIn)
        {
            // owner and status accept a full urn, since only the part after the last colon is
            // compared. So a personnel urn ending in p1 and plain p1 select the same practitioner.
            var owner = (query.GetValueOrDefault("owner") ?? query.GetValueOrDefault("patientrecordowner") ?? signedIn).Split(':').Last();
            var status = (query.GetValueOrDefault("status") ?? "Active").Split(':').Last();
            var min = ParseDate(query.GetValueOrDefault("published-min"), DateTimeOffset.MinValue);
            var max = ParseDate(query.GetValueOrDefault("published-max"), DateTimeOffset.MaxValue);
            int.TryParse(query.GetValueOrDefault("start-index"), out var start);

            var owned = Data.Records.Where(r => r.OwnerId == owner).ToList();
            IEnumerable<Row> rows = path switch
            {
                "patientregistry/patient" => Data.Patients.Where(p => owned.Any(r => r.PatientId == p.Id)),
                "secrets" => owned,
                _ => Data.Exemptions.Where(e => owned.Any(r => r.Id == e.RecordId)),
            };
            var selected = rows.Where(r => r.Status == status && r.Published >= min && r.Published <= max)
                .OrderBy(r => r.Published).ThenBy(r => r.Id, StringComparer.Ordinal).ToList();
            // For example, with 120 matching rows, PageSize 50 and start-index 100, the page holds
            // 20 rows, hasNextItems is false and nextStartIndex is 120.
            var page = selected.Skip(start).Take(PageSize).ToList();

            return new XElement(Hcp + "feed",
                new XElement(Hcp + "id", "urn:rete.valvivex.it:" + path.Replace('/', ':')),
                new XElement(Hcp + "updated", Format(DateTimeOffset.Now)),
                new XElement(Hcp + "totalResults", selected.Count),
                new XElement(Hcp + "hasNextItems", start + page.Count < selected.Count ? "true" : "false"),
                new XElement(Hcp + "nextStartIndex", start + page.Count),
                page.Select(Entry));
        }

        XElement Entry(Row row)
        {
            string urn, category;
            string owner = null, recordId = null;
            var data = new List<XElement>();
            switch (row)
            {
                case PractitionerRow p:
                    urn = PersonnelUrn; category = "Personnel";
                    data.Add(Value("Name", p.Name));
                    data.Add(Value("Surname", p.Surname));
                    data.Add(Value("Email", p.Email));
                    data.Add(Value("Address", p.Address));
                    data.Add(new XElement(Model + "n", new XAttribute("n", "Office"), City(p.OfficeCityIstat, p.OfficeCity), Value("Address", p.Address)));
                    break;
                case PatientRow p:
                    urn = "urn:rete.valvivex.it:patientregistry:patient:"; category = "Patient";
                    // Patients get an Owner relationship but no Author or Owner data nodes. The
                    // owner is taken from the first record found for the patient.
                    owner = Data.Records.FirstOrDefault(r => r.PatientId == p.Id)?.OwnerId;
                    data.Add(Value("Name", p.Name));
                    data.Add(Value("Surname", p.Surname));
                    data.Add(Code("TaxCode", "urn:rete.valvivex.it:taxcode", p.TaxCode));
                    data.Add(Code("Gender", "urn:rete.valvivex.it:gender", p.Gender));
                    if (p.DateOfBirth != null)
                        data.Add(Value("DateOfBirth", p.DateOfBirth));
                    data.Add(new XElement(Model + "n", new XAttribute("n", "Residence"), City(p.CityIstat, p.City), Value("Address", p.Address)));
                    foreach (var (name, number) in new[] { ("HomePhone", p.HomePhone), ("WorkPhone", p.WorkPhone), ("MobilePhone", p.MobilePhone) })
                        if (number != null)
                            data.Add(new XElement(Model + "n", new XAttribute("n", name), Value("Number", number)));
                    if (p.Email != null)
                        data.Add(Value("Email", p.Email));
                    break;
                case RecordRow r:
                    urn = "urn:rete.valvivex.it:secrets:patientrecord:"; category = "PatientRecord";
                    owner = r.OwnerId;
                    data.Add(Ref("Patient", "urn:rete.valvivex.it:patientregistry:patient", r.PatientId));
                    break;
                default:
                    var e = (ExemptionRow)row;
                    urn = "urn:rete.valvivex.it:clinicalrecords:patientexemption:"; category = "PatientExemption";
                    recordId = e.RecordId;
                    owner = Data.Records.FirstOrDefault(r => r.Id == e.RecordId)?.OwnerId;
                    data.Add(Code("Code", "urn:rete.valvivex.it:exemption:code", e.Code));
                    data.Add(Ref("PatientRecord", "urn:rete.valvivex.it:secrets:patientrecord", e.RecordId));
                    break;
            }
            if (owner != null && !(row is PatientRow))
            {
                data.Add(Ref("Author", "urn:rete.valvivex.it:personnelregistry:personnel", owner));
                data.Add(Ref("Owner", "urn:rete.valvivex.it:personnelregistry:personnel", owner));
            }

            var entry = new XElement(Hcp + "entry",
                new XElement(Hcp + "category", new XAttribute("node", category)),
                new XElement(Hcp + "id", urn + row.Id),
                new XElement(Hcp + "published", Format(row.Published)));
            if (owner != null)
                entry.Add(Relationship("Owner", PersonnelUrn + owner));
            if (recordId != null)
                entry.Add(Relationship("PatientRecord", "urn:rete.valvivex.it:secrets:patientrecord:" + recordId));
            entry.Add(new XElement(Hcp + "status", new XAttribute("node", StatusUrn + row.Status)));
            entry.Add(new XElement(Hcp + "content", new XAttribute("type", "application/xml"), new XAttribute("model", Model.NamespaceName),
                new XElement(Model + "n", new XAttribute("n", category),
                    Code("Id", urn.TrimEnd(':'), row.Id), data)));
            return entry;
        }

        static XElement Value(string name, string value) => new XElement(Model + "n", new XAttribute("n", name), new XElement(Model + "v", value ?? ""));
        static XElement Code(string name, string system, string code) => new XElement(Model + "c", new XAttribute("n", name), new XAttribute("cs", system), new XAttribute("c", code ?? ""));
        static XElement Ref(string name, string system, string id) => new XElement(Model + "n", new XAttribute("n", name), Code("RefId", system, id));
        static XElement City(string istat, string name) => new XElement(Model + "n", new XAttribute("n", "City"), Code("Code", "urn:rete.valvivex.it:istat:city", istat), new XElement(Model + "v", name ?? ""));
        static XElement Relationship(string node, string refId) => new XElement(Hcp + "relationship", new XAttribute("node", node), new XElement(Hcp + "ref-id", refId));

        static string Format(DateTimeOffset date) => date.ToLocalTime().ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);

        static DateTimeOffset ParseDate(string value, DateTimeOffset fallback)
        {
            // A '+' of an offset left unencoded in the query arrives as a space.
            return value != null && DateTimeOffset.TryParse(value.Replace(' ', '+'), CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var date)
                ? date : fallback;
        }

        // OAuth 1.0a (RFC 5849): the HMAC-SHA1 of the method, the URL without query and every parameter
        // (query, form fields, oauth_* of the header but the signature), keyed by consumer and token secrets.
        bool Verify(HttpListenerRequest request, Dictionary<string, string> query, Dictionary<string, string> form,
            Dictionary<string, string> oauth, Token token)
        {
            var consumer = Data.Consumers.FirstOrDefault(c => c.Key == oauth.GetValueOrDefault("oauth_consumer_key"));
            if (consumer == null || oauth.GetValueOrDefault("oauth_signature_method") != "HMAC-SHA1" || !oauth.ContainsKey("oauth_signature"))
                return false;
            if (token != null && token.Consumer != consumer.Key)
                return false;
            // Parameters are encoded, joined as name=value and sorted ordinally. Form fields count
            // only when the body is form-encoded, so an XML POST body is not part of the
            // signature.
            var parameters = query.Concat(form).Concat(oauth.Where(p => p.Key != "oauth_signature"))
                .Select(p => Encode(p.Key) + "=" + Encode(p.Value))
                .OrderBy(p => p, StringComparer.Ordinal);
            var baseString = request.HttpMethod.ToUpperInvariant() + "&" + Encode(request.Url.GetLeftPart(UriPartial.Path)) + "&" + Encode(string.Join("&", parameters));
            // With no token, as for request_token, the key ends in a bare '&', because Encode
            // turns null into an empty string.
            using var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(consumer.Secret) + "&" + Encode(token?.Secret)));
            var expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
            return CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(expected), Encoding.ASCII.GetBytes(oauth["oauth_signature"]));
        }

        static string Encode(string value) => Uri.EscapeDataString(value ?? "");

        static Dictionary<string, string> ParseForm(string text)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in (text ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var i = pair.IndexOf('=');
                string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
                // A name with no '=' maps to an empty value, and a repeated name keeps its last
                // value.
                result[Decode(i < 0 ? pair : pair[..i])] = i < 0 ? "" : Decode(pair[(i + 1)..]);
            }
            return result;
        }

        static Dictionary<string, string> ParseAuthorization(string header)
        {
            var result = new Dictionary<string, string>();
            if (header == null || !header.StartsWith("OAuth ", StringComparison.OrdinalIgnoreCase))
                return result;
            foreach (var part in header[6..].Split(','))
            {
                var i = part.IndexOf('=');
                // Parts with no '=' or with '=' first are skipped, and quotes around values are
                // stripped before decoding.
                if (i > 0)
                    result[Uri.UnescapeDataString(part[..i].Trim())] = Uri.UnescapeDataString(part[(i + 1)..].Trim().Trim('"'));
            }
            return result;
        }
    }
}
