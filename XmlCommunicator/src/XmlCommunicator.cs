using System;
using XmlCommunicator.WsServiceGate;
using XmlCommunicator.WsData;
using System.Collections;
using System.Data;
using System.Net;
using System.Web.Services.Protocols;
using System.Xml;
using System.ComponentModel;

namespace XmlCommunicator
{
	public class XmlResult
	{
      #region Evaluate members

      private int _AuditlogID;
      public string AuditlogTextApp { get { return _AuditlogTextApp; } }
      public string AuditlogTextSys { get { return _AuditlogTextSys; } }
      public int AuditlogID { get { return _AuditlogID; } }
      public AuditlogState State { get { return _State; } }
      public ResultState STATE { get { return _STATE; } }
      public ArrayList ResultedRecords { get { return _ResultedRecords; } }
      public ArrayList Records { get { return _Records; } }
      public string FailTextApp { get { return _FailTextApp; } }
      public string FailTextSys { get { return _FailTextSys; } }
      public string FailTextAppDetail { get { return _FailTextAppDetail; } }
      public string FailTextSysDetail { get { return _FailTextSysDetail; } }
      public DataTable OutputParams { get { return _OutputParams; } }
      public string OuputParamsRowCount { get { return _OuputParamsRowCount; } }
      public XmlResult.hlaseni Messages { get { return _Messages; } }

      private string _AuditlogTextApp = "";
      private string _AuditlogTextSys = "";
      private ArrayList _ResultedRecords = new ArrayList();
      private ArrayList _Records = new ArrayList();
      private string _FailTextApp = "";
      private string _FailTextSys = "";
      private string _FailTextAppDetail = "";
      private string _FailTextSysDetail = "";
      private DataTable _OutputParams;
      private string _OuputParamsRowCount = string.Empty;
      private XmlResult.hlaseni _Messages;

      public struct hlaseni
      {
         public string message;
         public string Detail;
      }
      
      public enum AuditlogState
      {
         Success,
         SuccessWithWarning,
         SuccessWithError,
         Fail
      }
      
      public enum ResultState
      {
         SUCCESS,
         FAIL
      }

      private AuditlogState _State;
      private ResultState _STATE;
      private string _RawXML;
      public string RawXML { get { return _RawXML; } }

      #endregion

      /// <summary>
      /// Parses an already loaded reply element; RawXML stays null on this path.
      /// </summary>
      public XmlResult(XmlElement mainElement)
      {
         _XmlResult(mainElement);
      }

      /// <summary>
      /// An empty or null string leaves every field at its default: STATE is SUCCESS and Messages
      /// is not set.
      /// </summary>
      public XmlResult(string xml)
      {
         _RawXML = xml;

         if (!string.IsNullOrEmpty(_RawXML))
         {
            XmlDocument doc = new XmlDocument();
            // Turning off the resolver stops the reply from making the parser load external
            // resources.
            doc.XmlResolver = null;
            doc.LoadXml(_RawXML);
            _XmlResult(doc.DocumentElement);
         }
      }

      #region Evaluate

