using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Base;
using BarCodeScanner;

namespace WMS
{
	/// <summary>
	/// Záložka pro zadávání položky dokladu WMS (pole RichBox podle WMSTextBoxesEnum).
	/// Pole se zakládají přes CreateWMSBox (zobrazení a režim určí událost ShowTextBox), hodnota
	/// se ověří na serveru po Enteru nebo načtení kódu, po zboží přibudou pole podle jeho údajů (ZIA)
	/// a množství, po posledním poli jde fokus na tlačítko záložky (OK).
	/// </summary>
	[System.ComponentModel.DesignerCategory("Code")]
	public class FormTabPage : WmsTabPage
	{
		public struct ValidatingEventArgs
		{
			public FFunction.WMSTextBoxesEnum Key;
			public bool Proceed;
		}

		public struct ShowTextBoxEventArgs
		{
			public FFunction.WMSTextBoxesEnum Key;
			public bool ShowBox;
			public EditMode EditMode;
		}

		public struct ShowCheckBoxEventArgs
		{
			public FFunction.WMSTextBoxesEnum Key;
			public bool ShowCheckBox;
		}

		public struct ValidateStateArgs
		{
			public FFunction.WMSTextBoxesEnum Key;
			public bool Validated;
		}

		public struct ProcessBarCodeZboziEventArgs
		{
			public int Zbozi;
			public string Zdroj;
		}

		public delegate void ValidatingEvent(FormTabPage sender, ref ValidatingEventArgs e);
		public delegate void OnShowTextBox(FormTabPage sender, ref ShowTextBoxEventArgs e);
		public delegate void OnShowCheckBox(object sender, ref ShowCheckBoxEventArgs e);
		public delegate void ValidateStateChangedEvent(FormTabPage sender, ValidateStateArgs e);
		public delegate void OnProcessBarCodeZbozi(FormTabPage sender, ref ProcessBarCodeZboziEventArgs e);

		/// <summary>před ověřením hodnoty pole (Proceed = false: hodnota se bere bez ověření na serveru)</summary>
		public event ValidatingEvent ValidatingRichBoxBefore;
		public event OnShowTextBox ShowTextBox;
		public event OnShowCheckBox ShowCheckBox;
		public event ValidateStateChangedEvent ValidateStateChanged;
		/// <summary>načtení zboží (bez obsluhy si informace o zboží načte záložka sama)</summary>
		public event OnProcessBarCodeZbozi ProcessBarCodeZbozi;

		public ZIA ZIA = new ZIA();
		/// <summary>číslo zadávaného zboží</summary>
		public int CisloObjektu;
		/// <summary>editovaná položka dokladu WMS (0 = nová)</summary>
		public int PolozkaWMS;
		/// <summary>ověřená pozice (umisteni1)</summary>
		public int umisteni1;
		/// <summary>typ položky dokladu WMS (O výdej, R vrácení, K kontrola ...)</summary>
		public readonly string Typ;

		private Panel _Panel;
		private List<RichBox> _Boxy = new List<RichBox>();
		private Panel _RadekMnozstvi;
		private TextBox _TxtMnozstvi;
		private Label _LblMJ;
		private Label _LblInfo;
		private DataRow _Zbozi;
		private decimal _Prepocet = 1m;
		private decimal _VychoziMnozstvi;
		// hodnoty načtené položky nebo zachované zaškrtnutím: subjekt a text podle pole
		private Dictionary<FFunction.WMSTextBoxesEnum, RichBoxValues> _Nactene = new Dictionary<FFunction.WMSTextBoxesEnum, RichBoxValues>();

		private static readonly string[] _Popisy = { "Pozice", "Cíl. pozice", "Zboží", "Poznámka", "MJ", "Cena/MJ",
			"Varianta", "Podklad", "Šarže", "Výr. číslo", "Útvar", "Nákl. okruh", "Zakázka", "Výr. příkaz", "Operace VP",
			"Jakost", "Expirace", "Uživ. ID 1", "Uživ. ID 2" };
		// dotaz serveru pro ověření hodnoty pole; null = hodnota se neověřuje
		private static readonly string[] _Dotazy = { "pozice", "pozice", null, null, "merne_jednotky", null,
			"varianty", "podklad", "sarze", null, "utvar", "nakladovy_okruh", "zakazka", "vyrobni_prikazy", "operace_vp",
			"jakosti", null, null, null };

