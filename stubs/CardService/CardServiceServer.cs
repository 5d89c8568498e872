// Stands in for the card service (sign-in, register, anonymous status, user details, image upload,
// outbox): an HttpListener on 127.0.0.1 with its users kept in memory. A member's PlayFab player is made, or tied to the
// player of a session ticket, in the PlayFab stand-in of the same process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;
using PlayFab;

namespace CardService
{
    public class CardUser
    {
        public int Id;
        public string Email, Password, FirstName, LastName, CustomId, PlayFabId, OutboxKey;
        public readonly List<Dictionary<string, string>> Outbox = new List<Dictionary<string, string>>();
    }

    public class CardServiceServer
    {
        public readonly List<CardUser> Users = new List<CardUser>();
        public readonly Dictionary<string, byte[]> Images = new Dictionary<string, byte[]>();
        readonly Dictionary<string, CardUser> tokens = new Dictionary<string, CardUser>();
        readonly HttpListener listener = new HttpListener();
        public readonly string BaseUrl;

        public CardServiceServer(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/simple";
            listener.Prefixes.Add(BaseUrl + "/");
        }

        public CardUser AddUser(string email, string password, string firstName, string lastName, string sessionTicket = null)
        {
            var user = new CardUser { Id = 386 + Users.Count, Email = email, Password = password, FirstName = firstName, LastName = lastName,
                CustomId = Guid.NewGuid().ToString("N"), OutboxKey = Guid.NewGuid().ToString("N") };
            lock (Users) Users.Add(user);
            PlayFabServer.LinkCustomId(user.CustomId, sessionTicket);
            return user;
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public void Stop() => listener.Close();

        void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try { ctx = listener.EndGetContext(ar); listener.BeginGetContext(OnRequest, null); }
            catch (Exception) { return; }
            int status = 200;
            object reply;
            try { lock (Users) reply = Route(ctx.Request, ref status); }
            catch (Exception e) { status = 500; reply = Error("ServerError", e.Message); }
            var bytes = reply as byte[] ?? Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = reply is byte[] ? "image/png" : "application/json";
            ctx.Response.OutputStream.Write(bytes);
            ctx.Response.Close();
        }

        object Route(HttpListenerRequest req, ref int status)
        {
            var path = req.Url.AbsolutePath.Substring("/simple".Length);
            var query = HttpUtility.ParseQueryString(req.Url.Query);
            var files = new Dictionary<string, byte[]>();
            var form = req.HttpMethod == "POST" ? ReadForm(req, files) : new Dictionary<string, string>();
            string F(string key) => form.TryGetValue(key, out var v) ? v : null;
            CardUser byToken = tokens.GetValueOrDefault(query["oauth_token"] ?? F("oauth_token") ?? "");

