using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Base;
using Message = Base.Message;
using XmlCommunicator;

namespace WMS
{
	/// <summary>
	/// Formulář funkce WMS a život jejího dokladu WMS: parametry funkce, dohledání rozpracovaného
	/// nebo založení nového dokladu, záložky plněné pojmenovanými dotazy, realizace a storno.
	/// </summary>
	public class FFunction : FBase
	{
		public class FunctionInfo
		{
			public int Funkce;
			public WMSFunkce StdFunkce;
			public string Nazev;
			public string Hotkey;
			public FunctionInfo() { }
		}

		public enum WMSTextBoxesEnum
		{
			umisteni1, umisteni2, zbozi, note, merna_jednotka, cena_jedn, varianta, podklad, sarze,
			vyrobni_cislo, utvar, nakladovy_okruh, obchodni_pripad, vyrobni_prikaz, operace_vp, jakost,
			exspirace, uz_id1, uz_id2
		}

		public enum KontrolaStavuVC { BezKontroly, JeStavem, PoNacteniVsech }

		/// <summary>
		/// Chyba funkce, jejíž text (přeložený a doplněný o argumenty) se ukáže uživateli.
		/// </summary>
		public class FFunctionException : Exception
		{
			public FFunctionException(string format, params object[] args)
				: base(args == null || args.Length == 0 ? Base.Message.GetMessage(format) : Base.Message.GetMessage(format, args)) { }
		}

		public const string PAR_PODKLAD = "podklad";
		public const string PAR_TRIDA = "trida";
		public const string PAR_NAME_TAB = "nazev_zalozky";
		public const string HT_KEY_PODKLAD = "podklad";
		public const string HT_KEY_PODKLAD_REFER = "podkladRefer";
		public const string HT_KEY_REFERENCE = "reference";
		public const string HT_POZICE_VYDEJ = "poziceVydej";
		public const string HT_KEY_DOKLAD_WMS = "dokladWms";
		public const string HT_KEY_FIND_IN_PROCESS_DOCUMENTS = "findInProcessDocuments";

		/// <summary>Funkce serveru, která realizuje doklad WMS.</summary>
		private const string FN_REALIZACE = "RealizaceDokladuWMS";
		/// <summary>Funkce serveru, která stornuje doklad WMS.</summary>
		private const string FN_STORNO = "StornoDokladuWMS";

		public TabControl TabControl;
		public FunctionInfo Finfo;
		protected Hashtable Parametry;
		protected Globals.DokladWMSArgs DokladWMSArgs;
		protected bool DWMSExists;
		protected bool NewWmsDocument;
		protected bool BratVsechnySklady;

		/// <summary>
		/// Parametry dotazů záložek (bez dvojtečky), které přidává informační funkce.
		/// </summary>
		internal readonly Dictionary<string, object> SqlParametry = new Dictionary<string, object>();

		private FunctionParams _Params;
		private WmsButton _BtnRealizace;
		/// <summary>
		/// Doklad byl realizován nebo stornován nebo uživatel storno odmítl: zavření se už na nic
		/// neptá (Mono hlásí zavření modálního okna dvakrát, při DialogResult a na konci smyčky).
		/// </summary>
		private bool _Ukonceno;
		/// <summary>Formulář je načtený: doklad založený později znovu vytvoří pole záložek pro zadávání.</summary>
		private bool _Nacteno;
		/// <summary>Uživatel výběr rozpracovaných dokladů zrušil: při tomto spuštění se už nenabízí.</summary>
		private bool _VyberRozpracovanychZrusen;