		public FormTabPage(string title, Form owner, string typ)
		{
			Text = title;
			Typ = typ;
			_Panel = new Panel();
			_Panel.Dock = DockStyle.Fill;
			_Panel.AutoScroll = true;
			Controls.Add(_Panel);

			_RadekMnozstvi = new Panel();
			_RadekMnozstvi.Height = 26;
			_TxtMnozstvi = new TextBox();
			_TxtMnozstvi.Dock = DockStyle.Fill;
			_TxtMnozstvi.KeyDown += new KeyEventHandler(_TxtMnozstvi_KeyDown);
			_LblMJ = new Label();
			_LblMJ.Dock = DockStyle.Right;
			_LblMJ.Width = 50;
			Label popis = new Label();
			popis.Text = Base.Message.GetMessage("Množství");
			popis.Dock = DockStyle.Left;
			popis.Width = 80;
			_RadekMnozstvi.Controls.Add(_TxtMnozstvi);
			_RadekMnozstvi.Controls.Add(_LblMJ);
			_RadekMnozstvi.Controls.Add(popis);
			_RadekMnozstvi.Visible = false;
			_Panel.Controls.Add(_RadekMnozstvi);

			_LblInfo = new Label();
			_LblInfo.Height = 60;
			_Panel.Controls.Add(_LblInfo);
		}

		#region Pole

		/// <summary>
		/// Pole pro klíč: existující, nebo nově založené, má-li se podle ShowTextBox zobrazit (jinak null).
		/// </summary>
		public RichBox CreateWMSBox(FFunction.WMSTextBoxesEnum key)
		{
			RichBox rb = GetBox(key);
			if (rb != null)
				return rb;

			ShowTextBoxEventArgs e = new ShowTextBoxEventArgs();
			e.Key = key;
			e.ShowBox = _VychoziZobrazeni(key);
			RichBoxValues hodnota;
			bool nactena = _Nactene.TryGetValue(key, out hodnota);
			if (!nactena && key == FFunction.WMSTextBoxesEnum.umisteni1 && (ZIA.Umisteni1 > 0 || ZIA.UmisteniDef > 0))
			{
				// výchozí pozice zboží
				int pozice = ZIA.Umisteni1 > 0 ? ZIA.Umisteni1 : ZIA.UmisteniDef;
				e.EditMode.DefaultSubject = pozice;
				e.EditMode.DefaultText = pozice == ZIA.Umisteni1 ? Datastore.GetItemString(_Zbozi, "umisteni1_refer", String.Empty) : String.Empty;
			}
			if (nactena)
			{
				e.EditMode.DefaultText = hodnota.TextValue;
				e.EditMode.DefaultSubject = hodnota.Subject;
			}
			if (ShowTextBox != null)
				ShowTextBox(this, ref e);
			if (!e.ShowBox)
				return null;
			// načtená hodnota platí, nenastavila-li funkce jinou
			if (nactena && String.IsNullOrEmpty(e.EditMode.DefaultText) && e.EditMode.DefaultSubject == 0)
			{
				e.EditMode.DefaultText = hodnota.TextValue;
				e.EditMode.DefaultSubject = hodnota.Subject;
			}
			if (nactena && !e.EditMode.Potvrzovany && !String.IsNullOrEmpty(e.EditMode.DefaultText))
				e.EditMode.Protekovany = true;

			ShowCheckBoxEventArgs c = new ShowCheckBoxEventArgs();
			c.Key = key;
			if (ShowCheckBox != null)
				ShowCheckBox(this, ref c);

			rb = new RichBox(key, Base.Message.GetMessage(_Popisy[(int)key]), e.EditMode, c.ShowCheckBox);
			rb.Checked = nactena && hodnota.CheckBoxState == CheckState.Checked;
			rb.Confirm += new EventHandler(_RichBox_Confirm);
			_Boxy.Add(rb);
			_Panel.Controls.Add(rb);
			_Rozmistit();
			if (rb.Validated)
			{
				_Prevezmi(rb);
				// Pole vytvořené už platné (např. jen pro čtení) hlásí platnost jako zadané.
				if (ValidateStateChanged != null)
				{
					ValidateStateArgs a = new ValidateStateArgs();
					a.Key = key;
					a.Validated = true;
					ValidateStateChanged(this, a);
				}
			}
			return rb;
		}

