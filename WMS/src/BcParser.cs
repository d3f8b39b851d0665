using System;
using BarCodeScanner;

namespace WMS
{
	/// <summary>
	/// Rozklad čárového kódu na atributy WMS. Kód se nerozkládá na části: načtený kód je hodnotou
	/// atributu, pro který se čte (zboží, výrobní číslo ...).
	/// </summary>
	public static class BcParser
	{
		private static string _Kod = String.Empty;

		/// <summary>
		/// Rozloží načtený kód; atributy se pak čtou přes GetWMSattribute.
		/// </summary>
		public static void Parse(string barcode, BarCodeTypes type)
		{
			_Kod = barcode == null ? String.Empty : barcode.Trim();
		}

		/// <summary>
		/// Hodnota atributu z posledního načteného kódu.
		/// </summary>
		/// <param name="atribut">Atribut WMS</param>
		/// <param name="celyKod">Nenese-li kód atribut zvlášť, vrátit celý kód (jinak prázdný text)</param>
		public static string GetWMSattribute(FFunction.WMSTextBoxesEnum atribut, bool celyKod)
		{
			return celyKod ? _Kod : String.Empty;
		}
	}
}