		/// <summary>
		/// Konstruktor jen sestaví formulář; parametry a doklad se načítají až při zobrazení, takže
		/// funkce, která se nezobrazí, nic na serveru nedělá.
		/// </summary>
		public FFunction(FunctionInfo fi, Hashtable ht)
		{
			Finfo = fi;
			Parametry = ht;
			DokladWMSArgs = _NoveArgs();
			Text = fi.Nazev ?? string.Empty;

			SuspendLayout();
			TabControl = new TabControl();
			TabControl.Dock = DockStyle.Fill;
			Controls.Add(TabControl);
			// tlačítko realizace se ukáže, jakmile funkce má doklad
			_BtnRealizace = new WmsButton(Message.GetMessage("Realizovat"));
			_BtnRealizace.Dock = DockStyle.Bottom;
			_BtnRealizace.Visible = false;
			_BtnRealizace.Click += new EventHandler(_BtnRealizace_Click);
			Controls.Add(_BtnRealizace);
			ResumeLayout(false);
		}

		/// <summary>
		/// Parametry funkce ze serveru, načtené při prvním použití.
		/// </summary>
		protected FunctionParams Params
		{
			get
			{
				if (_Params == null) _Params = new FunctionParams(Finfo.Funkce);
				return _Params;
			}
		}

		#region Klávesové zkratky

