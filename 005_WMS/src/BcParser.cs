using System;
using BarCodeScanner;

namespace WMS
{
	/// <summary>
	/// Rozklad čárového kódu na atributy WMS.
	/// </summary>
	public static class BcParser
	{
		public static void Parse(string barcode, BarCodeTypes type) { throw new NotImplementedException(); }
		public static string GetWMSattribute(FFunction.WMSTextBoxesEnum atribut, bool a) { throw new NotImplementedException(); }
	}
}