		/// <summary>
		/// Zobrazené pole klíče, nebo null.
		/// </summary>
		public RichBox GetBox(FFunction.WMSTextBoxesEnum key)
		{
			return _Boxy.Find(delegate(RichBox b) { return b.Key == key; });
		}

		/// <summary>
		/// Pole zobrazená bez nastavení funkce: zboží vždy, ostatní podle povinných údajů zboží.
		/// </summary>
		private bool _VychoziZobrazeni(FFunction.WMSTextBoxesEnum key)
		{
			switch (key)
			{
				case FFunction.WMSTextBoxesEnum.zbozi: return true;
				case FFunction.WMSTextBoxesEnum.umisteni1: return ZIA.PovinneUmisteni == "A";
				case FFunction.WMSTextBoxesEnum.merna_jednotka: return ZIA.PovinneMJSpecial == "A";
				case FFunction.WMSTextBoxesEnum.cena_jedn: return ZIA.PovinnaCenaZaJednotku == "A";
				case FFunction.WMSTextBoxesEnum.varianta: return ZIA.PovinnaVarianta == "A";
				case FFunction.WMSTextBoxesEnum.sarze: return ZIA.PovinneVyrobniSarze == "A";
				case FFunction.WMSTextBoxesEnum.vyrobni_cislo: return ZIA.PovinneVyrobniCislo == "A";
				case FFunction.WMSTextBoxesEnum.obchodni_pripad: return ZIA.PovinnaZakazka == "A";
				case FFunction.WMSTextBoxesEnum.jakost: return ZIA.PovinnaJakost == "A";
				case FFunction.WMSTextBoxesEnum.exspirace: return ZIA.PovinnaExpirace == "A";
				case FFunction.WMSTextBoxesEnum.uz_id1: return ZIA.PovinneUzId1 == "A";
				case FFunction.WMSTextBoxesEnum.uz_id2: return ZIA.PovinneUzId2 == "A";
				default: return false;
			}
		}

		private void _Rozmistit()
		{
			int y = 0;
			foreach (RichBox b in _Boxy)
			{
				b.Dock = DockStyle.None;
				b.SetBounds(0, y, _Panel.ClientSize.Width, b.Height);
				b.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
				y += b.Height;
			}
			if (_RadekMnozstvi.Visible)
			{
				_RadekMnozstvi.SetBounds(0, y, _Panel.ClientSize.Width, _RadekMnozstvi.Height);
				_RadekMnozstvi.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
				y += _RadekMnozstvi.Height;
			}
			_LblInfo.SetBounds(0, y, _Panel.ClientSize.Width, _LblInfo.Height);
			_LblInfo.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
		}

		/// <summary>
		/// Přidá pole, která se mají zobrazit (po načtení zboží), a řádek množství.
		/// </summary>
		private void _DoplnPole()
		{
			foreach (FFunction.WMSTextBoxesEnum key in Enum.GetValues(typeof(FFunction.WMSTextBoxesEnum)))
				CreateWMSBox(key);
			if (!_RadekMnozstvi.Visible)
			{
				_RadekMnozstvi.Visible = true;
				_TxtMnozstvi.Text = (_VychoziMnozstvi > 0 ? _VychoziMnozstvi : 1m).ToString("0.####");
			}
			_LblMJ.Text = Datastore.GetItemString(_Zbozi, "mj", String.Empty);
			_Rozmistit();
		}

		#endregion Pole

		#region Ověření hodnot

		private void _RichBox_Confirm(object sender, EventArgs e)
		{
			if (_Validuj((RichBox)sender))
				_FokusDalsi();
		}

