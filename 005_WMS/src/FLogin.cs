using System;
using System.Windows.Forms;
using Base;

namespace WMS
{
	/// <summary>
	/// Přihlášení k serveru.
	/// </summary>
	public class FLogin : FBase
	{
		public static bool UpdateCheck(string url) { throw new NotImplementedException(); }
		public static int GetBatteryLevel() { throw new NotImplementedException(); }
	}
}