      private void _XmlResult(XmlElement mainElement)
      {
         string type = "";
         string attr = "";
         XmlNodeList nl;
         XmlElement element;
         XmlElement auditLogElement;
         XmlNodeList nl2;

         switch (mainElement.GetAttribute("STATE"))
         {
            case "SUCCESS":
               _STATE = ResultState.SUCCESS;
               break;
            case "FAIL":
               _STATE = ResultState.FAIL;
               break;
            // A missing or unknown STATE attribute is treated as a failure.
            default:
               _STATE = ResultState.FAIL;
               break;
         }

         nl = mainElement.GetElementsByTagName("RESULTEDRECORDS");
         if (nl.Count > 0)
         {
            element = (XmlElement)nl[0];
            nl2    = element.GetElementsByTagName("RECORD");
            foreach (XmlElement item in nl2)
            {
               _ResultedRecords.Add(item.GetAttribute("SUBJECTID"));
            }
         }
         else
         {
            // With no RESULTEDRECORDS wrapper, RECORD elements are taken from the whole reply,
            // except when the root is RUNRESULT. GetElementsByTagName searches all descendants, so
            // RECORD elements inside DETAIL also land here.
            if (mainElement.Name != "RUNRESULT")
            {
               nl2 = mainElement.GetElementsByTagName("RECORD");
               foreach (XmlElement item in nl2)
               {
                  _ResultedRecords.Add(item.GetAttribute("SUBJECTID"));
               }
            }
         }

         nl = mainElement.GetElementsByTagName("OUTPUTPARAMS");
         if (nl.Count > 0) _FillOutputParams(nl);

         nl = mainElement.GetElementsByTagName("DETAIL");
         if (nl.Count > 0)
         {
            foreach (XmlElement item in nl)
            {
               type = item.GetAttribute("LEVEL");

               // Any LEVEL other than APPLICATION, including a missing one, goes to the system
               // fail text, while detail TEXT elements are kept only for APPLICATION or SYSTEM.
               if (type == "APPLICATION") _FailTextApp += (item.GetAttribute("errorMessage") + "\r\n"); else _FailTextSys += (item.GetAttribute("errorMessage") + "\r\n");

               foreach (XmlElement item2 in item.ChildNodes)
               {
                  if (item2.Name == "TEXT" && type == "APPLICATION") _FailTextAppDetail += item2.InnerText + "\r\n";
                  else if (item2.Name == "TEXT" && type == "SYSTEM") _FailTextSysDetail += item2.InnerText + "\r\n";
               
                  if (item2.Name == "RECORD") _Records.Add(item2.GetAttribute("SUBJECTID"));
               }
            }
         }


         nl = mainElement.GetElementsByTagName("auditlog");
         if (nl.Count > 0)
         {
            auditLogElement = (XmlElement)nl[0];
            // An unknown or missing state leaves State at its default, Success.
            switch (auditLogElement.GetAttribute("state"))
            {
               case "success":
			          _State = AuditlogState.Success;
					break;
				   case "successWithWarning":
					   _State = AuditlogState.SuccessWithWarning;
					break;
				   case "successWithError":
					   _State = AuditlogState.SuccessWithError;
					break;
				   case "fail":
				   case "failure":
                  _State = AuditlogState.Fail;
					break;
            }

            // A missing id gives an empty string, which Convert.ToInt32 rejects with a
            // FormatException.
            _AuditlogID = Convert.ToInt32(auditLogElement.GetAttribute("id"));

            foreach (XmlElement item in auditLogElement.GetElementsByTagName("entry"))
            {
               type = item.GetAttribute("level");
               attr = item.GetAttribute("severity");

               foreach (XmlNode item2 in item.ChildNodes)
               {
                  if (item2.Name == "text" && type == "application") this._AuditlogTextApp += "(" + attr + ") " + item2.InnerText + "\r\n";
                  else if (item2.Name == "text" && type == "system") this._AuditlogTextSys += "(" + attr + ") " + item2.InnerText + "\r\n";
               }
            }


         }

         // Runs last because it reads the audit and fail texts gathered above.
         Warning_Error_Message(this, out _Messages);
      }


