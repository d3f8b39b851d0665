using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Base;
using BarCodeScanner;
using WMSDownloader;
using XmlCommunicator;
using Message = Base.Message;

namespace WMS
{
	/// <summary>
	/// Přihlášení k serveru: server, profil (GETPROFILES), uživatel, heslo a jazyk (vlajky).
	/// Po přihlášení naplní Cache z dotazu prihlaseni. Statiky pro aktualizaci programu a baterii.
	/// </summary>
	[System.ComponentModel.DesignerCategory("Code")]
	public class FLogin : FBase
	{
		private TextBox _Server, _Uzivatel, _Heslo;
		private ComboBox _Profil;
		private PictureBox _FlagCz, _FlagEn;
		private string _Jazyk = "CZ";
		private string _NactenyServer;

		public FLogin() : base(false)
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			Text = "WMS - " + Message.GetMessage("Přihlášení");

			Panel panel = new Panel();
			panel.Dock = DockStyle.Fill;
			int y = 8;
			_Server = (TextBox)_Radek(panel, Message.GetMessage("Server"), new TextBox(), ref y);
			_Server.Text = Cache.Config_UrlWs;
			_Server.Validated += new EventHandler(_Server_Validated);

			_Profil = (ComboBox)_Radek(panel, Message.GetMessage("Profil"), new ComboBox(), ref y);
			_Profil.DropDownStyle = ComboBoxStyle.DropDownList;
			_Profil.Width -= 30;
			Button btnProfily = new Button();
			btnProfily.Image = Properties.Resources.refresh;
			btnProfily.Bounds = new Rectangle(_Profil.Right + 4, _Profil.Top, 26, _Profil.Height);
			btnProfily.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnProfily.Click += new EventHandler(_BtnProfily_Click);
			panel.Controls.Add(btnProfily);

			_Uzivatel = (TextBox)_Radek(panel, Message.GetMessage("Uživatel"), new TextBox(), ref y);
			_Heslo = (TextBox)_Radek(panel, Message.GetMessage("Heslo"), new TextBox(), ref y);
			_Heslo.PasswordChar = '*';

			Label jazyk = new Label();
			jazyk.Text = Message.GetMessage("Jazyk");
			jazyk.Bounds = new Rectangle(8, y, 100, 20);
			panel.Controls.Add(jazyk);
			_FlagCz = _Vlajka(panel, Properties.Resources.flag_cz, 110, y);
			_FlagEn = _Vlajka(panel, Properties.Resources.flag_en, 110 + _FlagCz.Width + 8, y);
			_NastavJazyk(Message.Language == "EN" ? "EN" : "CZ");

			WmsButton btnOK = new WmsButton(Message.GetMessage("Přihlásit"));
			btnOK.Click += new EventHandler(_BtnOK_Click);
			WmsButton btnKonec = new WmsButton(Message.GetMessage("Konec"));
			btnKonec.DialogResult = DialogResult.Cancel;
			ControlPanel tlacitka = new ControlPanel();

			Controls.Add(panel);
			Controls.Add(tlacitka);
			tlacitka.AddControls(btnOK, btnKonec);
			AcceptButton = btnOK;
			ResumeLayout(false);
		}

		private Control _Radek(Panel panel, string popis, Control control, ref int y)
		{
			Label label = new Label();
			label.Text = popis;
			label.Bounds = new Rectangle(8, y, 100, 20);
			control.Bounds = new Rectangle(110, y, panel.Width - 118, 20);
			control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			panel.Controls.Add(label);
			panel.Controls.Add(control);
			y += 30;
			return control;
		}

		private PictureBox _Vlajka(Panel panel, Bitmap obrazek, int x, int y)
		{
			PictureBox vlajka = new PictureBox();
			vlajka.Image = obrazek;
			vlajka.SizeMode = PictureBoxSizeMode.StretchImage;
			vlajka.Bounds = new Rectangle(x, y, 40, 27);
			vlajka.Click += new EventHandler(_Vlajka_Click);
			panel.Controls.Add(vlajka);
			return vlajka;
		}

		private void _Vlajka_Click(object sender, EventArgs e)
		{
			_NastavJazyk(sender == _FlagEn ? "EN" : "CZ");
		}

		/// <summary>
		/// Jazyk hlášení programu (Message.Language) i přihlášení k serveru; zvolená vlajka je orámovaná.
		/// </summary>
		private void _NastavJazyk(string jazyk)
		{
			_Jazyk = jazyk;
			Message.Language = jazyk == "EN" ? "EN" : string.Empty;
			_FlagCz.BorderStyle = jazyk == "CZ" ? BorderStyle.Fixed3D : BorderStyle.None;
			_FlagEn.BorderStyle = jazyk == "EN" ? BorderStyle.Fixed3D : BorderStyle.None;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			_NactiProfily();
			_Uzivatel.Focus();
		}

		private void _Server_Validated(object sender, EventArgs e)
		{
			if (_Server.Text != _NactenyServer) _NactiProfily();
		}

		private void _BtnProfily_Click(object sender, EventArgs e)
		{
			_NactiProfily();
		}