		/// <summary>
		/// Najde funkci modulu podle klávesy, zakódované jako FModul: kód klávesy (F1 = 112,
		/// číslice od 48) a +256 s klávesou Ctrl.
		/// </summary>
		public static bool DecodeShortcut(KeyEventArgs e, out FunctionInfo fi)
		{
			fi = null;
			if (Cache.ModulFIs == null) return false;
			int key = (int)e.KeyCode + (e.Control ? 256 : 0);
			foreach (FunctionInfo f in Cache.ModulFIs)
			{
				if (f != null && !string.IsNullOrEmpty(f.Hotkey) && Others.ConvertToInt(f.Hotkey, 0) == key)
				{
					fi = f;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Zkratka s Ctrl nebo funkční klávesou spustí jinou funkci modulu s parametry z této
		/// (číslice se píší do polí, proto samotné zkratku nespouštějí).
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			FunctionInfo fi;
			if ((e.Control || (e.KeyCode >= Keys.F1 && e.KeyCode <= Keys.F24)) && DecodeShortcut(e, out fi))
			{
				e.Handled = true;
				Hashtable par = new Hashtable();
				SetShortCutParams(fi, ref par);
				FModul.MenuAction(fi, par);
				RefreshVisibleTabPage();
			}
			base.OnKeyDown(e);
		}

		/// <summary>
		/// Funkci spuštěné zkratkou předá podkladový doklad tohoto dokladu WMS.
		/// </summary>
		protected virtual void SetShortCutParams(FunctionInfo fi, ref Hashtable par)
		{
			if (!DokladWMSArgs.Podklad.IsNull && DokladWMSArgs.Podklad.Value > 0)
			{
				par[HT_KEY_PODKLAD] = DokladWMSArgs.Podklad.Value;
				par[HT_KEY_PODKLAD_REFER] = DokladWMSArgs.PodkladRefer;
			}
		}

		#endregion Klávesové zkratky

		#region Načtení funkce

		protected override void OnLoad(EventArgs e)
		{
			using (Base.Trace.TraceScope ts = Others.Trace.CreateScope("LoadFunction", this, Finfo.Nazev))
			{
				Cursor puvodni = Cursor.Current;
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					BratVsechnySklady = Params.GetStringValue("brat_vsechny_sklady", "N") == "A";
					AddControls();
					BeforeLoadFunction();
					// doklad se zakládá jen u funkcí, které ho potřebují hned od začátku
					if (!DWMSExists && HledatDalsiRozpracovane())
						DohledejNeboZalozDokladWMS();
					foreach (TabPage page in TabControl.TabPages)
					{
						if (page is FormTabPage) CreatePageControls((FormTabPage)page);
					}
					TabControl.SelectedIndexChanged += new EventHandler(TabControl_SelectedIndexChanged);
					if (DWMSExists) RefreshVisibleTabPage();
					_Nacteno = true;
				}
				catch (Exception ex)
				{
					// Mono chybu z OnLoad jen vypíše, proto se ohlásí zde a formulář se zavře
					Globals.CatchEx(ex, ts);
					DialogResult = DialogResult.Cancel;
					return;
				}
				finally
				{
					Cursor.Current = puvodni;
				}
			}
			base.OnLoad(e);
		}

		/// <summary>
		/// Načte doklad předaný volajícím (dokladWms), jinak dohledá rozpracovaný doklad uživatele
		/// pro tuto funkci, pokud to parametr findInProcessDocuments nezakazuje.
		/// </summary>
		protected virtual void BeforeLoadFunction()
		{
			int doklad = Parametry == null ? 0 : Others.ConvertToInt(Parametry[HT_KEY_DOKLAD_WMS], 0);
			if (doklad > 0)
				_NactiDoklad(doklad);
			else if (HledatDalsiRozpracovane() && _HledatRozpracovane())
			{
				doklad = _VyberRozpracovany();
				if (doklad > 0) _NactiDoklad(doklad);
			}
		}

		/// <summary>
		/// Zda funkce hned při spuštění dohledá nebo založí svůj doklad; funkce, které doklad
		/// zakládají až podle načtené hodnoty, vrací false a volají DohledejNeboZalozDokladWMS samy.
		/// </summary>
		protected virtual bool HledatDalsiRozpracovane()
		{
			return true;
		}

		protected virtual void AddControls() { }

		/// <summary>
		/// Vytvoří pole záložky pro zadávání, každé podle WMSTextBoxesEnum (zobrazení rozhoduje
		/// ShowTextBox záložky).
		/// </summary>
		protected virtual void CreatePageControls(FormTabPage tabPage)
		{
			foreach (WMSTextBoxesEnum key in Enum.GetValues(typeof(WMSTextBoxesEnum)))
				tabPage.CreateWMSBox(key);
		}

		/// <summary>
		/// Výchozí hodnoty pole z dokladu WMS: podklad dokladu se nabídne a nelze ho měnit.
		/// </summary>
		protected virtual void LoadDefaults(FormTabPage tabPage, WMSTextBoxesEnum key, ref EditMode mode)
		{
			if (key == WMSTextBoxesEnum.podklad && !DokladWMSArgs.Podklad.IsNull && DokladWMSArgs.Podklad.Value > 0)
			{
				mode.ReadOnly = true;
				mode.DefaultText = DokladWMSArgs.PodkladRefer;
				mode.DefaultSubject = DokladWMSArgs.Podklad.Value;
			}
		}

		protected virtual void SetFormTitle()
		{
			Text = Finfo.Nazev;
		}

		/// <summary>
		/// Třída podkladového dokladu z parametru funkce "podklad"; 0 = bez podkladu.
		/// </summary>
		protected virtual int PodkladClassNumber { get { return Params.GetInt32Value(PAR_PODKLAD, 0); } }

		#endregion Načtení funkce

		#region Doklad WMS

		/// <summary>
		/// Dohledá rozpracovaný doklad této funkce odpovídající zadaným hodnotám (např. pozici),
		/// jinak založí nový (CreateNewWmsDocument). Když se nepodaří, hodnoty dokladu se vrátí.
		/// </summary>
		protected void DohledejNeboZalozDokladWMS()
		{
			try
			{
				int doklad = _HledatRozpracovane() ? _VyberRozpracovany() : 0;
				if (doklad <= 0)
				{
					DokladWMSArgs.FunkceWMS = Finfo.Funkce;
					doklad = CreateNewWmsDocument(DokladWMSArgs);
					if (doklad <= 0)
						throw new FFunctionException("Doklad WMS se nepodařilo založit.");
					NewWmsDocument = true;
				}
				_NactiDoklad(doklad);
			}
			catch
			{
				if (!DWMSExists) DokladWMSArgs = _NoveArgs();
				throw;
			}
		}

		/// <summary>
		/// Založí nový doklad WMS z hodnot v argumentech a vrátí jeho číslo.
		/// </summary>
		protected virtual int CreateNewWmsDocument(Globals.DokladWMSArgs dokladArgs)
		{
			return Globals.InsertUpdateDokladWMS(dokladArgs);
		}

		/// <summary>
		/// Kontrola před realizací; false realizaci zastaví.
		/// </summary>
		protected virtual bool RealizeCheck()
		{
			return true;
		}

		/// <summary>
		/// Zda se při zavření nedokončeného dokladu nabídne jeho storno.
		/// </summary>
		protected virtual bool ShowStornoOnClosing()
		{
			return false;
		}

		/// <summary>
		/// Přepne aktuální sklad na sklad podkladového dokladu (FModul ho po skončení funkce vrátí).
		/// </summary>
		protected void ZmenaSkladuPodlePodkladu(int podklad)
		{
			Retrieve ret = new Retrieve("sklad_podkladu");
			ret.AddParameter(PAR_PODKLAD, podklad);
			DataTable dt = ret.RetrieveDT();
			if (dt.Rows.Count == 1)
				FModul.ZmenaSkladu(Others.ConvertToInt(dt.Rows[0]["sklad"], 0), dt.Rows[0]["sklad_refer"].ToString());
		}

		/// <summary>
		/// Typ měrné jednotky z parametru funkce "merna_jednotka" (C = čamo, Z = zboží,
		/// D = dokladová), jinak zadaný.
		/// </summary>
		protected Globals.TypMerneJednotky GetParamMJ(Globals.TypMerneJednotky def)
		{
			switch (Params.GetStringValue("merna_jednotka", string.Empty).ToUpper())
			{
				case "C": return Globals.TypMerneJednotky.Camo;
				case "Z": return Globals.TypMerneJednotky.Zbozi;
				case "D": return Globals.TypMerneJednotky.Dokladova;
				default: return def;
			}
		}

		private void _BtnRealizace_Click(object sender, EventArgs e)
		{
			using (Base.Trace.TraceScope ts = Others.Trace.CreateScope("Realizace", this, Finfo.Nazev))
			{
				try
				{
					if (DWMSExists && RealizeCheck() && _ZpracujDoklad(FN_REALIZACE))
					{
						_Ukonceno = true;
						DialogResult = DialogResult.OK;
					}
				}
				catch (Exception ex)
				{
					Globals.CatchEx(ex, ts);
				}
			}
		}

		/// <summary>
		/// Při zavření nedokončeného dokladu se funkce, které to chtějí, zeptají na storno:
		/// ANO doklad stornuje, NE ho nechá rozpracovaný, zrušení dotazu nechá funkci otevřenou.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if (!e.Cancel && DWMSExists && !_Ukonceno && ShowStornoOnClosing())
			{
				switch (QuestionForm.Show(Message.AnoNe, 1, Message.GetMessage("Stornovat rozpracovaný doklad funkce {0}?", Finfo.Nazev)))
				{
					case 0:
						try
						{
							_Ukonceno = _ZpracujDoklad(FN_STORNO);
						}
						catch (Exception ex)
						{
							Globals.CatchEx(ex);
						}
						e.Cancel = !_Ukonceno;
						break;
					case 1:
						_Ukonceno = true;
						break;
					case -1:
						e.Cancel = true;
						break;
				}
			}
			base.OnClosing(e);
		}

