using System;
using XmlCommunicator;

namespace WMS
{
	/// <summary>
	/// Spojení se serverem (XmlConnector knihovny XmlCommunicator) a společné dotazy na něj.
	/// </summary>
	public static class XML
	{
		public static XmlConnector XC;

		public static string GetActiveServer(string url) { throw new NotImplementedException(); }
		public static bool RunFunction(XMLRunArgs args, out XmlResult result) { throw new NotImplementedException(); }
		public static BrowseResponse ProcessBrowse(BrowseRequest request) { throw new NotImplementedException(); }
	}
}
