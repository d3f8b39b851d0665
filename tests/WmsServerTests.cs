/*
 * Starts a WmsServer.Server on a loopback port, then exercises XmlConnector log-on, session reuse
 * and log-off, RUN, query, insert/update, delete and print messages, and the update Downloader
 * against it. The constructor starts one server and keeps its base URL in _Url. Spust starts any
 * further server a test needs, such as one over a copied data folder. Every server started goes
 * into _Servery, and Dispose stops each of them. Pripoj gives each test a connector that is
 * already logged on. The Downloader tests compare what they fetch with the files under
 * wmsdata/aktualizace/WMS_35 beside the server assembly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Net;
using System.Net.Sockets;
using WMSDownloader;
using Xunit;
using XmlCommunicator;
using Record = XmlCommunicator.Record;
using Attribute = XmlCommunicator.Attribute;
using Xc = XmlCommunicator.XmlCommunicator;

namespace Tests
{
    /// <summary>
    /// XmlCommunicator (XmlConnector and its messages) and WMSDownloader (Downloader) against the ERP server stand-in,
    /// started for each test on a free port of 127.0.0.1 with the data of wmsdata.
    /// </summary>
    public class WmsServerTests : IDisposable
    {
        /// <summary>
        /// Every server this instance starts, so that Dispose can stop each one, including extra
        /// servers started inside a test; _Servery[0] is the constructor's server.
        /// </summary>
        private readonly List<WmsServer.Server> _Servery = new List<WmsServer.Server>();
        private readonly string _Url;

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own server
        /// on its own port.
        /// </summary>
        public WmsServerTests()
        {
            _Url = Spust(new WmsServer.Server());
        }

        public void Dispose()
        {
            foreach (WmsServer.Server s in _Servery)
                s.Stop();
        }

        private string Spust(WmsServer.Server server)
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped right
            // after reading the port so that the server can bind to it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            server.Start(port);
            _Servery.Add(server);
            return "http://127.0.0.1:" + port + "/";
        }

        /// <summary>
        /// The fourth argument is the password: WrongPasswordIsRefused passes "spatne" there and
        /// Connect fails.
        /// </summary>
        private XmlConnector Pripoj()
        {
            XmlConnector c = new XmlConnector(_Url, "test", "skladnik", "heslo");
            // Connect logs on, so the connector returned already carries a SessionToken.
            c.Connect();
            return c;
        }

        private static string SlozkaAktualizaci
        {
            // Folder that holds the update's UpdateManifest.xml and client files as the server
            // offers them, used as the expected content.
            get { return Path.Combine(Path.GetDirectoryName(typeof(WmsServer.Server).Assembly.Location), "wmsdata", "aktualizace", "WMS_35"); }
        }

        [Fact]
        public void ConnectorLogsOnProcessesXmlAndLogsOff()
        {
            // The answer is the asked URL without its trailing slash.
            string active = XmlConnector.GetActiveServer(_Url);
            // GETREDIRECTINFO answers empty: the server asked is the active one, its gateway beside data.asmx.
            Assert.Equal(_Url.TrimEnd('/'), active);
            Assert.Equal(new[] { "test", "vyvoj" }, XmlConnector.GetProfiles(active));

            // The user name differs in case from the one Pripoj uses, and Connect still succeeds.
            XmlConnector c = new XmlConnector(_Url, "test", "Skladnik", "heslo");
            c.Connect();
            Assert.Equal(_Url + "servicegate.asmx", c.ActiveServer);
            string token = c.SessionToken;
            Assert.False(string.IsNullOrEmpty(token));
            // The log-on query answers with the worker's name and warehouse 10 in the first output
            // row.
            XmlResult r = new XmlResult(c.ProcessXml("<RUN CLASSID=\"22264\" FUNCTIONID=\"22680\" code=\"prihlaseni\" uzivatel=\"skladnik\"/>"));
            Assert.Equal(XmlResult.ResultState.SUCCESS, r.STATE);
            Assert.Equal("Jan Skladník", r.OutputParams.Rows[0]["jmeno"]);
            Assert.Equal(10, r.OutputParams.Rows[0]["sklad"]);

            // A saved session stays (KeepAlive); after LogOff the old token is refused and
            // ProcessXml logs on again and repeats the message.
            XmlConnector ulozene = new XmlConnector(_Url, "test", "skladnik", "heslo", c.ActiveServer, token);
            // Given a saved ActiveServer and token, Connect keeps that token instead of obtaining
            // a new one.
            ulozene.Connect();
            Assert.Equal(token, ulozene.SessionToken);
            ulozene.Disconnect();
            Assert.Null(ulozene.SessionToken);
            // A new token after this call shows that c logged on again; the query itself returns
            // two rows.
            r = new XmlResult(c.ProcessXml("<RUN CLASSID=\"22264\" FUNCTIONID=\"22680\" code=\"verze_noris\"/>"));
            Assert.Equal(2, r.OutputParams.Rows.Count);
            Assert.NotEqual(token, c.SessionToken);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            XmlConnector c = new XmlConnector(_Url, "test", "skladnik", "spatne");
            // A refused log-on throws XmlConnectorException with "ERROR:" in its message and
            // leaves no token.
            XmlConnector.XmlConnectorException ex = Assert.Throws<XmlConnector.XmlConnectorException>(() => c.Connect());
            Assert.Contains("ERROR:", ex.Message);
            Assert.Null(c.SessionToken);
        }

        [Fact]
        public void IdleLogoffWithServerDownKeepsSession()
        {
            XmlConnector c = Pripoj();
            string token = c.SessionToken;
            // An idle limit of 1 with the server stopped right after makes the idle log-off run
            // against a server that no longer answers.
            c.CasOdpojeni = 1;
            _Servery[0].Stop();
            // After a minute without calls the timer logs off; the server is gone, the program goes on.
            System.Threading.Thread.Sleep(62000);
            c.CasOdpojeni = 0;
            Assert.Equal(token, c.SessionToken);
        }

        [Fact]
        public void RunFiltersNamedQueryByParametersAndUserData()
        {
            // Function id first, then class id, matching the FUNCTIONID and CLASSID that the RUN
            // message carries.
            XMLRunArgs args = new XMLRunArgs(22680, 22264);
            args.Parametry.Add("code", "wms_ukoly");
            args.Parametry.Add("sklad", "10");
            args.Parametry.Add("reference", string.Empty);
            // The user data table is named "params" and carries userid 101; together with
            // warehouse 10 and the empty reference it narrows the result to one task, 7001.
            DataTable userData = new DataTable("params");
            userData.Columns.Add("userid", typeof(int));
            userData.Rows.Add(101);
            args.UserData.Add(userData);

            XmlResult r = new XmlRun(args).Process(Pripoj());
            Assert.Equal(XmlResult.ResultState.SUCCESS, r.STATE);
            // The output table takes the name of the query code.
            Assert.Equal("wms_ukoly", r.OutputParams.TableName);
            Assert.Single(r.OutputParams.Rows);
            Assert.Equal(7001, r.OutputParams.Rows[0][0]);
        }

        [Fact]
        public void FailAnswerIsReadAsMessage()
        {
            XMLRunArgs args = new XMLRunArgs(22680, 22264);
            // An unknown query code gives FAIL, no OutputParams and a message that names the code.
            args.Parametry.Add("code", "neni_takovy");
            XmlResult r = new XmlRun(args).Process(Pripoj());
            Assert.Equal(XmlResult.ResultState.FAIL, r.STATE);
            Assert.Null(r.OutputParams);
            Assert.Contains("neni_takovy", r.Messages.message);
        }

        [Fact]
        public void QuerySelectReadsTable()
        {
            // Query answers come back typed: SUBJECTID as int, and hmotnost as decimal 12.5m.
            DataTable dt = Xc.XmlQuerySelectDT(Pripoj(), 22351, Xc.XmlQuerySelectTypes.DATASET,
                "select SUBJECTID, REFERENCE, hmotnost from trida_22351 where stav_zasilky = '10'");
            Assert.Single(dt.Rows);
            Assert.Equal(3001, dt.Rows[0]["SUBJECTID"]);
            Assert.Equal("Z-3001", dt.Rows[0]["REFERENCE"]);
            Assert.Equal(12.5m, dt.Rows[0]["hmotnost"]);
        }

        [Fact]
        public void NewRecordIsInsertedAndRetrieved()
        {
            XmlConnector c = Pripoj();
            // Retrieving id 0 gives an empty template with SubjectID 0 whose Master table already
            // has the class's columns.
            NInstance sablona = Xc.XmlRetrieve(c, 22351, 5, 0);
            Assert.Equal(0, sablona.SubjectID);
            Assert.True(sablona.Master.Columns.Contains("stav_zasilky"));

            // The new record has a class and a reference but no SUBJECTID; its relation links it
            // to record 3001.
            Record zaznam = new Record { ClassID = 22351, REFERENCE = "Z-3003" };
            zaznam.Attributes.Add(new Attribute("stav_zasilky", "10", false));
            zaznam.Relations.Add(new Relation(7, RelationSide.Left, false, 22351, 0, new[] { new SqlInt32(3001) }));
            XmlInsertUpdate insert = new XmlInsertUpdate();
            insert.Records.Add(zaznam);
            XmlResult r = insert.Process(c);
            Assert.Equal(XmlResult.ResultState.SUCCESS, r.STATE);
            // The server returns the new id as a string in ResultedRecords.
            int id = int.Parse((string)r.ResultedRecords[0]);

            // Reading the record back shows the reference, the attribute and the related 3001 in
            // MasterRelations.
            NInstance n = Xc.XmlRetrieve(c, 22351, 0, id);
            Assert.Equal("Z-3003", n.Reference);
            Assert.Equal("10", n.Master.Rows[0]["stav_zasilky"]);
            Assert.Equal(3001, n.MasterRelations.Rows[0]["SUBJECTID"]);
        }

        [Fact]
        public void RecordIsUpdatedAndDeleted()
        {
            XmlConnector c = Pripoj();
            NInstance n = Xc.XmlRetrieve(c, 22351, 0, 3002);
            n.Master.Rows[0]["stav_zasilky"] = "30";
            // Changing the retrieved Master row and sending CreateXml(false) stores the change,
            // which the next retrieve confirms.
            Xc.XmlInsertUpdate(c, n.CreateXml(false));
            Assert.Equal("30", Xc.XmlRetrieve(c, 22351, 0, 3002).Master.Rows[0]["stav_zasilky"]);

            XmlDelete delete = new XmlDelete();
            delete.Records.Add(new Record(22351, 3002));
            Assert.Equal(XmlResult.ResultState.SUCCESS, delete.Process(c).STATE);
            // After the delete, a query for 3002 returns no rows.
            Assert.Empty(Xc.XmlQuerySelectDT(c, 22351, Xc.XmlQuerySelectTypes.DATASET, "select * from trida_22351 where SUBJECTID = 3002").Rows);
            // An update of a record the server does not hold is a FAIL, thrown by the static path.
            Xc.UnsuccessfulXmlDataException ex = Assert.Throws<Xc.UnsuccessfulXmlDataException>(() => Xc.XmlInsertUpdate(c, n.CreateXml(false)));
            // The exception text names the missing id.
            Assert.Contains("3002", ex.Text);
        }

        [Fact]
        public void PrintReachesServer()
        {
            XmlConnector c = Pripoj();
            // ResultedRecords echoes the ids that were printed.
            XmlPrintArgs args = new XmlPrintArgs { PrinterName = "Zebra01", Sablona = 7 };
            args.AddRecords(22351, new[] { 3001 });
            XmlResult r = new XmlPrint(args).Process(c);
            Assert.Equal(XmlResult.ResultState.SUCCESS, r.STATE);
            Assert.Equal("3001", r.ResultedRecords[0]);

            // With 9999 added to the same arguments, the print comes back FAIL.
            args.AddRecords(22351, new[] { 9999 });
            Assert.Equal(XmlResult.ResultState.FAIL, new XmlPrint(args).Process(c).STATE);
        }

        [Fact]
        public void DownloaderFindsAndLoadsUpdate()
        {
            // The current manifest is deleted before and after the test, so StartProcess starts
            // without one and the test leaves none behind.
            string aktualni = Path.Combine(Downloader.AppPath, Downloader._CurrentManifestFileName);
            File.Delete(aktualni);
            try
            {
                Downloader d = new Downloader(_Url + "ClientUpdate.asmx");
                Assert.True(d.StartProcess(false));

                Dictionary<string, byte[]> soubory = new Dictionary<string, byte[]>();
                // The handler receives its arguments by ref and records each loaded file's name
                // and bytes.
                d.LoadFileAfter += (object sender, ref Downloader.LoadFileAfterEventArgs e) => soubory.Add(e.FD.FileName, e.LCFD.Data);
                // StartProcess(true) loads two files, each byte-equal to its source, and saves the
                // server's manifest as the current one.
                Assert.True(d.StartProcess(true));
                Assert.Equal(2, soubory.Count);
                foreach (KeyValuePair<string, byte[]> s in soubory)
                    Assert.Equal(File.ReadAllBytes(Path.Combine(SlozkaAktualizaci, s.Key)), s.Value);
                Assert.Equal(File.ReadAllText(Path.Combine(SlozkaAktualizaci, "UpdateManifest.xml")), File.ReadAllText(aktualni));
            }
            finally
            {
                File.Delete(aktualni);
            }
        }

        [Fact]
        public void DownloaderRefusesPathOutsideProgramFolder()
        {
            // A uniquely named temporary data folder with the update texts and a manifest whose
            // file path is changed to "../wms_verze.txt".
            string data = Path.Combine(Path.GetTempPath(), "wmsdata_" + Guid.NewGuid().ToString("N"));
            string klient = Path.Combine(data, "aktualizace", "WMS_35");
            Directory.CreateDirectory(klient);
            try
            {
                File.Copy(Path.Combine(SlozkaAktualizaci, "..", "..", "aktualizace_texty.tsv"), Path.Combine(data, "aktualizace_texty.tsv"));
                File.WriteAllText(Path.Combine(klient, "UpdateManifest.xml"), File.ReadAllText(Path.Combine(SlozkaAktualizaci, "UpdateManifest.xml")).Replace("wms_verze.txt", "../wms_verze.txt"));
                // This second server is started through Spust, so Dispose stops it too; the check
                // at StartProcess(false) throws a DownloaderException naming the path.
                Downloader d = new Downloader(Spust(new WmsServer.Server(data)) + "ClientUpdate.asmx");
                Downloader.DownloaderException ex = Assert.Throws<Downloader.DownloaderException>(() => d.StartProcess(false));
                Assert.Contains("../wms_verze.txt", ex.Message);
            }
            finally
            {
                // Deletes the copied folder and everything in it.
                Directory.Delete(data, true);
            }
        }
    }
}
