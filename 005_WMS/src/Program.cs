using System;
using System.Windows.Forms;

namespace WMS
{
	/// <summary>
	/// Start programu WMS.
	/// </summary>
	public static class Program
	{
		public static FModul Modul;

		[STAThread]
		static void Main() { throw new NotImplementedException(); }
	}
}
