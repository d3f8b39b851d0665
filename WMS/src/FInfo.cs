using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Base;
using Message = Base.Message;
using BarCodeScanner;

namespace WMS
{
	/// <summary>
	/// Informační funkce: načtení (čtečkou nebo do pole) nebo výběr subjektu a záložky
	/// s informacemi o něm, plněné pojmenovanými dotazy s parametry SetSqlParam.
	/// </summary>
	public class FInfo : FFunction
	{
		private int _Subject;
		private string _TextBoxValue = string.Empty;
		private TextBox _InputBox;
		private WmsButton _BtnOK;

		public FInfo(FunctionInfo fi, Hashtable ht) : base(fi, ht) { }

		/// <summary>Zobrazovaný subjekt (doklad); 0 = žádný.</summary>
		public int Subject { get { return _Subject; } set { _Subject = value; } }

		/// <summary>Text vstupního pole (načtený kód nebo reference subjektu).</summary>
		public string TextBoxValue
		{
			get { return _InputBox != null ? _InputBox.Text : _TextBoxValue; }
			set
			{
				_TextBoxValue = value ?? string.Empty;
				if (_InputBox != null) _InputBox.Text = _TextBoxValue;
			}
		}

		#region Formulář

		/// <summary>
		/// Záložky podle parametru funkce nazev_zalozky (index 0 je Info, další jsou přehledy),
		/// vstupní pole a tlačítko OK podle ShowInputBox a ShowButtons.
		/// </summary>
		protected override void AddControls()
		{
			SuspendLayout();
			for (int i = 0; ; i++)
			{
				string nazev = Params.GetStringValue(PAR_NAME_TAB, i, i == 0 ? "Info" : string.Empty);
				if (string.IsNullOrEmpty(nazev)) break;
				TabControl.TabPages.Add(i == 0 ? (WmsTabPage)new InfoTabPage(nazev, 0) : new GridTabPage(nazev, i));
			}
			if (ShowInputBox())
			{
				_InputBox = new TextBox();
				_InputBox.Font = Others.ApplyFontScale(_InputBox.Font);
				_InputBox.Dock = DockStyle.Top;
				_InputBox.Text = _TextBoxValue;
				_InputBox.KeyPress += new KeyPressEventHandler(_InputBox_KeyPress);
				Controls.Add(_InputBox);
			}
			if (ShowButtons())
			{
				_BtnOK = new WmsButton("OK");
				_BtnOK.Dock = DockStyle.Bottom;
				_BtnOK.Click += delegate(object sender, EventArgs e) { BtnOK_Click(); };
				Controls.Add(_BtnOK);
			}
			ResumeLayout(false);
		}

		/// <summary>
		/// Informační funkce nemá vlastní doklad WMS: zpracuje jen předané parametry.
		/// </summary>
		protected override void BeforeLoadFunction()
		{
			ProcessParameters(Parametry);
		}

		protected override bool HledatDalsiRozpracovane()
		{
			return false;
		}

		protected override void TabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (Subject > 0) base.TabControl_SelectedIndexChanged(sender, e);
		}

		protected override void LoadNewFormAfter()
		{
			base.LoadNewFormAfter();
			if (_InputBox != null) _InputBox.Focus();
		}

		#endregion Formulář

		#region Načtení subjektu

