/*
 * Keeps a session with the SOAP service behind ServiceGate. It finds the server to use through the
 * Data service's GETREDIRECTINFO, logs on there, stores the returned token and sends it with every
 * ProcessXml request. Connect checks an existing token with KeepAlive, and ProcessXml logs on once
 * more when the server reports the session unknown. An optional five-second timer logs off after
 * CasOdpojeni idle minutes, with each KeepAlive, logon attempt and ProcessXml resetting its count.
 * The proxy, credentials and domain are static, so all connectors in the process share them.
 */
using System;
using XmlCommunicator.WsServiceGate;
using XmlCommunicator.WsData;
using System.Net;
using System.Web.Services.Protocols;
using System.ComponentModel;

namespace XmlCommunicator
{
   [DesignerCategoryAttribute("Code")]
   public class XmlConnector
   {

      private string _Url;
      private string _Profile;
      private string _Login;
      private string _Password;
      private string _Language;
      /// <summary>
      /// Exists only while idle logoff is on; it is started by the CasOdpojeni setter or by the
      /// next successful logon.
      /// </summary>
      private System.Threading.Timer _Timer;
      private System.Threading.TimerCallback _Callback;
      /// <summary>
      /// Counts five-second ticks since the last service call and is written both by the timer
      /// thread and by the calling thread.
      /// </summary>
      private ulong _TimerTicks = 0;

      private string _SessionToken;
      public string Profile { get { return _Profile; } }
      /// <summary>
      /// Setting a positive value starts the timer at once if none is running, with its first tick
      /// immediate; zero or a negative value disposes of it.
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

      /// <summary>
      /// The five-argument constructor writes this field directly, bypassing the setter, so its
      /// timer starts only after the first successful logon.
      /// </summary>
      private int _CasOdpojeniMin = 0;

      /// <summary>
      /// Each constructor replaces this proxy, so every existing connector then calls through the
      /// newest one and its URL.
      /// </summary>
      private static WsServiceGate.ServiceGate _ServiceGate;
      private static string _config_domain;
      /// <summary>
      /// Null until CreateCredential is called; cleared again when Domain changes or is set to
      /// empty.
      /// </summary>
      private static ICredentials _Credentials;

      public enum Authentication
      {
         None,
         Logged,
         NotLogged
      }

      /// <summary>
      /// Uses the language "CZ" and no stored token, so Connect will log on.
      /// </summary>
      public XmlConnector(string url, string profile, string login, string password)
      {
         InitializeConnector(url, profile, login, password, "CZ", null, null);
      }

      public XmlConnector(string url, string profile, string login, string password, string language)
      {
         InitializeConnector(url, profile, login, password, language, null, null);
      }

      public XmlConnector(string url, string profile, string login, string password, int cas_odpojeni)
         : this(url, profile, login, password)
         {
            _CasOdpojeniMin = cas_odpojeni;
         }

      /// <summary>
      /// Resumes an earlier session: because a token is given, Connect first tries KeepAlive
      /// against activeServer instead of logging on.
      /// </summary>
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

         // activeServer is used unchanged as the proxy URL, as ActiveServer returns it, whereas
         // _Reconnect appends "/servicegate.asmx" to the base address.
         if (!string.IsNullOrEmpty(activeServer)) _ServiceGate.Url = activeServer;

         // With a domain credential in place, logon goes with empty login and password, and
         // authentication is left to the credential.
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
         // Ten minutes in milliseconds, the same value MySoapHttpClientProtocol puts on each
         // request.
         _ServiceGate.Timeout = 600000;

         _Callback = new System.Threading.TimerCallback(this._Timer_Tick);
      }

      public void Connect()
      {
         // Without a token it logs on straight away; with one, a KeepAlive answer of 0 (also given
         // for an "ERROR:" reply) triggers a new logon, while any other number keeps the session.
         if (string.IsNullOrEmpty(_SessionToken))
            _Reconnect();
         else
         {
            if (_KeepAlive() == 0)
               _Reconnect();
         }
      }