		/// <summary>
		/// Načtený kód: do pole s fokusem, jinak do prvního neověřeného pole (bez něj do zboží).
		/// </summary>
		public void ProcessBarCode(string barcode, BarCodeTypes type)
		{
			BcParser.Parse(barcode, type);
			RichBox rb = _Boxy.Find(delegate(RichBox b) { return b.Focused && b.Editable; });
			if (rb == null)
				rb = _Boxy.Find(delegate(RichBox b) { return !b.Validated && b.Editable; });
			if (rb == null)
				rb = GetBox(FFunction.WMSTextBoxesEnum.zbozi);
			if (rb == null || !rb.Editable)
				return;
			rb.SetValue(0, BcParser.GetWMSattribute(rb.Key, true), false);
			_RichBox_Confirm(rb, EventArgs.Empty);
		}

		/// <summary>
		/// Ověří všechna zobrazená pole a množství; false u prvního neplatného (dostane fokus).
		/// </summary>
		public bool ValidateAll()
		{
			foreach (RichBox b in _Boxy.ToArray())
				if (!b.Validated && !_Validuj(b))
					return false;
			if (_RadekMnozstvi.Visible && Mnozstvi <= 0)
			{
				Base.Message.Error("Množství musí být větší než 0.");
				_TxtMnozstvi.Focus();
				return false;
			}
			return true;
		}

		private bool _Validuj(RichBox rb)
		{
			bool ok = false;
			try
			{
				ValidatingEventArgs v = new ValidatingEventArgs();
				v.Key = rb.Key;
				v.Proceed = true;
				if (ValidatingRichBoxBefore != null)
					ValidatingRichBoxBefore(this, ref v);
				_OverHodnotu(rb, v.Proceed);
				if (rb.EditMode.Potvrzovany && rb.EditMode.DefaultSubject > 0 && rb.Subject != rb.EditMode.DefaultSubject)
					throw new FFunction.FFunctionException("Načtená hodnota {0} neodpovídá hodnotě {1}.", rb.TextValue, rb.EditMode.DefaultText);
				rb.Validated = ok = true;
				_Prevezmi(rb);
			}
			catch (Exception ex)
			{
				rb.Validated = false;
				Globals.CatchEx(ex);
				rb.Focus();
			}
			if (ValidateStateChanged != null)
			{
				ValidateStateArgs a = new ValidateStateArgs();
				a.Key = rb.Key;
				a.Validated = ok;
				ValidateStateChanged(this, a);
			}
			return ok;
		}

		/// <summary>
		/// Ověří text pole: zboží přes informace o zboží, pole s dotazem na serveru, ostatní jen vyplnění.
		/// </summary>
		private void _OverHodnotu(RichBox rb, bool proceed)
		{
			string text = rb.TextValue;
			if (rb.EditMode.ReadOnly)
				return;
			if (text.Length == 0)
			{
				switch (rb.Key)
				{
					case FFunction.WMSTextBoxesEnum.note:
					case FFunction.WMSTextBoxesEnum.vyrobni_cislo:
					case FFunction.WMSTextBoxesEnum.uz_id1:
					case FFunction.WMSTextBoxesEnum.uz_id2:
					case FFunction.WMSTextBoxesEnum.podklad:
						rb.SetValue(0, text, true);
						return;
				}
				throw new FFunction.FFunctionException("Pole {0} musí být vyplněno.", Base.Message.GetMessage(_Popisy[(int)rb.Key]));
			}
			if (rb.Key == FFunction.WMSTextBoxesEnum.zbozi)
			{
				ProcessBarCodeZboziEventArgs z = new ProcessBarCodeZboziEventArgs();
				z.Zdroj = text;
				if (ProcessBarCodeZbozi != null)
					ProcessBarCodeZbozi(this, ref z);
				else
				{
					CisloObjektu = 0;
					ResetPolozkyWMS();
					SmazDimenze();
					GetZboziInfo(ref z.Zbozi, z.Zdroj, Globals.TypMerneJednotky.Zbozi, false, 0, 0);
					VykresliDimenze();
				}
				if (CisloObjektu <= 0)
					throw new FFunction.FFunctionException("Zboží {0} nebylo nalezeno.", text);
				return;
			}
			string dotaz = _Dotazy[(int)rb.Key];
			if (!proceed || dotaz == null)
			{
				if (rb.Key == FFunction.WMSTextBoxesEnum.cena_jedn && !Others.KontrolaStrToDec(text))
					throw new FFunction.FFunctionException("Hodnota {0} není číslo.", text);
				if (rb.Key == FFunction.WMSTextBoxesEnum.exspirace && Others.ConvertToDateTime(text).IsNull)
					throw new FFunction.FFunctionException("Hodnota {0} není datum.", text);
				rb.SetValue(0, text, true);
				return;
			}
			Retrieve ret = new Retrieve(dotaz);
			ret.AddParameter("reference", text);
			ret.AddParameter("sklad", Cache.Sklad);
			if (CisloObjektu > 0)
				ret.AddParameter("zbozi", CisloObjektu);
			DataTable dt = ret.RetrieveDT();
			if (dt.Rows.Count == 0)
				throw new FFunction.FFunctionException("{0} {1} nebyl(a) nalezen(a).", Base.Message.GetMessage(_Popisy[(int)rb.Key]), text);
			DataRow r = dt.Rows[0];
			rb.SetValue(Others.ConvertToInt(r[0], 0), Datastore.GetItemString(r, "reference", text), true);
			if (rb.Key == FFunction.WMSTextBoxesEnum.merna_jednotka)
			{
				_Prepocet = Datastore.GetItemDecimal(r, "prepocet", 1m);
				_LblMJ.Text = rb.TextValue;
			}
		}

