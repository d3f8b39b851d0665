using System;
using XmlCommunicator;
using Message = Base.Message;

namespace WMS
{
	/// <summary>
	/// Spojení se serverem (XmlConnector knihovny XmlCommunicator) a společné dotazy na něj.
	/// </summary>
	public static class XML
	{
		public static XmlConnector XC;

		/// <summary>
		/// Adresa aktivního serveru (přesměrování GETREDIRECTINFO)
		/// </summary>
		public static string GetActiveServer(string url)
		{
			return XmlConnector.GetActiveServer(url);
		}

		/// <summary>
		/// Spustí funkci serveru (RUN). Neúspěch (FAIL) ukáže uživateli a vrátí false; varování a
		/// hlášení o úspěchu ukáže, pokud je args nepotlačí.
		/// </summary>
		public static bool RunFunction(XMLRunArgs args, out XmlResult result)
		{
			result = new XmlRun(args).Process(XC);

			if (result.STATE == XmlResult.ResultState.FAIL)
			{
				Message.DetailError(result.Messages.message, result.Messages.Detail);
				return false;
			}

			if (result.State != XmlResult.AuditlogState.Success && !args.SuppressWarningMsg && result.IsNotEmpty(result.Messages.message))
				Message.DetailWarning(result.Messages.message, result.Messages.Detail);
			else if (!args.SuppressSuccessMsg && result.IsNotEmpty(result.AuditlogTextApp))
				Message.Info(result.AuditlogTextApp);

			return true;
		}

		/// <summary>
		/// Přehled (BROWSE); neúspěch ukáže uživateli a vrátí odpověď s prázdnou tabulkou.
		/// </summary>
		public static BrowseResponse ProcessBrowse(BrowseRequest request)
		{
			BrowseResponse response = new BrowseResponse();
			response.ReadXml(XC.ProcessXml(request.GetXML()));

			if (response.AuditLog.STATE == XmlResult.ResultState.FAIL)
				Message.DetailError(response.AuditLog.Messages.message, response.AuditLog.Messages.Detail);

			return response;
		}
	}
}