      private void _Reconnect()
      {
         // This call sits outside the try, but GetActiveServer already throws only
         // XmlConnectorException.
         string activeServer = GetActiveServer(_Url);

         try
         {
            // The old session is logged off first; if that logoff fails, the reconnect stops with
            // its exception.
            if (!string.IsNullOrEmpty(_SessionToken))
               Disconnect();

            _ServiceGate.Url = activeServer + "/servicegate.asmx";
            string sessionToken = this.LogOn(_Profile, _Login, _Password, _Language, "");

            // Only the first comma-separated field is the token, e.g. "abc,1" gives "abc".
            sessionToken = sessionToken.Split(',')[0];

            // On failure _SessionToken keeps its previous value, which is null if an old session
            // was just logged off.
            if (string.IsNullOrEmpty(sessionToken) || sessionToken.StartsWith("ERROR:"))
               throw (new XmlConnectorException("Chyba přihlášení: " + sessionToken, null));

            _SessionToken = sessionToken;

            if (_Timer == null && _CasOdpojeniMin > 0)
               _Timer = new System.Threading.Timer(_Callback, null, 0, 5000);
         }
         catch (XmlConnectorException)
         {
            // Rethrown as is, so its message isn't wrapped a second time.
            throw;
         }
         catch (Exception ex)
         {
            throw new XmlConnectorException(ex.Message, ex);
         }
         finally
         {
            // The idle count is reset even when the logon fails.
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

      /// <summary>
      /// Does nothing without a proxy URL or a token. After it succeeds the token is null, so the
      /// next Connect or ProcessXml logs on again; the LogOff reply text isn't examined.
      /// </summary>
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
                  // Cleared only after LogOff returns, so a failed logoff keeps the token for a
                  // later attempt.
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
            // Any reply without the "ERROR:" prefix must be integer text or Convert throws, e.g.
            // "5" gives 5 and "ERROR: x" gives 0.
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

      /// <summary>
      /// Passes its arguments through unchanged; _Reconnect calls it with the stored profile,
      /// login, password and language.
      /// </summary>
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
            // With no proxy URL or no token, it logs on before sending the request.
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

      /// <summary>
      /// Completes the address to the Data service, so that ".../app" and ".../app/" both become
      /// ".../app/data.asmx", then asks that service which server to use.
      /// </summary>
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
            // Uses only the static credentials, so it works before any connector exists.
            data.Credentials = _Credentials;
            data.Url = url;
            string server = data.GetInfo("GETREDIRECTINFO", "");

            // A null reply also counts as failure; the exception thrown here is caught below and
            // wrapped in a new XmlConnectorException.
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

      /// <summary>
      /// Only an address ending in "/data.asmx" is taken as complete. The profile list is requested
      /// with ";" as delimiter and split on it, so "A;B" gives two names and an empty reply gives
      /// one empty name.
      /// </summary>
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

            return profiles.Split(';');
         }
         catch (Exception ex)
         {
            throw (new XmlConnectorException(ex.Message, ex));
         }
      }



      /// <summary>
      /// Adds a fixed connection prefix to every message and keeps the cause as InnerException.
      /// </summary>
      public class XmlConnectorException : ApplicationException
      {
         public XmlConnectorException(string text, Exception innerException)
            : base("Chyba připojení k webové službě: " + text, innerException) { }
      }



      #region Credentials

      /// <summary>
      /// The Domain setter may clear _Credentials, so the new credential is created after it. A
      /// proxy that already exists gets the credential only from the next constructor;
      /// GetActiveServer and GetProfiles read it on each call.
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
            // A changed or empty domain drops the credentials, on the current proxy as well;
            // setting the same non-empty domain keeps them.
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
      /// An empty domain gives None even when a credential exists, e.g. after CreateCredential with
      /// an empty domain.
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
      /// Every proxy request is built here, so each one uses a fresh connection (KeepAlive false)
      /// and a ten-minute timeout.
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
