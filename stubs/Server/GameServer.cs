// Stand-in for the game's web server (which cannot be had), used only on this machine.
// It answers the four URLs Gatekeeper uses, on 127.0.0.1 only, keeping its data in one folder.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace TriglavServer
{
    public class GameServer
    {
        // The values the client sends (Gatekeeper's constants); anything else is refused.
        public const string BlackListUser = "BLACK_PURCHASE_USER_PLACEHOLDER";
        public const string BlackListPassword = "BLACK_PURCHASE_PASSWORD_PLACEHOLDER";
        public const string UploadAccessCode = "UPLOAD_ACCESS_CODE_PLACEHOLDER";
        public const string DownloadAccessCode = "DOWNLOAD_ACCESS_CODE_PLACEHOLDER";
        public const string BlackListFileName = "fixedaddon.dat";

        // Reply bodies (with status 200); Gatekeeper maps "-1".."-6" (upload) and "-1".."-7","-9"
        // (download) to result codes, and any body of over two characters on download is the packet.
        public const string Ok = "0";
        public const string BadParameters = "-1";   // a field missing or empty
        public const string BadAccessCode = "-2";   // keyCode is not the client's access code
        public const string NoData = "-3";          // download: nothing stored for this e-mail
        public const string WrongPassword = "-4";   // the e-mail is stored with another password

        private readonly HttpListener listener = new HttpListener();
        private readonly object storeLock = new object();
        private Thread loop;
        public int Port { get; }
        public string DataFolder { get; }

        public GameServer(int port, string dataFolder)
        {
            Port = port;
            DataFolder = Path.GetFullPath(dataFolder);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        /// <summary>A port on 127.0.0.1 that is free at the moment of the call.</summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            try { return ((IPEndPoint)probe.LocalEndpoint).Port; } finally { probe.Stop(); }
        }

        public void Start()
        {
            Directory.CreateDirectory(Path.Combine(DataFolder, "accounts"));
            listener.Start();
            loop = new Thread(Accept) { IsBackground = true, Name = "TriglavServer" };
            loop.Start();
        }

        public void Stop()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
            loop?.Join(2000);
        }

        private void Accept()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }   // stopped
                Task.Run(() => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            int status = 200;
            string body = null, note = "";
            try
            {
                string path = req.Url.AbsolutePath;
                bool get = req.HttpMethod == "GET", head = req.HttpMethod == "HEAD", post = req.HttpMethod == "POST";
                if (path == "/update.html" && (get || head)) { body = ""; note = "date"; }
                else if (path == "/fixedaddon.dat" && (get || head)) status = BlackList(req, out body, out note);
                else if (path == "/player_saveddata_upload.php" && post) body = Upload(ReadForm(req), out note);
                else if (path == "/player_saveddata_download.php" && post) body = Download(ReadForm(req), out note);
                else if (path == "/update.html" || path == "/fixedaddon.dat" || path.EndsWith(".php")) status = 405;
                else status = 404;
            }
            catch (Exception e) { status = 500; body = null; note = e.GetType().Name + ": " + e.Message; }
            HttpListenerResponse res = ctx.Response;
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
            res.StatusCode = status;
            res.Headers["Date"] = DateTime.UtcNow.ToString("r");   // the client's game clock
            res.ContentType = "text/plain; charset=utf-8";
            res.ContentLength64 = bytes.Length;
            try { if (req.HttpMethod != "HEAD") res.OutputStream.Write(bytes, 0, bytes.Length); res.Close(); }
            catch (Exception) { }   // the client went away
            string shown = body == null || body.Length > 2 ? bytes.Length + " bytes" : "\"" + body + "\"";
            Console.WriteLine("{0:HH:mm:ss} {1} {2} -> {3} {4} {5}", DateTime.Now, req.HttpMethod, req.Url.AbsolutePath, status, shown, note);
        }

        // The list file is served exactly as stored (the client decrypts it: a 40 character seed then
        // the AES cipher text of a JSON string array). No file gives 404, which the client reads as -10.
        private int BlackList(HttpListenerRequest req, out string body, out string note)
        {
            body = null;
            string expected = "Basic " + Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(BlackListUser + ":" + BlackListPassword));
            if (req.Headers["Authorization"] != expected) { note = "bad authorization"; return 401; }
            string file = Path.Combine(DataFolder, BlackListFileName);
            if (!File.Exists(file)) { note = "no " + BlackListFileName; return 404; }
            body = File.ReadAllText(file).Trim(); note = "black list";
            return 200;
        }

        private string Upload(NameValueCollection form, out string note)
        {
            string email = form["email"], pass = form["pass"], device = form["deviceID"], data = form["savedata"];
            if (Empty(email) || Empty(pass) || Empty(device) || Empty(data)) { note = "missing field"; return BadParameters; }
            if (form["keyCode"] != UploadAccessCode) { note = "bad keyCode"; return BadAccessCode; }
            lock (storeLock)
            {
                string file = AccountFile(email);
                if (File.Exists(file) && Load(file).passHash != PassHash(email, pass)) { note = "wrong password for " + email; return WrongPassword; }
                File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(new Account(email.Trim(), PassHash(email, pass), device, data, DateTime.UtcNow)));
                File.Move(file + ".tmp", file, true);
            }
            note = "stored " + data.Length + " chars for " + email; return Ok;
        }

        private string Download(NameValueCollection form, out string note)
        {
            string email = form["email"], pass = form["pass"], device = form["deviceID"];
            if (Empty(email) || Empty(pass) || Empty(device)) { note = "missing field"; return BadParameters; }
            if (form["keyCode"] != DownloadAccessCode) { note = "bad keyCode"; return BadAccessCode; }
            string file = AccountFile(email);
            Account a;
            lock (storeLock) a = File.Exists(file) ? Load(file) : null;
            if (a == null) { note = "nothing stored for " + email; return NoData; }
            if (a.passHash != PassHash(email, pass)) { note = "wrong password for " + email; return WrongPassword; }
            note = "packet for " + email; return a.savedata;
        }

        public record Account(string email, string passHash, string deviceID, string savedata, DateTime updated);

        private static Account Load(string file) { return JsonSerializer.Deserialize<Account>(File.ReadAllText(file)); }
        private static bool Empty(string s) { return string.IsNullOrWhiteSpace(s); }
        private static string Key(string email) { return email.Trim().ToLowerInvariant(); }
        private static string Hex(string s) { return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant(); }
        // The password is kept only as a hash, salted with the e-mail; files are named by the e-mail's hash.
        private static string PassHash(string email, string pass) { return Hex(Key(email) + "\n" + pass); }
        private string AccountFile(string email) { return Path.Combine(DataFolder, "accounts", Hex(Key(email)) + ".json"); }

        private static NameValueCollection ReadForm(HttpListenerRequest req)
        {
            using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8))
                return HttpUtility.ParseQueryString(r.ReadToEnd());
        }
    }
}
