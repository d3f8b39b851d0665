// Stand-in for the ERP server (the real one is not here) that XmlCommunicator, WMSDownloader
// and the WMS client talk to over SOAP 1.1. It serves on 127.0.0.1/localhost:
//   data.asmx         GetInfo: GETREDIRECTINFO (empty: this server), GETPROFILES (delimiter=...)
//   servicegate.asmx  LogOn (users of uzivatele.tsv), KeepAlive, LogOff, ProcessXml (Zpravy.cs)
//   ClientUpdate.asmx GetMessages, GetClientManifestInfo, LoadClientFile (folder aktualizace/<client>)
// The service is told by the last segment of the URL path, the method by the SOAPAction header.
// Its data are the files in the folder wmsdata beside it (see Tabulka.cs); it keeps them in memory.
// Usage: mono WmsServer.exe <port> [data folder]   (ends on Ctrl+C)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace WmsServer
{
    public partial class Server
    {
        public const string NsData = "http://vendor.example/webservices/";
        public const string NsUpdate = "http://elrolia.cz/webservices/";
        private const string NsSoap = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>
        /// The tables by name (file name without .tsv), in any case.
        /// </summary>
        public readonly Dictionary<string, Tabulka> Tabulky = new Dictionary<string, Tabulka>(StringComparer.OrdinalIgnoreCase);

        private readonly string _Data;
        private readonly Dictionary<string, string> _Relace = new Dictionary<string, string>();
        private readonly object _Zamek = new object();
        private HttpListener _Listener;

        public static void Main(string[] args)
        {
            Server server = args.Length > 1 ? new Server(args[1]) : new Server();
            server.Start(int.Parse(args[0]));
            Thread.Sleep(Timeout.Infinite);
        }

        public Server() : this(Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "wmsdata"))
        {
        }

        public Server(string data)
        {
            _Data = data;
            foreach (string soubor in Directory.GetFiles(data, "*.tsv"))
            {
                Tabulka t = Tabulka.Nacti(soubor);
                Tabulky[t.Nazev] = t;
            }
            Registruj();
        }

        public void Start(int port)
        {
            _Listener = new HttpListener();
            _Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _Listener.Prefixes.Add("http://localhost:" + port + "/");
            _Listener.Start();
            Console.WriteLine("WmsServer: http://127.0.0.1:{0}/, {1} tables from {2}", port, Tabulky.Count, _Data);
            new Thread(Prijimej) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _Listener.Close();
        }

        /// <summary>
        /// The table of this name; a missing one is a request the server cannot meet.
        /// </summary>
        public Tabulka Najdi(string nazev)
        {
            Tabulka t;
            if (!Tabulky.TryGetValue(nazev, out t))
                throw new ChybaServeru("Tabulka " + nazev + " na serveru není.");
            return t;
        }

        private void Prijimej()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = _Listener.GetContext(); }
                catch (Exception) { return; } // stopped
                try { Obsluz(ctx); }
                catch (Exception ex) { Console.WriteLine("WmsServer: " + ex.Message); } // the client went away
            }
        }

        /// <summary>
        /// One SOAP call: the answer is the method's Response element holding its Result, or a
        /// soap:Fault with HTTP 500.
        /// </summary>
        private void Obsluz(HttpListenerContext ctx)
        {
            string[] cesta = ctx.Request.Url.Segments;
            string sluzba = cesta[cesta.Length - 1].ToLowerInvariant();
            string akce = (ctx.Request.Headers["SOAPAction"] ?? "").Trim('"');
            XmlDocument odpoved = new XmlDocument();
            XmlElement obalka = odpoved.CreateElement("soap", "Envelope", NsSoap);
            odpoved.AppendChild(obalka);
            XmlElement telo = odpoved.CreateElement("soap", "Body", NsSoap);
            obalka.AppendChild(telo);
            ctx.Response.StatusCode = 200;
            try
            {
                XmlDocument dotaz = new XmlDocument();
                dotaz.XmlResolver = null;
                dotaz.Load(ctx.Request.InputStream);
                XmlElement metoda = null;
                foreach (XmlNode n in dotaz.GetElementsByTagName("Body", NsSoap)[0].ChildNodes)
                    if (metoda == null && n is XmlElement)
                        metoda = (XmlElement)n;
                string ns = sluzba == "clientupdate.asmx" ? NsUpdate : NsData;
                if (akce != ns + metoda.LocalName || metoda.NamespaceURI != ns)
                    throw new ChybaServeru("SOAPAction " + akce + " nepatří k " + sluzba + ".");
                XmlElement response = odpoved.CreateElement(metoda.LocalName + "Response", ns);
                telo.AppendChild(response);
                XmlElement vysledek = odpoved.CreateElement(metoda.LocalName + "Result", ns);
                response.AppendChild(vysledek);
                lock (_Zamek)
                    Metoda(sluzba, metoda, vysledek);
            }
            catch (Exception ex)
            {
                ctx.Response.StatusCode = 500;
                telo.RemoveAll();
                XmlElement fault = odpoved.CreateElement("soap", "Fault", NsSoap);
                telo.AppendChild(fault);
                fault.AppendChild(odpoved.CreateElement("faultcode")).InnerText = "soap:Server";
                fault.AppendChild(odpoved.CreateElement("faultstring")).InnerText = ex.Message;
            }
            byte[] data = Encoding.UTF8.GetBytes(odpoved.OuterXml);
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        private void Metoda(string sluzba, XmlElement m, XmlElement vysledek)
        {
            Func<string, string> p = nazev => m[nazev, m.NamespaceURI] == null ? null : m[nazev, m.NamespaceURI].InnerText;
            switch (sluzba + "/" + m.LocalName)
            {
                case "data.asmx/GetInfo":
                    vysledek.InnerText = GetInfo(p("myCode"), p("myValue") ?? "");
                    break;
                case "servicegate.asmx/LogOn":
                    vysledek.InnerText = LogOn(p("profile"), p("username"), p("password"));
                    break;
                case "servicegate.asmx/KeepAlive":
                    vysledek.InnerText = _Relace.ContainsKey(p("sessionToken") ?? "") ? "1" : "ERROR: Relace na serveru není.";
                    break;
                case "servicegate.asmx/LogOff":
                    _Relace.Remove(p("sessionToken") ?? "");
                    break;
                case "servicegate.asmx/ProcessXml":
                    vysledek.InnerText = ProcessXml(p("sessionToken"), p("inputXml"));
                    break;
                case "clientupdate.asmx/GetMessages":
                    GetMessages(m, p("language"), vysledek);
                    break;
                case "clientupdate.asmx/GetClientManifestInfo":
                    GetClientManifestInfo(p("clientName"), vysledek);
                    break;
                case "clientupdate.asmx/LoadClientFile":
                    LoadClientFile(p("clientName"), p("fileName"), vysledek);
                    break;
                default:
                    throw new ChybaServeru("Metodu " + m.LocalName + " služba " + sluzba + " nemá.");
            }
        }

        private string GetInfo(string kod, string hodnota)
        {
            switch (kod)
            {
                case "GETREDIRECTINFO":
                    return ""; // no other server: the one asked is the active one
                case "GETPROFILES":
                    string oddelovac = hodnota.StartsWith("delimiter=") ? hodnota.Substring("delimiter=".Length) : ";";
                    List<string> profily = new List<string>();
                    foreach (string[] r in Najdi("profily").Radky)
                        profily.Add(r[0]);
                    return string.Join(oddelovac, profily.ToArray());
                default:
                    return "ERROR: Kód " + kod + " server nezná.";
            }
        }

        /// <summary>
        /// A token for a user of uzivatele.tsv whose login (any case), password and profile match
        /// and whose profile is in profily.tsv; else the "ERROR:" text that XmlConnector refuses,
        /// saying which one failed (without a comma: XmlConnector keeps the part before the first).
        /// </summary>
        private string LogOn(string profil, string login, string heslo)
        {
            Tabulka u = Najdi("uzivatele");
            if (!Najdi("profily").Radky.Exists(r => string.Equals(r[0], profil, StringComparison.OrdinalIgnoreCase)))
                return "ERROR: Neznámý profil.";
            string[] uzivatel = u.Radky.Find(r => string.Equals(u.Bunka(r, "login"), login, StringComparison.OrdinalIgnoreCase)
                && string.Equals(u.Bunka(r, "profil"), profil, StringComparison.OrdinalIgnoreCase));
            if (uzivatel == null)
                return "ERROR: Neznámý uživatel.";
            if (u.Bunka(uzivatel, "heslo") != heslo)
                return "ERROR: Chybné heslo.";
            string token = Guid.NewGuid().ToString("N");
            _Relace[token] = login;
            return token;
        }

        #region ClientUpdate

        /// <summary>
        /// The texts of aktualizace_texty.tsv (kod, jazyk, text) for the codes; a missing one gives
        /// one error text, which Downloader reports as an error on the server.
        /// </summary>
        private void GetMessages(XmlElement m, string jazyk, XmlElement vysledek)
        {
            Tabulka t = Najdi("aktualizace_texty");
            foreach (XmlElement kod in m.GetElementsByTagName("string", NsUpdate))
            {
                Tabulka v = t.Vyber("texty", new Dictionary<string, string> { { "kod", kod.InnerText }, { "jazyk", jazyk } }, true);
                string text = v.Radky.Count > 0 ? v.Bunka(v.Radky[0], "text") : null;
                if (text == null)
                {
                    vysledek.RemoveAll();
                    Pridej(vysledek, "string").InnerText = "ERROR: Text " + kod.InnerText + " (" + jazyk + ") na serveru není.";
                    return;
                }
                Pridej(vysledek, "string").InnerText = text;
            }
        }

        private string SlozkaKlienta(string klient)
        {
            if (string.IsNullOrEmpty(klient) || Path.GetFileName(klient) != klient)
                throw new ChybaServeru("Neplatný klient " + klient + ".");
            return Path.Combine(Path.Combine(_Data, "aktualizace"), klient);
        }

        private void GetClientManifestInfo(string klient, XmlElement vysledek)
        {
            string soubor = Path.Combine(SlozkaKlienta(klient), "UpdateManifest.xml");
            bool chyba = !File.Exists(soubor);
            byte[] data = chyba ? Encoding.UTF8.GetBytes("Klient " + klient + " nemá na serveru manifest.") : File.ReadAllBytes(soubor);
            Pridej(vysledek, "WasError").InnerText = chyba ? "true" : "false";
            Pridej(vysledek, "Data").InnerText = Convert.ToBase64String(data);
        }

        /// <summary>
        /// The file as it is (ZipUsed false), or an ErrorMessage when the client's folder does not
        /// hold it.
        /// </summary>
        private void LoadClientFile(string klient, string nazev, XmlElement vysledek)
        {
            string slozka = Path.GetFullPath(SlozkaKlienta(klient)) + Path.DirectorySeparatorChar;
            string soubor = Path.GetFullPath(Path.Combine(slozka, (nazev ?? "").Replace('\\', '/')));
            bool je = soubor.StartsWith(slozka) && File.Exists(soubor);
            Pridej(vysledek, "Data").InnerText = je ? Convert.ToBase64String(File.ReadAllBytes(soubor)) : "";
            Pridej(vysledek, "Name").InnerText = nazev;
            Pridej(vysledek, "Modified").InnerText = XmlConvert.ToString(je ? File.GetLastWriteTime(soubor) : DateTime.MinValue, XmlDateTimeSerializationMode.RoundtripKind);
            Pridej(vysledek, "ZipUsed").InnerText = "false";
            Pridej(vysledek, "ErrorMessage").InnerText = je ? "" : "Soubor " + nazev + " klient " + klient + " na serveru nemá.";
            Pridej(vysledek, "Flags").InnerText = "";
        }

        #endregion

        /// <summary>
        /// A new child element in the parent's namespace.
        /// </summary>
        private static XmlElement Pridej(XmlElement rodic, string nazev)
        {
            return (XmlElement)rodic.AppendChild(rodic.OwnerDocument.CreateElement(nazev, rodic.NamespaceURI));
        }
    }
}