            switch (req.HttpMethod + " " + path)
            {
                case "POST /oauth":
                    var user = Users.FirstOrDefault(u => u.Email == F("username") && u.Password == F("password"));
                    if (user == null) { status = 403; return Error("HTTPForbidden", "Invalid email or password"); }
                    if (F("pst") != null && user.PlayFabId == null) { user.PlayFabId = F("pst").Split('-')[0]; PlayFabServer.LinkCustomId(user.CustomId, F("pst")); }
                    var token = Guid.NewGuid().ToString("N");
                    tokens[token] = user;
                    return new { status = "ok", access_token = token, custom_id = user.CustomId, playfab_id = user.PlayFabId };
                case "POST /register":
                    if (F("email") == null || !F("email").Contains('@')) { status = 400; return Error("Invalid", "Invalid email", new { email = "Enter a valid email address" }); }
                    if (new[] { "password", "first_name", "last_name" }.Any(k => string.IsNullOrEmpty(F(k)))) { status = 400; return Error("Invalid", "Missing fields"); }
                    if (Users.Any(u => u.Email == F("email"))) { status = 409; return Error("CustomerAlreadyRegistered", "Email already registered"); }
                    var added = AddUser(F("email"), F("password"), F("first_name"), F("last_name"), F("pst"));
                    added.PlayFabId = F("pst")?.Split('-')[0];
                    status = 201;
                    return new { status = "registered", item = new { id = added.Id.ToString(), email = added.Email, first_name = added.FirstName } };
                case "POST /user/anonymous":
                    var known = Users.FirstOrDefault(u => u.Email == F("email"));
                    return new { rels = "", item = new { status = known == null ? "none" : "registered",
                        attributes = known?.PlayFabId == null ? new object[0] : new object[] { new { playfab = known.PlayFabId } } } };
                case "GET /user":
                    if (byToken == null) { status = 401; return Error("HTTPUnauthorized", "Invalid token"); }
                    return new { rels = new { outbox = BaseUrl + "/outbox/" + byToken.OutboxKey },
                        item = new { first_name = byToken.FirstName, email = byToken.Email, id = byToken.Id.ToString() } };
                case "POST /upload/image":
                    if (byToken == null) { status = 401; return Error("HTTPUnauthorized", "Invalid token"); }
                    if (!files.TryGetValue("file", out var png)) { status = 400; return Error("Invalid", "No file"); }
                    var name = Guid.NewGuid().ToString("N") + ".png";
                    Images[name] = png;
                    return new { rels = new { download = BaseUrl + "/images/" + name } };
            }
            if (req.HttpMethod == "GET" && path.StartsWith("/images/") && Images.TryGetValue(path.Substring(8), out var image)) return image;
            var owner = path.StartsWith("/outbox/") ? Users.FirstOrDefault(u => u.OutboxKey == path.Substring(8)) : null;
            if (req.HttpMethod == "POST" && owner != null)
            {
                var recipients = JsonDocument.Parse(form.GetValueOrDefault("recipients", "[]")).RootElement.EnumerateArray().SelectMany(r => r.EnumerateObject());
                if (recipients.Any(r => !r.Value.GetString().Contains('@'))) { status = 400; return Error("Invalid", "A recipient has no address"); }
                owner.Outbox.Add(form);
                status = 201;
                return new { status = "sent" };
            }
            status = 404;
            return Error("NotFound", "No route " + path);
        }

        static object Error(string type, string message, object details = null) => new { error = new { type, message, details } };

        // Reads a url-encoded or multipart form; file parts go to files.
        static Dictionary<string, string> ReadForm(HttpListenerRequest req, Dictionary<string, byte[]> files)
        {
            var body = new MemoryStream();
            req.InputStream.CopyTo(body);
            var bytes = body.ToArray();
            var form = new Dictionary<string, string>();
            var type = req.ContentType ?? "";
            if (!type.StartsWith("multipart/"))
            {
                var fields = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(bytes));
                foreach (string key in fields) if (key != null) form[key] = fields[key];
                return form;
            }
            var boundary = Encoding.ASCII.GetBytes("--" + type.Split("boundary=")[1].Split(';')[0].Trim('"'));
            var starts = new List<int>();
            for (int i = bytes.AsSpan().IndexOf(boundary); i >= 0; )
            {
                starts.Add(i);
                int next = bytes.AsSpan(i + boundary.Length).IndexOf(boundary);
                i = next < 0 ? -1 : i + boundary.Length + next;
            }
            for (int k = 0; k + 1 < starts.Count; k++)
            {
                int from = starts[k] + boundary.Length + 2, to = starts[k + 1] - 2;
                int split = bytes.AsSpan(from, to - from).IndexOf("\r\n\r\n"u8);
                if (split < 0) continue;
                var headers = Encoding.UTF8.GetString(bytes, from, split);
                var content = bytes[(from + split + 4)..to];
                string Attr(string a) { var m = System.Text.RegularExpressions.Regex.Match(headers, "; *" + a + "=\"([^\"]*)\""); return m.Success ? m.Groups[1].Value : null; }
                if (Attr("filename") != null || headers.Contains("application/octet-stream")) files[Attr("name")] = content;
                else form[Attr("name")] = Encoding.UTF8.GetString(content);
            }
            return form;
        }
    }
}