		private Globals.DokladWMSArgs _NoveArgs()
		{
			Globals.DokladWMSArgs args = new Globals.DokladWMSArgs();
			args.FunkceWMS = Finfo.Funkce;
			return args;
		}

		private void _NactiDoklad(int doklad)
		{
			DokladWMSArgs.DokladWMS = doklad;
			DokladWMSArgs.FunkceWMS = Finfo.Funkce;
			DokladWMSArgs.Refresh();
			DWMSExists = true;
			_BtnRealizace.Visible = true;
			SetFormTitle();
			// pole záložek se vytvoří znovu s hodnotami dokladu, až doběhne událost, která doklad založila
			if (_Nacteno)
				BeginInvoke(new EventHandler(delegate(object sender, EventArgs e)
				{
					foreach (TabPage page in TabControl.TabPages)
						if (page is FormTabPage) ResetFormTabPage((FormTabPage)page);
				}));
		}

		private bool _HledatRozpracovane()
		{
			return Parametry == null || !Parametry.Contains(HT_KEY_FIND_IN_PROCESS_DOCUMENTS)
				|| Convert.ToBoolean(Parametry[HT_KEY_FIND_IN_PROCESS_DOCUMENTS]);
		}

		/// <summary>
		/// Rozpracované doklady uživatele pro tuto funkci (a pozici, je-li zadaná): jeden se vezme,
		/// z více si uživatel vybere; 0 = žádný.
		/// </summary>
		private int _VyberRozpracovany()
		{
			if (_VyberRozpracovanychZrusen) return 0;
			UserDataParams udp = new UserDataParams("parametry");
			udp.AddParameter("userid", Cache.UserId);
			udp.AddParameter("sklad", Cache.Sklad);
			udp.AddParameter("funkce", Finfo.Funkce);
			if (!DokladWMSArgs.Umisteni1.IsNull)
				udp.AddParameter("umisteni1", DokladWMSArgs.Umisteni1.Value);
			Retrieve ret = new Retrieve("rozpracovano_view");
			foreach (DataColumn col in udp.Columns)
				ret.AddParameter(col.ColumnName, udp.Rows[0][col]);
			DataTable dt = ret.RetrieveDT();
			if (dt.Rows.Count == 0) return 0;
			if (dt.Rows.Count == 1) return Others.ConvertToInt(dt.Rows[0][0], 0);
			FSelect.Config cfg = new FSelect.Config("rozpracovano_view", FSelect.ButtonsEnum.OkStorno, udp, true, true, Message.GetMessage("Rozpracované doklady"));
			using (FSelect sel = new FSelect(cfg))
			{
				int doklad = sel.GetIntValue;
				_VyberRozpracovanychZrusen = doklad <= 0;
				return doklad;
			}
		}