		/// <summary>
		/// Převezme ověřenou hodnotu pole do údajů záložky.
		/// </summary>
		private void _Prevezmi(RichBox rb)
		{
			switch (rb.Key)
			{
				case FFunction.WMSTextBoxesEnum.umisteni1:
					umisteni1 = rb.Subject;
					break;
				case FFunction.WMSTextBoxesEnum.zbozi:
					// výchozí zboží (jen pro čtení nebo z načtené položky) ještě nemá načtené informace
					if (_Zbozi == null || CisloObjektu != rb.Subject)
					{
						int zbozi = rb.Subject;
						GetZboziInfo(ref zbozi, rb.TextValue, Globals.TypMerneJednotky.Zbozi, false, 0, 0);
						VykresliDimenze();
					}
					_DoplnPole();
					break;
			}
		}

		/// <summary>
		/// Fokus na první neověřené pole, jinak na množství, jinak na tlačítko záložky.
		/// </summary>
		private void _FokusDalsi()
		{
			RichBox rb = _Boxy.Find(delegate(RichBox b) { return !b.Validated && b.Editable; });
			if (rb != null)
				rb.Focus();
			else if (_RadekMnozstvi.Visible && !_MnozstviPotvrzeno)
			{
				_TxtMnozstvi.Focus();
				_TxtMnozstvi.SelectAll();
			}
			else
				foreach (Control c in Controls)
					if (c is Button && c.Visible)
					{
						c.Focus();
						break;
					}
		}

		private bool _MnozstviPotvrzeno;

