/*
 * Lets the user pick one row from a list loaded from the server and returns the id in column 0.
 * Config carries the query name, the dialog behaviour, the title, the reference filter and the
 * user data. The first read of GetIntValue loads the list through _NactiSeznam. An empty list
 * gives 0, a single row may be taken without a dialog, and otherwise the grid is shown modally.
 * OK, Enter or a double-click goes through _OK and _Vyber, and later reads return the stored
 * result without asking the server again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Base;
using Message = Base.Message;

namespace WMS
{
	/// <summary>
	/// Výběr jednoho záznamu ze seznamu serveru (pojmenovaný dotaz RUN 22680/22264 code=název,
	/// se skladem, uživatelem a referencí jako přehledy FModul). Id je ve sloupci 0.
	/// </summary>
	[System.ComponentModel.DesignerCategory("Code")]
	public class FSelect : FBase
	{
		public enum ButtonsEnum { OkStorno }

		public class ConfigXmlRunArgs
		{
			/// <summary>
			/// Sent with the list query by AddUserData; the six-argument Config constructor
			/// replaces it.
			/// </summary>
			public UserDataParams UserDataParams = new UserDataParams("userdata");
		}

		public class Config
		{
			public string Name;
			/// <summary>seznam ukázat i s jediným řádkem</summary>
			public bool AlwaysShowDialog;
			/// <summary>jediný řádek vybrat bez dotazu (když se seznam neukazuje vždy)</summary>
			public bool VybratJediny = true;
			public string Nadpis;
			public ButtonsEnum Buttons = ButtonsEnum.OkStorno;
			/// <summary>filtr podle reference (např. načtený kód)</summary>
			public string Reference = string.Empty;
			public ConfigXmlRunArgs ConfigXmlRun = new ConfigXmlRunArgs();

			public Config(string name)
			{
				Name = name;
				// Default title; the five- and six-argument constructors overwrite it with nadpis.
				Nadpis = Message.GetMessage("Výběr");
			}

			public Config(string name, ButtonsEnum buttons, bool alwaysShowDialog, bool vybratJediny)
				: this(name)
			{
				Buttons = buttons;
				AlwaysShowDialog = alwaysShowDialog;
				VybratJediny = vybratJediny;
			}

			public Config(string name, ButtonsEnum buttons, bool alwaysShowDialog, bool vybratJediny, string nadpis)
				: this(name, buttons, alwaysShowDialog, vybratJediny)
			{
				Nadpis = nadpis;
			}

			public Config(string name, ButtonsEnum buttons, UserDataParams userData, bool alwaysShowDialog, bool vybratJediny, string nadpis)
				: this(name, buttons, alwaysShowDialog, vybratJediny, nadpis)
			{
				ConfigXmlRun.UserDataParams = userData;
			}
		}

		/// <summary>
		/// Načtené parametry funkcí (FunctionParams) podle čísla funkce; FModul.MenuAction je po
		/// skončení funkce zahodí.
		/// </summary>
		public static Dictionary<int, DataTable> ParametryFunkci = new Dictionary<int, DataTable>();

		private Config _Config;
		private AdvancedDataGrid _Grid;
		private ControlPanel _PanelTlacitek;
		private DataRow _SelectedRow;
		private int _Hodnota;
		/// <summary>
		/// Guards that the list is loaded and shown at most once per instance; _Hodnota keeps the
		/// answer.
		/// </summary>
		private bool _Vybrano;

		public FSelect(Config config) : base(true)
		{
			_Config = config;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			Text = _Config.Nadpis;

			_Grid = new AdvancedDataGrid();
			_Grid.Dock = DockStyle.Fill;
			_Grid.DoubleClick += new EventHandler(_Grid_DoubleClick);
			_Grid.KeyDown += new KeyEventHandler(_Grid_KeyDown);

			WmsButton btnOK = new WmsButton("OK");
			btnOK.Click += new EventHandler(_BtnOK_Click);
			WmsButton btnStorno = new WmsButton(Message.GetMessage("Storno"));
			btnStorno.DialogResult = DialogResult.Cancel;
			_PanelTlacitek = new ControlPanel();

			Controls.Add(_Grid);
			Controls.Add(_PanelTlacitek);
			_PanelTlacitek.AddControls(btnOK, btnStorno);
			ResumeLayout(false);
		}

		/// <summary>
		/// Id vybraného záznamu (sloupec 0). Seznam ukáže, když se má ukázat vždy nebo má víc řádků;
		/// prázdný seznam i zrušený výběr dají 0.
		/// </summary>
		public int GetIntValue
		{
			get
			{
				if (!_Vybrano)
				{
					// Set before loading, so if the load throws, later reads return 0 without
					// retrying.
					_Vybrano = true;
					DataTable dt = _NactiSeznam();
					if (dt.Rows.Count == 0)
						_Hodnota = 0;
					else if (dt.Rows.Count == 1 && !_Config.AlwaysShowDialog && _Config.VybratJediny)
						_Vyber(dt.Rows[0]);
					else
					{
						_Grid.DView = dt.DefaultView;
						// A cancelled dialog leaves SelectedRow null and returns 0.
						if (ShowDialog() != DialogResult.OK)
							_Hodnota = 0;
					}
				}
				return _Hodnota;
			}
		}

		public DataRow SelectedRow { get { return _SelectedRow; } }

		private DataTable _NactiSeznam()
		{
			Retrieve ret = new Retrieve(_Config.Name);
			ret.AddParameter("sklad", Cache.Sklad);
			ret.AddParameter("userid", Cache.UserId);
			ret.AddParameter("reference", _Config.Reference ?? string.Empty);
			ret.AddUserData(_Config.ConfigXmlRun.UserDataParams);
			return ret.RetrieveDT();
		}

		private void _Vyber(DataRow dr)
		{
			_SelectedRow = dr;
			// An id that cannot be converted gives 0, the same as an empty or cancelled choice.
			_Hodnota = Others.ConvertToInt(dr[0], 0);
		}

		private void _OK()
		{
			// With no current row the dialog stays open.
			if (_Grid.CurrentRowIndex < 0) return;
			// The index goes through the grid's DataView, so the row the user sees is the one
			// taken, even when the view is sorted.
			_Vyber(_Grid.DView[_Grid.CurrentRowIndex].Row);
			DialogResult = DialogResult.OK;
		}

		private void _BtnOK_Click(object sender, EventArgs e)
		{
			_OK();
		}

		private void _Grid_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter) _OK();
		}

		private void _Grid_DoubleClick(object sender, EventArgs e)
		{
			// Double-clicks on headers or empty space are ignored.
			if (_Grid.HTI.Type == DataGrid.HitTestType.Cell || _Grid.HTI.Type == DataGrid.HitTestType.RowHeader) _OK();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Focusing the grid lets Enter confirm at once.
			_Grid.Focus();
		}
	}
}