		/// <summary>
		/// Spustí na serveru funkci nad dokladem WMS (realizace, storno).
		/// </summary>
		private bool _ZpracujDoklad(string funkce)
		{
			XMLRunArgs args = new XMLRunArgs();
			args.FunctionName = funkce;
			args.ClassID = Globals.TRIDA_DOKLAD_WMS;
			args.SubjectID.Add(DokladWMSArgs.DokladWMS);
			args.Parametry.Add("funkce", Finfo.Funkce.ToString());
			args.Parametry.Add("operator", Cache.UserId.ToString());
			XmlResult result;
			return XML.RunFunction(args, out result);
		}

		#endregion Doklad WMS

		#region Záložky

		/// <summary>
		/// Naplní záložku pojmenovaným dotazem "standardní funkce_TabSelectIndex" s parametry
		/// dokladu, funkce, skladu, uživatele a SqlParametry a obnoví ji. Záložka pro zadávání se
		/// jen zaměří.
		/// </summary>
		protected void RefreshTabPage(WmsTabPage page)
		{
			if (page == null) return;
			if (page is FormTabPage)
			{
				page.FocusToFirst();
				return;
			}
			XMLRunArgs args = new XMLRunArgs(22680, 22264);
			args.Parametry.Add("code", string.Format("{0}_{1}", (int)Finfo.StdFunkce, page.TabSelectIndex));
			args.Parametry.Add("funkce", Finfo.Funkce.ToString());
			args.Parametry.Add("sklad", Cache.Sklad.ToString());
			args.Parametry.Add("userid", Cache.UserId.ToString());
			if (DokladWMSArgs.DokladWMS > 0)
				args.Parametry.Add("wms_doklad", DokladWMSArgs.DokladWMS.ToString());
			if (!DokladWMSArgs.Umisteni1.IsNull)
				args.Parametry.Add("umisteni1", DokladWMSArgs.Umisteni1.Value.ToString());
			foreach (KeyValuePair<string, object> p in SqlParametry)
				args.Parametry[p.Key] = Convert.ToString(p.Value);
			page.SelectArgs = args;
			page.RefreshView();
		}