		private void _TxtMnozstvi_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Enter)
			{
				_MnozstviPotvrzeno = false;
				return;
			}
			e.Handled = true;
			if (Mnozstvi <= 0)
				Base.Message.Error("Množství musí být větší než 0.");
			else
			{
				_MnozstviPotvrzeno = true;
				_FokusDalsi();
			}
		}

		/// <summary>
		/// Zadané množství v měrné jednotce pole (0, není-li platné).
		/// </summary>
		public decimal Mnozstvi
		{
			get { return _RadekMnozstvi.Visible ? Others.ConvertToDecimal(_TxtMnozstvi.Text.Trim(), 0m) : 0m; }
			set { _TxtMnozstvi.Text = value.ToString("0.####"); }
		}

		/// <summary>
		/// Zadané množství v základní měrné jednotce zboží.
		/// </summary>
		public decimal MnozstviZMJ
		{
			get { return Mnozstvi * _Prepocet; }
		}

		#endregion Ověření hodnot

		#region Položka WMS

		/// <summary>
		/// Načte otevřený řádek podkladu (id z rozdílu dokladu WMS) jako novou položku k uložení:
		/// zboží, pozici a zbývající množství; true, byl-li řádek nalezen.
		/// </summary>
		public bool NactiPolozkuWMSkUlozeni(int polozka, int doklad, Globals.TypMerneJednotky mj, int funkce)
		{
			Retrieve ret = new Retrieve("wms_rozdil");
			ret.AddParameter("wms_doklad", doklad);
			ret.AddParameter("funkceWMS", funkce);
			ret.AddParameter("polozka", polozka);
			DataRow r = _Radek(ret.RetrieveDT(), polozka);
			if (r == null)
				return false;
			_NactiPolozku(r, Datastore.GetItemDecimal(r, "zbyva", 0m), mj, doklad, funkce);
			return true;
		}

		/// <summary>
		/// Načte uloženou položku dokladu WMS k opravě (OK ji pak uloží znovu pod stejným číslem).
		/// </summary>
		public void NactiPolozkuWMSkEditaci(int polozka, int funkce)
		{
			Retrieve ret = new Retrieve("polozka_wms");
			ret.AddParameter("polozka", polozka);
			ret.AddParameter("funkceWMS", funkce);
			DataRow r = _Radek(ret.RetrieveDT(), polozka);
			if (r == null)
				throw new FFunction.FFunctionException("Položka {0} dokladu WMS nebyla nalezena.", polozka);
			_NactiPolozku(r, Datastore.GetItemDecimal(r, "mnozstvi", 0m), Globals.TypMerneJednotky.Zbozi, 0, funkce);
			PolozkaWMS = polozka;
		}

		private static DataRow _Radek(DataTable dt, int id)
		{
			foreach (DataRow r in dt.Rows)
				if (Others.ConvertToInt(r[0], 0) == id)
					return r;
			return null;
		}

		/// <summary>
		/// Vyplní záložku z řádku: sloupec pole nese číslo subjektu (nebo text), sloupec pole_refer jeho referenci.
		/// </summary>
		private void _NactiPolozku(DataRow r, decimal mnozstvi, Globals.TypMerneJednotky mj, int doklad, int funkce)
		{
			ClearView();
			foreach (FFunction.WMSTextBoxesEnum key in Enum.GetValues(typeof(FFunction.WMSTextBoxesEnum)))
			{
				string nazev = key.ToString();
				if (!r.Table.Columns.Contains(nazev) || r.IsNull(nazev))
					continue;
				string hodnota = r[nazev].ToString();
				int subjekt = _Dotazy[(int)key] != null || key == FFunction.WMSTextBoxesEnum.zbozi ? Others.ConvertToInt(hodnota, 0) : 0;
				_Nactene[key] = new RichBoxValues(subjekt, Datastore.GetItemString(r, nazev + "_refer", hodnota), CheckState.Unchecked);
			}
			_VychoziMnozstvi = mnozstvi;
			RichBoxValues zbozi;
			if (_Nactene.TryGetValue(FFunction.WMSTextBoxesEnum.zbozi, out zbozi))
			{
				int z = zbozi.Subject;
				GetZboziInfo(ref z, zbozi.TextValue, mj, false, doklad, funkce);
				VykresliDimenze();
			}
			foreach (FFunction.WMSTextBoxesEnum key in Enum.GetValues(typeof(FFunction.WMSTextBoxesEnum)))
				CreateWMSBox(key);
			FocusToFirst();
		}

		/// <summary>
		/// Zruší vazbu na položku dokladu WMS a její načtené hodnoty.
		/// </summary>
		public void ResetPolozkyWMS()
		{
			PolozkaWMS = 0;
			_Nactene.Clear();
			_VychoziMnozstvi = 0;
		}

		#endregion Položka WMS

		#region Zboží

		/// <summary>
		/// Načte informace o zboží (číslem zbozi, jinak podle čárového kódu nebo reference zdroj):
		/// nastaví zbozi, CisloObjektu a ZIA. S kontrolou podkladu musí zboží zbývat vydat na podkladu dokladu.
		/// </summary>
		public void GetZboziInfo(ref int zbozi, string zdroj, Globals.TypMerneJednotky mj, bool kontrolaPodkladu, int doklad, int funkce)
		{
			DataTable dt = null;
			if (zbozi > 0)
				dt = _NajdiZbozi(new Retrieve("zbozi"), "id", zbozi);
			if ((dt == null || dt.Rows.Count == 0) && !String.IsNullOrEmpty(zdroj))
			{
				dt = _NajdiZbozi(new Retrieve("zbozi"), "ean", zdroj);
				if (dt.Rows.Count == 0)
					dt = _NajdiZbozi(new Retrieve("zbozi"), "reference", zdroj);
			}
			if (dt == null || dt.Rows.Count == 0)
				throw new FFunction.FFunctionException("Zboží {0} nebylo nalezeno.", zdroj);
			DataRow r = dt.Rows[0];
			int id = Others.ConvertToInt(r[0], 0);
			if (kontrolaPodkladu && doklad > 0)
			{
				Retrieve ret = new Retrieve("wms_rozdil");
				ret.AddParameter("wms_doklad", doklad);
				ret.AddParameter("funkceWMS", funkce);
				ret.AddParameter("zbozi", id);
				bool naPodkladu = false;
				foreach (DataRow p in ret.RetrieveDT().Rows)
					naPodkladu |= Datastore.GetItemInt32(p, "zbozi", 0) == id && Datastore.GetItemDecimal(p, "zbyva", 0m) > 0;
				if (!naPodkladu)
					throw new FFunction.FFunctionException("Zboží {0} není na podkladu dokladu nebo je už vydáno.", zdroj);
			}
			zbozi = CisloObjektu = id;
			_Zbozi = r;
			_Prepocet = 1m;
			ZIA.Nacti(r);
			RichBox rb = GetBox(FFunction.WMSTextBoxesEnum.zbozi);
			if (rb != null)
				rb.SetValue(id, Datastore.GetItemString(r, "reference", zdroj), true);
		}

		private static DataTable _NajdiZbozi(Retrieve ret, string sloupec, object hodnota)
		{
			ret.AddParameter(sloupec, hodnota);
			ret.AddParameter("sklad", Cache.Sklad);
			return ret.RetrieveDT();
		}

		/// <summary>
		/// Smaže údaje o zboží (název, jednotka, rozměry).
		/// </summary>
		public void SmazDimenze()
		{
			_LblInfo.Text = String.Empty;
		}

		/// <summary>
		/// Vypíše údaje načteného zboží: název, jednotku a rozměry.
		/// </summary>
		public void VykresliDimenze()
		{
			if (_Zbozi == null)
			{
				SmazDimenze();
				return;
			}
			string text = Datastore.GetItemString(_Zbozi, "nazev", String.Empty);
			string rozmery = Datastore.GetItemString(_Zbozi, "rozmery", String.Empty);
			if (rozmery.Length > 0)
				text += FBase.CR + Base.Message.GetMessage("Rozměry") + ": " + rozmery;
			decimal hmotnost = Datastore.GetItemDecimal(_Zbozi, "hmotnost", 0m);
			if (hmotnost > 0)
				text += FBase.CR + Base.Message.GetMessage("Hmotnost") + ": " + hmotnost.ToString("0.###") + " kg";
			_LblInfo.Text = text;
		}

		#endregion Zboží

		#region WmsTabPage

		/// <summary>
		/// Smaže všechna pole a zadanou položku; hodnoty zaškrtnutých polí zůstanou pro další položku.
		/// </summary>
		public override void ClearView()
		{
			ResetPolozkyWMS();
			foreach (RichBox b in _Boxy)
			{
				if (b.Checked && b.Validated)
					_Nactene[b.Key] = b.Values;
				_Panel.Controls.Remove(b);
				b.Dispose();
			}
			_Boxy.Clear();
			ZIA.Nacti(null);
			_Zbozi = null;
			_Prepocet = 1m;
			CisloObjektu = 0;
			umisteni1 = 0;
			_RadekMnozstvi.Visible = false;
			_MnozstviPotvrzeno = false;
			_TxtMnozstvi.Text = String.Empty;
			_LblMJ.Text = String.Empty;
			SmazDimenze();
			_Rozmistit();
		}

		/// <summary>
		/// Záložka nečte data ze serveru: obnovení jen nastaví fokus.
		/// </summary>
		public override void RefreshView()
		{
			FocusToFirst();
		}

		public override void FocusToFirst()
		{
			_MnozstviPotvrzeno = false;
			_FokusDalsi();
		}

		#endregion WmsTabPage
	}
}