      private void _FillOutputParams(XmlNodeList xnl)
      {
         try
         {
            if (xnl.Count > 0)
            {
               XmlNodeList nl2;
               XmlElement element;

               XmlNodeList xnlDatastore = ((XmlElement)xnl[0]).GetElementsByTagName("Datastore");

               if (xnlDatastore.Count > 0)
               {
                  string tableName = ((XmlElement)xnlDatastore[0]).GetAttribute("TableName");
                  // TableName may carry a row count after '#', for example "T#25" gives table "T"
                  // and row count "25"; without a '#' the row count stays empty.
                  string[] tableNames = tableName.Split(new char[] { '#' });
                  _OutputParams = new DataTable(tableNames[0]);

                  if (tableNames.Length > 1) _OuputParamsRowCount = tableNames[1].ToString();

                  XmlNodeList xnlDefinition = ((XmlElement)xnlDatastore[0]).GetElementsByTagName("Definition");
                  if (xnlDefinition.Count > 0)
                  {
                     XmlNodeList xnlColumns = ((XmlElement)xnlDefinition[0]).GetElementsByTagName("Columns");

                     if (xnlColumns.Count > 0)
                     {
                        XmlNodeList xnlColumn = ((XmlElement)xnlColumns[0]).GetElementsByTagName("Column");

                        foreach (XmlElement item in xnlColumn)
                        {
                           string columnName = item.GetAttribute("Name");
                           string columnType = item.GetAttribute("DataType");

                           if (!string.IsNullOrEmpty(columnName) && !string.IsNullOrEmpty(columnType))
                           {
                              // Column names stay in their XML-encoded form here because the row
                              // values below are looked up by element name; they are decoded only
                              // after all rows are read.
                              _OutputParams.Columns.Add(columnName, XmlCommunicator.XmlDataTypeNameInverse(columnType));
                           }
                           else
                           {
                              throw (new XmlCommunicator.UnsuccessfulXmlDataException("Chyba při zpracování výstupních parametrů XML zprávy.", "Definice columnu neobsahuje název nebo datový typ.", null));
                           }

                        }
                     }
                  }

                  XmlNodeList xnlDataRows = ((XmlElement)xnlDatastore[0]).GetElementsByTagName("DataRows");

                  if (xnlDataRows.Count > 0)
                  {
                     XmlNodeList xnlDataRow = ((XmlElement)xnlDataRows[0]).GetElementsByTagName("DataRow");

                     foreach (XmlElement item in xnlDataRow)
                     {
                        // Columns with no child element or with IsNull="True" stay DBNull in the
                        // row.
                        DataRow row = OutputParams.NewRow();

                        foreach (DataColumn col in OutputParams.Columns)
                        {
                           nl2 = item.GetElementsByTagName(col.ColumnName);
                           if (nl2.Count > 0)
                           {
                              element = (XmlElement)nl2[0];
                              if (element.GetAttribute("IsNull") != "True")
                              {
                                 // Binary columns arrive as base64. Other values are parsed with
                                 // the invariant culture so decimal points and dates do not depend
                                 // on the local culture.
                                 if (col.DataType == typeof(Byte[]))
                                    row[col.ColumnName] = Convert.FromBase64String(element.InnerText);
                                 else
                                    row[col.ColumnName] = Convert.ChangeType(element.InnerText, col.DataType, System.Globalization.CultureInfo.InvariantCulture);
                              }
                           }
                        }

                        _OutputParams.Rows.Add(row);
                     }
                  }

                  // Decoding must come last, because decoded names may not match the element names
                  // used above.
                  foreach (DataColumn col in _OutputParams.Columns)
                     col.ColumnName = XmlConvert.DecodeName(col.ColumnName);
               }
            }
         }
         catch (Exception ex)
         {
            throw (new XmlCommunicator.UnsuccessfulXmlDataException("Chyba při zpracování výstupních parametrů XML zprávy.", ex.Message, ex));
         }
      }

      #endregion

      public bool IsNotEmpty(string message)
      {
         if (string.IsNullOrEmpty(message)) return false;

         // True only if the text holds at least one word character; text made only of spaces, line
         // breaks or punctuation counts as empty.
         System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@".*\w+.*");
         return r.IsMatch(message);
      }