		protected void RefreshVisibleTabPage()
		{
			RefreshTabPage(TabControl.SelectedTab as WmsTabPage);
		}

		protected void VyberTabPage(TabPage page)
		{
			if (TabControl.SelectedTab == page)
				RefreshVisibleTabPage();
			else
				TabControl.SelectedTab = page;
		}

		protected virtual void TabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			RefreshVisibleTabPage();
		}

		/// <summary>
		/// Záložka s nasnímanými položkami dostane tlačítko Smazat (s výběrem více řádků, je-li
		/// vyber): označené položky dokladu WMS se smažou.
		/// </summary>
		protected void AddEntryButtons(GridTabPage page, bool vyber)
		{
			page.SelectMoreRows = vyber;
			WmsButton btn = new WmsButton(Message.GetMessage("Smazat"));
			btn.Click += delegate(object sender, EventArgs e) { _SmazPolozky(page); };
			page.AddButtons(btn);
		}

		private void _SmazPolozky(GridTabPage page)
		{
			try
			{
				List<int> polozky = page.SelectedValues;
				if (polozky.Count == 0 && page.CurrentValue > 0) polozky.Add(page.CurrentValue);
				if (polozky.Count > 0 && QuestionForm.Show(Message.AnoNe, 0, Message.GetMessage("Opravdu smazat označené položky?")) == 0)
				{
					foreach (int polozka in polozky)
						Globals.SmazPolozkuWMS(polozka);
				}
			}
			catch (Exception ex)
			{
				Globals.CatchEx(ex);
			}
			RefreshTabPage(page);
		}

		/// <summary>
		/// Načtený kód jde do záložky pro zadávání, je-li vybraná.
		/// </summary>
		protected override void OnRetrievedBarCode(object sender, BarCodeScanner.BarCodeReaderEventArgs e)
		{
			FormTabPage page = TabControl.SelectedTab as FormTabPage;
			if (page != null) page.ProcessBarCode(e.BarCode, e.CodeType);
		}

		/// <summary>
		/// Vyprázdní záložku pro zadávání a vytvoří její pole znovu.
		/// </summary>
		protected void ResetFormTabPage(FormTabPage page)
		{
			page.ClearView();
			CreatePageControls(page);
			page.FocusToFirst();
		}