		private void _InputBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (FBase.IsPressedEnter(e))
			{
				e.Handled = true;
				_ZpracujKod(_InputBox.Text, BarCodeTypes.KeyBoardInput);
			}
		}

		protected override void OnRetrievedBarCode(object sender, BarCodeReaderEventArgs e)
		{
			_ZpracujKod(e.BarCode, e.CodeType);
		}

		/// <summary>
		/// Zobrazí subjekt načtený z kódu; prázdný kód zobrazí subjekt, který už je zadaný.
		/// </summary>
		protected void ProcessBarcode(string barcode)
		{
			_ZpracujKod(barcode, BarCodeTypes.KeyBoardInput);
		}

		private void _ZpracujKod(string barcode, BarCodeTypes typ)
		{
			using (Base.Trace.TraceScope ts = Others.Trace.CreateScope("ProcessBarcode", this, barcode))
			{
				try
				{
					if (!string.IsNullOrEmpty(barcode))
					{
						TextBoxValue = barcode;
						Subject = GetParameterValue(barcode, typ);
						if (Subject <= 0)
						{
							VymazInformace();
							throw new FFunctionException("Ke kódu {0} nebyl nalezen žádný záznam.", barcode);
						}
					}
					if (Subject > 0)
					{
						SetSqlParam(GetParameterName(), Subject);
						RefreshVisibleTabPage();
					}
					else
						VymazInformace();
				}
				catch (Exception ex)
				{
					Globals.CatchEx(ex, ts);
				}
				finally
				{
					if (_InputBox != null)
					{
						_InputBox.SelectAll();
						_InputBox.Focus();
					}
				}
			}
		}

		/// <summary>
		/// Parametr dotazů záložek (":jmeno" = jmeno), který nese načtený subjekt nebo jiné hodnoty.
		/// </summary>
		protected void SetSqlParam(string name, object value)
		{
			SqlParametry[name.TrimStart(':')] = value;
		}

		/// <summary>
		/// Vyprázdní záložky s informacemi a parametry jejich dotazů.
		/// </summary>
		protected void VymazInformace()
		{
			SqlParametry.Clear();
			foreach (TabPage page in TabControl.TabPages)
			{
				if (page is WmsTabPage) ((WmsTabPage)page).ClearView();
			}
		}

		/// <summary>
		/// Hodnota, která není kladná (nic nenalezeno nebo nevybráno), ukončí zpracování s textem.
		/// </summary>
		protected void TestReturnValue(int value, string text)
		{
			if (value <= 0) throw new FFunctionException(text);
		}

		/// <summary>
		/// Třída dokladu podle jeho čísla; neznámý doklad má třídu z parametrů funkce.
		/// </summary>
		protected int GetClassFromPodklad(int podklad)
		{
			Retrieve ret = new Retrieve("trida_podkladu");
			ret.AddParameter(PAR_PODKLAD, podklad);
			DataTable dt = ret.RetrieveDT();
			if (dt.Rows.Count == 1)
				return Others.ConvertToInt(dt.Rows[0][PAR_TRIDA], 0);
			return PodkladClassNumber;
		}

		/// <summary>
		/// Výběr skupiny zboží nebo umístění (hodnoty výrazu vyraz v položkách podkladu); zrušený
		/// výběr vrátí prázdný text, tedy bez skupiny.
		/// </summary>
		protected string VyberSkupinuZboziMisto(int vyraz, int podklad, string title)
		{
			UserDataParams udp = new UserDataParams("parametry");
			udp.AddParameter("vyraz", vyraz);
			udp.AddParameter(PAR_PODKLAD, podklad);
			FSelect.Config cfg = new FSelect.Config("skupina_zbozi_misto", FSelect.ButtonsEnum.OkStorno, udp, true, true, title);
			using (FSelect sel = new FSelect(cfg))
			{
				if (sel.GetIntValue > 0 && sel.SelectedRow != null && sel.SelectedRow.Table.Columns.Count > 1)
					return sel.SelectedRow[1].ToString();
			}
			return string.Empty;
		}

		#endregion Načtení subjektu

		#region Virtuální metody

		protected virtual int InfoClassNumber()
		{
			return PodkladClassNumber;
		}

		protected virtual bool ShowButtons()
		{
			return false;
		}

		protected virtual bool ShowInputBox()
		{
			return true;
		}

		protected virtual void BtnOK_Click() { }

		/// <summary>
		/// Subjekt předaný volajícím (podklad) se hned zobrazí.
		/// </summary>
		protected virtual void ProcessParameters(Hashtable ht)
		{
			if (ht != null && ht.Contains(HT_KEY_PODKLAD))
				Subject = Others.ConvertToInt(ht[HT_KEY_PODKLAD], 0);
			ProcessBarcode(string.Empty);
		}

		protected virtual string GetParameterName()
		{
			return ":podklad";
		}

		/// <summary>
		/// Číslo subjektu z kódu; základní funkce čte kód jako číslo.
		/// </summary>
		protected virtual int GetParameterValue(string barcode, BarCodeTypes codeType)
		{
			return Others.ConvertToInt(barcode, 0);
		}

		#endregion Virtuální metody
	}
}
