using System;

namespace WMS
{
	/// <summary>
	/// Stav přihlášení a nastavení programu (sdílený celou aplikací).
	/// </summary>
	public static class Cache
	{
		public static string AppPath;
		public static string AppVersion;
		public static string Config_UrlWs;
		public static string UserName;
		public static string ModulName;
		public static string SkladRefer;
		public static int UserId;
		public static int SablonaKontrolyZpravWMS;
		public static int IntervalKontrolyZpravWMS;
		public static int Modul;
		public static int Sklad;
		public static bool ZobrazovatUkoly;
		public static bool OznamovatZmenySkladu;
		public static FFunction.FunctionInfo[] ModulFIs;
	}
}