		/// <summary>
		/// Profily serveru; nedostupný server ohlásí a seznam nechá prázdný.
		/// </summary>
		private void _NactiProfily()
		{
			_NactenyServer = _Server.Text;
			_Profil.Items.Clear();
			try
			{
				foreach (string profil in XmlConnector.GetProfiles(XML.GetActiveServer(_Server.Text)))
					if (profil.Length > 0) _Profil.Items.Add(profil);
				if (_Profil.Items.Count > 0) _Profil.SelectedIndex = 0;
			}
			catch (Exception ex)
			{
				Message.Error(ex.Message);
			}
		}

		private void _BtnOK_Click(object sender, EventArgs e)
		{
			if (_Prihlas()) DialogResult = DialogResult.OK;
			else
			{
				_Heslo.Text = string.Empty;
				_Heslo.Focus();
			}
		}

		/// <summary>
		/// Přihlásí uživatele (XML.XC) a načte jeho údaje (dotaz prihlaseni, uzivatel = login) do
		/// Cache. Chybu ukáže a vrátí false.
		/// </summary>
		private bool _Prihlas()
		{
			XmlConnector xc = null;
			try
			{
				xc = new XmlConnector(_Server.Text, Convert.ToString(_Profil.SelectedItem), _Uzivatel.Text, _Heslo.Text, _Jazyk);
				xc.Connect();
				XML.XC = xc;
				Cache.Config_UrlWs = _Server.Text;

				Retrieve ret = new Retrieve("prihlaseni");
				ret.AddParameter("uzivatel", _Uzivatel.Text);
				DataTable dt = ret.RetrieveDT();
				if (dt.Rows.Count == 1)
				{
					Cache.NactiUzivatele(dt.Rows[0]);
					return true;
				}
				Message.Error("Uživatel {0} nemá nastaven přístup do WMS.", _Uzivatel.Text);
			}
			catch (FSilentException)
			{
				// chybu serveru uz ukazal XML.RunFunction
			}
			catch (Exception ex)
			{
				Message.Error(ex.Message);
			}

			if (xc != null && !string.IsNullOrEmpty(xc.SessionToken))
			{
				try { xc.Disconnect(); }
				catch (Exception) { }
			}
			return false;
		}

		#region -- aktualizace --

		/// <summary>
		/// Uživatel souhlasil s instalací nové verze; stáhne se po zavření hlavního okna (Program).
		/// </summary>
		public static bool Instalovat;
		private static string _UrlAktualizace;

		/// <summary>
		/// Adresa služby aktualizací (ClientUpdate.asmx) vedle data.asmx aktivního serveru
		/// </summary>
		private static string _SluzbaAktualizace(string url)
		{
			if (url.EndsWith("data.asmx")) url = url.Substring(0, url.Length - "data.asmx".Length);
			if (!url.EndsWith("/")) url += "/";
			return url + "ClientUpdate.asmx";
		}

		/// <summary>
		/// true, když je na serveru nová verze programu (nic nestahuje). Nedostupná služba
		/// aktualizací se jen zapíše do trace.
		/// </summary>
		public static bool UpdateCheck(string url)
		{
			using (Base.Trace.TraceScope ts = Others.Trace.CreateScope("UpdateCheck", "FLogin"))
			{
				try
				{
					_UrlAktualizace = _SluzbaAktualizace(url);
					return new Downloader(_UrlAktualizace, XmlConnector.Credentials).StartProcess(false);
				}
				catch (Downloader.DownloaderException ex)
				{
					ts.WriteCaughtException(ex);
					return false;
				}
			}
		}

		/// <summary>
		/// Stáhne novou verzi: každý soubor zapíše pod jeho jménem, soubory bez přímé aktualizace,
		/// které už jsou, jako .Shadow vedle původního.
		/// </summary>
		public static void Instaluj()
		{
			Downloader downloader = new Downloader(_UrlAktualizace, XmlConnector.Credentials);
			downloader.LoadFileAfter += new Downloader.OnLoadFileAfter(_Downloader_LoadFileAfter);
			// Downloader čeká na asynchronní stažení souboru smyčkou; odpověď nesmí čekat na smyčku
			// zpráv tohoto vlákna (WindowsFormsSynchronizationContext), jinak vyprší.
			SynchronizationContext kontext = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(null);
			try
			{
				downloader.StartProcess(true);
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(kontext);
			}
		}

		private static void _Downloader_LoadFileAfter(object sender, ref Downloader.LoadFileAfterEventArgs e)
		{
			if (!string.IsNullOrEmpty(e.LCFD.ErrorMessage))
				throw new Downloader.DownloaderException(e.LCFD.ErrorMessage);

			string soubor = e.FD.DirectUpdate || !File.Exists(e.FD.FullFileName) ? e.FD.FullFileName : e.FD.FullShadowFileName;
			Directory.CreateDirectory(Path.GetDirectoryName(soubor));
			File.WriteAllBytes(soubor, e.LCFD.Data);
		}

		#endregion --

		/// <summary>
		/// Stav baterie v procentech (0, když ho zařízení nehlásí)
		/// </summary>
		public static int GetBatteryLevel()
		{
			MobileDevice.SYSTEM_POWER_STATUS_EX2 status;
			if (MobileDevice.GetSystemPowerStatus(out status) == 0) return 0;
			return status.BatteryLifePercent;
		}
	}
}
