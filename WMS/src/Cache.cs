using System;
using System.Data;
using System.IO;
using System.Reflection;
using Base;

namespace WMS
{
	/// <summary>
	/// Stav přihlášení a nastavení programu (sdílený celou aplikací).
	/// </summary>
	public static class Cache
	{
		/// <summary>
		/// Soubor nastavení vedle WMS.exe
		/// </summary>
		public const string SOUBOR_NASTAVENI = "wms.txt";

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

		/// <summary>
		/// Cesta a verze programu a nastavení ze souboru wms.txt vedle WMS.exe ([WMS] UrlWs = adresa serveru).
		/// </summary>
		public static void NactiNastaveni()
		{
			Assembly asm = Assembly.GetExecutingAssembly();
			AppPath = Path.GetDirectoryName(asm.Location);
			AppVersion = asm.GetName().Version.ToString();

			string soubor = Path.Combine(AppPath, SOUBOR_NASTAVENI);
			IniString ini = new IniString(File.Exists(soubor) ? File.ReadAllText(soubor) : string.Empty);
			Config_UrlWs = ini.getStringValue("WMS", "UrlWs", "http://localhost/");
		}

		/// <summary>
		/// Údaje přihlášeného uživatele z řádku dotazu prihlaseni.
		/// </summary>
		public static void NactiUzivatele(DataRow dr)
		{
			UserId = Others.ConvertToInt(dr["userid"], 0);
			UserName = dr["jmeno"].ToString();
			Modul = Others.ConvertToInt(dr["modul"], 0);
			ModulName = dr["modul_nazev"].ToString();
			Sklad = Others.ConvertToInt(dr["sklad"], 0);
			SkladRefer = dr["sklad_refer"].ToString();
			ZobrazovatUkoly = dr["zobrazovat_ukoly"].ToString() == "A";
			IntervalKontrolyZpravWMS = Others.ConvertToInt(dr["interval_kontroly_zprav_wms"], 0);
			SablonaKontrolyZpravWMS = Others.ConvertToInt(dr["sablona_kontroly_zprav_wms"], 0);
			OznamovatZmenySkladu = dr["oznamovat_zmeny_skladu"].ToString() == "A";
		}
	}
}
