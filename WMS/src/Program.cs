using System;
using System.Windows.Forms;
using Base;
using Message = Base.Message;

namespace WMS
{
	/// <summary>
	/// Start programu WMS.
	/// </summary>
	public static class Program
	{
		public static FModul Modul;

		/// <summary>
		/// Nastavení (wms.txt), přihlášení, hlavní okno FModul; jeho zavřením se uživatel odhlásí a
		/// nová verze, kterou chtěl instalovat, se stáhne.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Cache.NactiNastaveni();
			FBase.DefaultIcon = Properties.Resources.wms;

			using (FLogin login = new FLogin())
			{
				if (login.ShowDialog() != DialogResult.OK) return;
			}

			Modul = new FModul();
			Application.Run(Modul);

			try
			{
				XML.XC.Disconnect();
				if (FLogin.Instalovat) FLogin.Instaluj();
			}
			catch (Exception ex)
			{
				Message.DetailError(ex.Message, ex.ToString());
			}
		}
	}
}