		/// <summary>
		/// Uloží položku zadanou na záložce do dokladu WMS (třída položky WMS; opravovaná položka
		/// pod svým číslem) a připraví záložku na další. S kontrolovat se nejdřív ověří všechna pole;
		/// výrobní čísla zboží, které je sleduje, se zadají v FCreateVC s kontrolou stavu kontrola.
		/// </summary>
		protected void NewEntryCreate(FormTabPage page, bool kontrolovat, KontrolaStavuVC kontrola)
		{
			using (Base.Trace.TraceScope ts = Others.Trace.CreateScope("NewEntryCreate", this, Finfo.Nazev))
			{
				try
				{
					if (kontrolovat && !page.ValidateAll()) return;
					if (!DWMSExists) DohledejNeboZalozDokladWMS();

					Globals.PolozkaWMSArgs polozkaWMS = new Globals.PolozkaWMSArgs();
					if (!NewEntryParsePocet(page, page.MnozstviZMJ, polozkaWMS)) return;

					Record zaznam = new Record(Globals.TRIDA_POLOZKA_WMS, page.PolozkaWMS);
					_Atribut(zaznam, "wms_doklad", DokladWMSArgs.DokladWMS.ToString());
					_Atribut(zaznam, "funkce", Finfo.Funkce.ToString());
					_Atribut(zaznam, "typ", page.Typ);
					_Atribut(zaznam, "mnozstvi", page.MnozstviZMJ.ToString(System.Globalization.CultureInfo.InvariantCulture));
					foreach (WMSTextBoxesEnum key in Enum.GetValues(typeof(WMSTextBoxesEnum)))
					{
						RichBox rb = page.GetBox(key);
						if (rb == null || key == WMSTextBoxesEnum.zbozi) continue;
						if (rb.Subject > 0)
						{
							_Atribut(zaznam, key.ToString(), rb.Subject.ToString());
							_Atribut(zaznam, key + "_refer", rb.TextValue);
						}
						else
							_Atribut(zaznam, key.ToString(), rb.TextValue);
					}
					if (page.CisloObjektu > 0)
						_Atribut(zaznam, "zbozi", page.CisloObjektu.ToString());
					if (page.GetBox(WMSTextBoxesEnum.zbozi) != null)
						_Atribut(zaznam, "zbozi_refer", page.GetBox(WMSTextBoxesEnum.zbozi).TextValue);

					if (page.ZIA.SledovatVyrobniCislo == "A")
					{
						RichBox rbVc = page.GetBox(WMSTextBoxesEnum.vyrobni_cislo);
						using (FCreateVC f = new FCreateVC())
						{
							Globals.Rozpad rozpad = new Globals.Rozpad();
							f.InitDialog(page.MnozstviZMJ, rbVc == null ? string.Empty : rbVc.TextValue, rozpad, kontrola);
							DataTable vyrobniCisla, vyrobniCislaNavic;
							if (!NewEntryParseVc(page, page.Typ, f, out vyrobniCisla, out vyrobniCislaNavic)) return;
							_Atribut(zaznam, "vyrobni_cislo", _Spoj(vyrobniCisla));
							_Atribut(zaznam, "vyrobni_cislo_navic", _Spoj(vyrobniCislaNavic));
						}
					}

					XmlInsertUpdate zprava = new XmlInsertUpdate();
					zprava.Records.Add(zaznam);
					XmlResult vysledek = zprava.Process(XML.XC);
					if (vysledek.STATE == XmlResult.ResultState.FAIL)
						throw new FFunctionException(vysledek.Messages.message);

					ResetFormTabPage(page);
				}
				catch (Exception ex)
				{
					Globals.CatchEx(ex, ts);
				}
			}
		}

		/// <summary>
		/// Výrobní čísla zadaná v FCreateVC pro ukládanou položku; false položku neuloží.
		/// </summary>
		protected virtual bool NewEntryParseVc(FormTabPage tabSber, string typ, FCreateVC f, out DataTable vyrobniCisla, out DataTable vyrobniCislaNavic)
		{
			vyrobniCisla = f.VyrobniCislaDT;
			vyrobniCislaNavic = new DataTable("serialNumbers");
			vyrobniCislaNavic.Columns.Add("serial_number", typeof(string));
			foreach (string vc in f.VyrobniCislaNavic)
				vyrobniCislaNavic.Rows.Add(vc);
			return true;
		}

		/// <summary>
		/// Množství ukládané položky (v základní MJ), se zbožím kladné; false položku neuloží.
		/// </summary>
		protected virtual bool NewEntryParsePocet(FormTabPage tabSber, decimal mnozstviZMJ, Globals.PolozkaWMSArgs polozkaWMS)
		{
			if (tabSber.CisloObjektu > 0 && mnozstviZMJ <= 0)
				throw new FFunctionException("Množství musí být větší než 0.");
			return true;
		}

		private static void _Atribut(Record zaznam, string nazev, string hodnota)
		{
			if (!string.IsNullOrEmpty(hodnota))
				zaznam.Attributes.Add(new XmlCommunicator.Attribute(nazev, hodnota, false));
		}

		private static string _Spoj(DataTable vyrobniCisla)
		{
			List<string> seznam = new List<string>();
			foreach (DataRow r in vyrobniCisla.Rows)
				seznam.Add(r["serial_number"].ToString());
			return string.Join("\r\n", seznam.ToArray());
		}

		#endregion Záložky
	}
}