      private void Warning_Error_Message(XmlResult result, out XmlResult.hlaseni msg)
      {
         msg.message = msg.Detail = string.Empty;

         if (result.State != XmlResult.AuditlogState.Success)
         {
            // Only the application audit text is searched for severity tags; the tags are the
            // "(severity) " prefixes added while reading audit entries, so this depends on that
            // exact format.
            System.Text.RegularExpressions.MatchCollection match = System.Text.RegularExpressions.Regex.Matches(result.AuditlogTextApp, @"(\(error\))|(\(info\))|(\(warning\))");
            if (match.Count > 0)
            {
               string zprava_error = "";
               string zprava_warning = "";

               for (int i = 0; i < match.Count; i++)
               {
                  if ((match[i].Value.Equals("(error)") || match[i].Value.Equals("(warning)")))
                  {
                     int _start = match[i].Index + match[i].Value.Length;
                     // The segment for a tagged entry runs from just after its tag up to the start
                     // of the next matched tag of any kind, so an "(info)" entry cuts off the text
                     // of the error or warning before it. With tags at 0 and 20, the first segment
                     // is the text from 7 up to 20.
                     int length = ((i + 1) < match.Count) ? match[i + 1].Index : result.AuditlogTextApp.Length;

                     if (match[i].Value.Equals("(error)"))
                     {
                        zprava_error += result.AuditlogTextApp.Substring(_start, length - _start);
                     }
                     else
                     {
                        zprava_warning += result.AuditlogTextApp.Substring(_start, length - _start);
                     }
                  }
               }

               // All error segments come first, then all warning segments, whatever order they had
               // in the audit log.
               msg.message = zprava_error + zprava_warning;
            }

            msg.Detail = result.AuditlogTextApp + "\r\n" + result.AuditlogTextSys;
         }

         // When the audit log gives no readable message and the result failed, the first non-empty
         // text wins in this order: application fail text, application detail, system fail text,
         // system detail.
         if (!result.IsNotEmpty(msg.message) && result.STATE == XmlResult.ResultState.FAIL)
         {
            if (result.IsNotEmpty(result.FailTextApp)) msg.message = result.FailTextApp;
            else if (result.IsNotEmpty(result.FailTextAppDetail)) msg.message = result.FailTextAppDetail;
            else if (result.IsNotEmpty(result.FailTextSys)) msg.message = result.FailTextSys;
            else if (result.IsNotEmpty(result.FailTextSysDetail)) msg.message = result.FailTextSysDetail;

            // This replaces the audit-based detail set above, so for a failed result with no
            // tagged message the detail always comes from the DETAIL elements.
            msg.Detail = result.FailTextAppDetail + "\r\n" + result.FailTextSysDetail;
         }
      }
   }


   [DesignerCategoryAttribute("Code")]
   public class XmlConnector
   {

      private string _Url;
      private string _Profile;
      private string _Login;
      private string _Password;
      private string _Language;
      private System.Threading.Timer _Timer;
      private System.Threading.TimerCallback _Callback;
      private ulong _TimerTicks = 0;

      private string _SessionToken;
      public string Profile { get { return _Profile; } }
      /// <summary>
      /// Idle time in minutes before the session is dropped. A positive value starts a 5-second
      /// tick timer, and zero or less stops it.
      /// </summary>
      public int CasOdpojeni
      {
         get { return _CasOdpojeniMin; }
         set
         {
            _CasOdpojeniMin = value;
            if (_CasOdpojeniMin > 0 && _Timer == null)
               _Timer = new System.Threading.Timer(_Callback, null, 0, 5000);
            else if (_CasOdpojeniMin <= 0 && _Timer != null)
            {
               _Timer.Dispose();
               _Timer = null;
            }
         }
      }

      public string SessionToken { get { return _SessionToken; } }
      public string ActiveServer { get { return _ServiceGate.Url; } }

      private int _CasOdpojeniMin = 0;

      /// <summary>
      /// Static and so shared by every connector. Each new connector replaces it, which also
      /// changes the URL and session calls of older instances.
      /// </summary>
      private static WsServiceGate.ServiceGate _ServiceGate;
      private static string _config_domain;
      private static ICredentials _Credentials;

      public enum Authentication
      {
         None,
         Logged,
         NotLogged
      }

      public XmlConnector(string url, string profile, string login, string password)
      {
         InitializeConnector(url, profile, login, password, "CZ", null, null);
      }

      public XmlConnector(string url, string profile, string login, string password, string language)
      {
         InitializeConnector(url, profile, login, password, language, null, null);
      }

      /// <summary>
      /// Unlike the setter, this only stores the value; the timer starts at the next successful
      /// reconnect.
      /// </summary>
      public XmlConnector(string url, string profile, string login, string password, int cas_odpojeni)
         : this(url, profile, login, password)
         {
            _CasOdpojeniMin = cas_odpojeni;
         }

      public XmlConnector(string url, string profile, string login, string password, string activeServer, string sessionToken)
      {
         InitializeConnector(url, profile, login, password, "CZ", activeServer, sessionToken);
      }

      public XmlConnector(string url, string profile, string login, string password, string language, string activeServer, string sessionToken)
      {
         InitializeConnector(url, profile, login, password, language, activeServer, sessionToken);
      }

      private void InitializeConnector(string url, string profile, string login, string password, string language, string activeServer, string sessionToken)
      {
         _SessionToken = sessionToken;
         _Url = url;
         _Profile = profile;
         _ServiceGate = new WsServiceGate.ServiceGate();

         if (!string.IsNullOrEmpty(activeServer)) _ServiceGate.Url = activeServer;

         // Once the shared Windows credentials are set, the login and password are blanked. The
         // language is then set again just below.
         if (AuthenticationState == Authentication.Logged)
         {
            _Login = _Password = _Language = string.Empty;
         }
         else
         {
            _Login = login;
            _Password = password;
         }

         _Language = language;
         _ServiceGate.Credentials = _Credentials; // jestliže mám v configu Windows Logon, tak se předají údaje pro win. prihlášení, jinak se předá NULL
         // Ten minutes, in milliseconds.
         _ServiceGate.Timeout = 600000;

         _Callback = new System.Threading.TimerCallback(this._Timer_Tick);
      }

      public void Connect()
      {
         if (string.IsNullOrEmpty(_SessionToken))
            _Reconnect();
         else
         {
            // A keep-alive result of 0, from an "ERROR:" reply, means the stored session is no
            // longer valid and a full logon is needed.
            if (_KeepAlive() == 0)
               _Reconnect();
         }
      }

      private void _Reconnect()
      {
         string activeServer = GetActiveServer(_Url);

         try
         {
            // Any old session is logged off first, on the current gateway URL, before the URL is
            // switched to the active server.
            if (!string.IsNullOrEmpty(_SessionToken))
               Disconnect();

            _ServiceGate.Url = activeServer + "/servicegate.asmx";
            string sessionToken = this.LogOn(_Profile, _Login, _Password, _Language, "");

            // Only the part before the first comma is used as the token.
            sessionToken = sessionToken.Split(',')[0];

            if (string.IsNullOrEmpty(sessionToken) || sessionToken.StartsWith("ERROR:"))
               throw (new XmlConnectorException("Chyba přihlášení: " + sessionToken, null));

            _SessionToken = sessionToken;

            if (_Timer == null && _CasOdpojeniMin > 0)
               _Timer = new System.Threading.Timer(_Callback, null, 0, 5000);
         }
         catch (XmlConnectorException)
         {
            throw;
         }
         catch (Exception ex)
         {
            throw new XmlConnectorException(ex.Message, ex);
         }
         finally
         {
            // Every server call resets the idle counter, so the idle timeout counts from the last
            // activity.
            this._TimerTicks = 0;
         }
      }

      private void _Timer_Tick(object stateInfo)
      {
         // At 12 ticks of 5 seconds per minute, 10 minutes means logoff at tick 120. The equality
         // test fires only once per count, and the counter keeps rising after that until the next
         // call resets it.
         // A failed logoff (server not reachable) keeps the session; thrown here, on the timer
         // thread, it would end the program.
         if ((long)_TimerTicks == _CasOdpojeniMin * 12)
         {
            try { Disconnect(); }
            catch (XmlConnectorException) { }
         }

         _TimerTicks++;
      }

      public void Disconnect()
      {
         // Runs on the timer thread too, where _Timer_Tick catches a failed LogOff.
         if (!string.IsNullOrEmpty(_ServiceGate.Url))
         {
            if (!string.IsNullOrEmpty(_SessionToken))
            {
               try
               {
                  _ServiceGate.LogOff(_SessionToken);
                  // The token is cleared only after LogOff succeeds, so a failed logoff keeps it.
                  _SessionToken = null;
               }
               catch (Exception ex)
               {
                  throw (new XmlConnectorException(ex.Message, ex));
               }
            }
         }
      }


      private int _KeepAlive()
      {
         int iResult = 0;

         try
         {
            string result = _ServiceGate.KeepAlive(_SessionToken);
            // A non-numeric reply that does not start with "ERROR:" throws in Convert and is
            // wrapped.
            if (!result.StartsWith("ERROR:")) iResult = Convert.ToInt32(result);
         }
         catch (Exception ex)
         {
            throw new XmlConnectorException(ex.Message, ex);
         }
         finally
         {
            this._TimerTicks = 0;
         }

         return iResult;
      }

      public string LogOn(string profile, string username, string password, string language, string options)
      {
         try
         {
            return _ServiceGate.LogOn(profile, username, password, language, options);
         }
         catch (Exception ex)
         {
            throw (new XmlConnectorException(ex.Message, ex));
         }
      }

      public string ProcessXml(string inputXml)
      {
         string result = string.Empty;
         try
         {
            if (string.IsNullOrEmpty(_ServiceGate.Url) || string.IsNullOrEmpty(_SessionToken))
               _Reconnect();

            result = _ServiceGate.ProcessXml(_SessionToken, inputXml);
            // The text may stand anywhere in the reply, also at its start. The retry happens only
            // once.
            if (0 <= result.IndexOf("ERROR: ServerToClientData is null. Session is not defined on server."))
            {
               _Reconnect();
               result = _ServiceGate.ProcessXml(_SessionToken, inputXml);
            }
         }
         catch (XmlConnectorException)
         {
            throw;
         }
         catch (Exception ex)
         {
            throw (new XmlConnectorException(ex.Message, ex));
         }
         finally
         {
            this._TimerTicks = 0;
         }

         return result;
      }

      public static string GetActiveServer(string url)
      {
         try
         {
            if (!url.EndsWith("data.asmx"))
            {
               if (!url.EndsWith("/"))
                  url += "/";

               url += "data.asmx";
            }

            Data data = new Data();
            data.Credentials = _Credentials;
            data.Url = url;
            string server = data.GetInfo("GETREDIRECTINFO", "");

            if (server == null || server.StartsWith("ERROR:"))
               throw (new XmlConnectorException("Chyba GETREDIRECTINFO na adrese " + url + ": " + server, null));

            // An empty redirect answer means the queried server itself is the active one: its
            // address without data.asmx, to which _Reconnect adds "/servicegate.asmx".
            if (server == "")
               server = url.Substring(0, url.LastIndexOf('/'));

            return server;
         }
         catch (Exception ex)
         {
            throw (new XmlConnectorException(ex.Message, ex));
         }
      }

      public static string[] GetProfiles(string activeServerUrl)
      {
         try
         {
            string url;
            if (!activeServerUrl.EndsWith("/data.asmx"))
            {
               if (!activeServerUrl.EndsWith("/")) url = activeServerUrl + "/data.asmx";
               else url = (activeServerUrl = activeServerUrl + "data.asmx");
            }
            else url = activeServerUrl;

            Data data = new Data();
            data.Credentials = _Credentials;
            data.Url = url;
            string profiles = data.GetInfo("GETPROFILES", "delimiter=;");

            if (profiles == null || profiles.StartsWith("ERROR:"))
               throw (new XmlConnectorException("Chyba GETPROFILES na adrese " + activeServerUrl + ": " + profiles, null));

            // The profile list is asked for with ';' as delimiter, which is why it is split on
            // that character.
            return profiles.Split(';');
         }
         catch (Exception ex)
         {
            throw (new XmlConnectorException(ex.Message, ex));
         }
      }



      public class XmlConnectorException : ApplicationException
      {
         public XmlConnectorException(string text, Exception innerException)
            : base("Chyba připojení k webové službě: " + text, innerException) { }
      }



      #region Credentials

      /// <summary>
      /// The domain is set before the credential is built, because the Domain setter clears the
      /// credentials when the domain changes.
      /// </summary>
      public static void CreateCredential(string login, string heslo, string domain)
      {
         _Credentials = null;
         Domain = domain;
         _Credentials = new NetworkCredential(login, heslo, Domain);
      }

      public static string Domain
      {
         get { return _config_domain; }
         set
         {
            // Changing the domain, or setting it empty, drops the stored credentials and clears
            // them on the shared gateway, which forces a new logon.
            if (string.IsNullOrEmpty(value) || _config_domain != value)
            {
               _Credentials = null;
               if (_ServiceGate != null) _ServiceGate.Credentials = _Credentials;
            }

            _config_domain = value;
         }
      }

      public static void ResetCredential()
      {
         _Credentials = null;
      }

      /// <summary>
      /// With no domain set, authentication is None whether or not credentials exist; otherwise it
      /// depends on whether credentials are stored.
      /// </summary>
      public static Authentication AuthenticationState
      {
         get
         {
            if (string.IsNullOrEmpty(Domain)) return Authentication.None;
            else if (_Credentials == null) return Authentication.NotLogged;
            else return Authentication.Logged;
         }
      }

      public static ICredentials Credentials { get { return _Credentials; } }

      #endregion
   }

   [DesignerCategoryAttribute("Code")]
   public class MySoapHttpClientProtocol : SoapHttpClientProtocol
   {
      /// <summary>
      /// Each SOAP request uses a fresh connection with the same ten-minute timeout as the gateway.
      /// </summary>
      protected override WebRequest GetWebRequest(Uri uri)
      {
         HttpWebRequest webRequest = (HttpWebRequest)base.GetWebRequest(uri);
         webRequest.KeepAlive = false;
         webRequest.Timeout = 600000;

         return webRequest;
      }
   }
}
