using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Windows.Forms;
using Base;
using Message = Base.Message;

namespace WMS
{
	/// <summary>
	/// Funkce sběru položek dokladu WMS (podklady, pozice, zboží, množství, výrobní čísla).
	/// Záložky: Sběr (zadání položky, OK ji uloží), Nasnímané (uložené položky dokladu, Enter je
	/// načte k opravě) a Rozdíl (co z podkladu zbývá vydat).
	/// </summary>
	public class FSber : FFunction
	{
		public FSber(FunctionInfo fi, Hashtable ht) : base(fi, ht) { }

		protected FormTabPage TabSber;
		protected GridTabPage TabNasnimane;
		protected GridTabPage TabRozdil;
		protected WmsButton BtnOK;
		/// <summary>OK se smí potvrdit samo (auto_confirm); vypíná se po dobu ukládání</summary>
		protected bool AutoConfirmEnabled = true;

		/// <summary>Doklad WMS má podkladový doklad (položky se berou z rozdílu)</summary>
		protected bool DokladSPodkladem
		{
			get
			{
				return (!DokladWMSArgs.Podklad.IsNull && DokladWMSArgs.Podklad.Value > 0) || DokladWMSArgs.PodkladoveDoklady.Count > 0;
			}
		}

		/// <summary>Výchozí pozici zboží je nutné potvrdit načtením (parametr kontrola_pozice)</summary>
		protected bool KontrolaPozice { get { return Params.GetStringValue("kontrola_pozice", "N") == "A"; } }
		/// <summary>Evidence útvaru, nákladového okruhu a zakázky: N ne, P na položce, H z hlavičky dokladu</summary>
		protected string EvidovatUtvar { get { return Params.GetStringValue("evidovat_utvar", "N"); } }
		protected string EvidovatNakladovyOkruh { get { return Params.GetStringValue("evidovat_nakladovy_okruh", "N"); } }
		protected string EvidovatZakazku { get { return Params.GetStringValue("evidovat_zakazku", "N"); } }

		#region Záložky

		protected override void AddControls()
		{
			base.AddControls();
			SuspendLayout();
			BtnOK = new WmsButton("OK");
			BtnOK.Dock = DockStyle.Bottom;
			BtnOK.Click += new EventHandler(BtnOK_Click);

			TabSber = new FormTabPage(Message.GetMessage("Sběr"), this, GetTypPolozky());
			TabSber.ShowTextBox += new FormTabPage.OnShowTextBox(ShowTextBox);
			TabSber.ShowCheckBox += new FormTabPage.OnShowCheckBox(ShowCheckBox);
			TabSber.ProcessBarCodeZbozi += new FormTabPage.OnProcessBarCodeZbozi(_TabSber_ProcessBarCodeZbozi);
			TabSber.Controls.Add(BtnOK);
			TabControl.TabPages.Add(TabSber);

			TabNasnimane = new GridTabPage(Message.GetMessage("Nasnímané"), 1);
			TabNasnimane.DoubleClickEnterKeyDownEvent += new GridTabPage.DoubleClickEnterKeyDownEventHandler(_TabNasnimane_DoubleClickEnterKeyDownEvent);
			AddEntryButtons(TabNasnimane, true);
			TabControl.TabPages.Add(TabNasnimane);

			TabRozdil = new GridTabPage(Message.GetMessage("Rozdíl"), 2);
			TabControl.TabPages.Add(TabRozdil);
			ResumeLayout(false);
		}

		private void _TabSber_ProcessBarCodeZbozi(FormTabPage sender, ref FormTabPage.ProcessBarCodeZboziEventArgs e)
		{
			sender.CisloObjektu = 0;
			sender.ResetPolozkyWMS();
			sender.SmazDimenze();
			// s podkladem lze zadat jen zboží, které z podkladu zbývá
			sender.GetZboziInfo(ref e.Zbozi, e.Zdroj, GetTypMerneJednotky(), DokladSPodkladem, DokladWMSArgs.DokladWMS, Finfo.Funkce);
			sender.VykresliDimenze();
		}

		private void _TabNasnimane_DoubleClickEnterKeyDownEvent(GridTabPage sender, int value)
		{
			try
			{
				TabSber.NactiPolozkuWMSkEditaci(value, Finfo.Funkce);
				VyberTabPage(TabSber);
			}
			catch (Exception ex)
			{
				Globals.CatchEx(ex);
			}
		}

		#endregion Záložky

		#region Doklad WMS

		/// <summary>
		/// Všechny položky podkladu jsou vydány (dotaz JeVseVydanoCode); bez podkladu vždy.
		/// </summary>
		protected bool JeVseVydano()
		{
			if (!DokladSPodkladem)
				return true;
			Retrieve ret = new Retrieve(JeVseVydanoCode());
			ret.AddParameter("wms_doklad", DokladWMSArgs.DokladWMS);
			ret.AddParameter("funkceWMS", Finfo.Funkce);
			DataTable dt = ret.RetrieveDT();
			return dt.Rows.Count > 0 && Others.ConvertToInt(dt.Rows[0][0], 0) != 0;
		}

		protected override bool RealizeCheck()
		{
			// Asks only when items are still unissued. The first answer (index 0) confirms
			// finishing; any other answer cancels.
			if (!JeVseVydano())
				if (QuestionForm.Show(Base.Message.AnoNe, 0, Base.Message.GetMessage("Nalezen rozdíl mezi načtenými položkami a položkami dokladu!") + " " +
						Base.Message.GetMessage("Opravdu ukončit {0}?", Finfo.Nazev)) != 0)
					return false;
			return true;
		}

		/// <summary>
		/// Výběr skladu dokladu (při braní ze všech skladů): změní aktuální sklad.
		/// </summary>
		protected void ZmenaSkladu(Globals.DokladWMSArgs args)
		{
			FSelect.Config cfg = new FSelect.Config("select_skladu", FSelect.ButtonsEnum.OkStorno, true, true, Message.GetMessage("Výběr skladu"));
			using (FSelect sel = new FSelect(cfg))
			{
				int sklad = sel.GetIntValue;
				if (sklad <= 0)
					throw new FFunctionException("Nebyl vybrán sklad.");
				FModul.ZmenaSkladu(sklad, sel.SelectedRow == null ? "" : sel.SelectedRow[1].ToString());
				args.SkladRefer = Cache.SkladRefer;
			}
		}

		/// <summary>
		/// Útvar, nákladový okruh a zakázka podkladového dokladu do hlavičky dokladu WMS.
		/// </summary>
		protected void UtvarZakazka2DokladWMS(Globals.DokladWMSArgs args)
		{
			if (args.Podklad.IsNull)
				return;
			Retrieve ret = new Retrieve(PAR_PODKLAD);
			ret.AddParameter("id", args.Podklad.Value);
			DataTable dt = ret.RetrieveDT();
			if (dt.Rows.Count == 0)
				return;
			DataRow r = dt.Rows[0];
			if (args.Utvar.IsNull && Datastore.GetItemInt32(r, "utvar", 0) > 0)
			{
				args.Utvar = Datastore.GetItemInt32(r, "utvar", 0);
				args.UtvarRefer = Datastore.GetItemString(r, "utvar_refer", "");
			}
			if (args.NakladovyOkruh.IsNull && Datastore.GetItemInt32(r, "nakladovy_okruh", 0) > 0)
			{
				args.NakladovyOkruh = Datastore.GetItemInt32(r, "nakladovy_okruh", 0);
				args.NakladovyOkruhRefer = Datastore.GetItemString(r, "nakladovy_okruh_refer", "");
			}
			if (args.Zakazka.IsNull && Datastore.GetItemInt32(r, "zakazka", 0) > 0)
			{
				args.Zakazka = Datastore.GetItemInt32(r, "zakazka", 0);
				args.ZakazkaRefer = Datastore.GetItemString(r, "zakazka_refer", "");
			}
		}

		/// <summary>
		/// Výběr více podkladových dokladů třídy PodkladClassNumber.
		/// </summary>
		protected void VyberPodklady2DokladWMS(ref Globals.DokladWMSArgs args)
		{
			List<SqlInt32> doklady = _VyberVice(PAR_PODKLAD);
			if (doklady.Count == 0)
				throw new FFunctionException("Nebyl vybrán žádný podkladový doklad.");
			args.PodkladoveDoklady.AddRelations(doklady);
			args.Podklad = doklady[0];
		}

		/// <summary>
		/// Jeden podkladový doklad: předaný v parametrech funkce, jinak vybraný uživatelem.
		/// </summary>
		protected void VyberPodklad2DokladWMS(ref Globals.DokladWMSArgs args)
		{
			int podklad = 0;
			string refer = String.Empty;
			if (Parametry != null && Parametry.Contains(HT_KEY_PODKLAD))
			{
				podklad = Others.ConvertToInt(Parametry[HT_KEY_PODKLAD], 0);
				refer = Convert.ToString(Parametry[HT_KEY_PODKLAD_REFER]);
			}
			if (podklad <= 0)
				podklad = Globals.VyberDokladu(PAR_PODKLAD, new UserDataParams(Finfo.Funkce, PodkladClassNumber), this, out refer);
			if (podklad <= 0)
				throw new FFunctionException("Nebyl vybrán podkladový doklad.");
			args.Podklad = podklad;
			args.PodkladRefer = refer;
			args.PodkladoveDoklady.AddRelation(podklad, refer);
		}

		/// <summary>
		/// Rozdělování mezi výrobní příkazy podle parametru rozdelovatVP: B výběr výrobních příkazů,
		/// E výběr operací (C a F zadávají příkaz nebo operaci až na položce).
		/// </summary>
		protected void RozdelovatMeziVyrobniPrikazy(ref Globals.DokladWMSArgs args)
		{
			switch (Params.GetStringValue("rozdelovatVP", "N"))
			{
				case "B":
					args.VyrobniPrikazy.AddRelations(_VyberVice("vyrobni_prikazy"));
					if (args.VyrobniPrikazy.Count == 0)
						throw new FFunctionException("Nebyl vybrán žádný výrobní příkaz.");
					break;
				case "E":
					args.Operace_VP.AddRelations(_VyberVice("operace_vp"));
					if (args.Operace_VP.Count == 0)
						throw new FFunctionException("Nebyla vybrána žádná operace.");
					break;
			}
		}

		private List<SqlInt32> _VyberVice(string nabidka)
		{
			FMultiSelect.FCreateConfig cfg = new FMultiSelect.FCreateConfig(Finfo, nabidka);
			cfg.ConfigXmlRun.UserDataParams.AddParameter(PAR_TRIDA, PodkladClassNumber);
			List<SqlInt32> vybrane = new List<SqlInt32>();
			using (FMultiSelect f = new FMultiSelect(cfg))
				foreach (object o in f.GetDocuments())
					vybrane.Add(Convert.ToInt32(o));
			return vybrane;
		}

		/// <summary>
		/// Nastaví formulář na doklad WMS (0 = dohledat rozpracovaný nebo založit nový).
		/// </summary>
		protected void ZalozDokladWMS(int doklad)
		{
			if (doklad <= 0)
			{
				DokladWMSArgs = new Globals.DokladWMSArgs();
				DWMSExists = false;
				DohledejNeboZalozDokladWMS();
				return;
			}
			DokladWMSArgs = new Globals.DokladWMSArgs();
			DokladWMSArgs.DokladWMS = doklad;
			DokladWMSArgs.FunkceWMS = Finfo.Funkce;
			DokladWMSArgs.Refresh();
			DWMSExists = true;
			SetFormTitle();
		}

		/// <summary>
		/// Vyprázdní celý formulář: zadání položky, přehledy, a vybere záložku Sběr.
		/// </summary>
		protected void ResetCelehoFormulare()
		{
			ResetFormTabPage(TabSber);
			TabNasnimane.ClearView();
			TabRozdil.ClearView();
			VyberTabPage(TabSber);
		}

		#endregion Doklad WMS

		#region Položka

		/// <summary>
		/// Typ kontroly stavu výrobních čísel z parametru kontrola_stavu_vc (0 bez kontroly,
		/// 1 při zadání, 2 po načtení všech).
		/// </summary>
		private KontrolaStavuVC _KontrolaStavuVC
		{
			get { return (KontrolaStavuVC)Params.GetInt32Value("kontrola_stavu_vc", 0); }
		}

		/// <summary>
		/// Výrobní čísla bez kontrol sběru (FFunction): pro potomky, které kontroly FSber nechtějí.
		/// </summary>
		protected bool BaseNewEntryParseVc(FormTabPage tabSber, string typ, FCreateVC f, out DataTable vyrobniCisla, out DataTable vyrobniCislaNavic)
		{
			return base.NewEntryParseVc(tabSber, typ, f, out vyrobniCisla, out vyrobniCislaNavic);
		}

		/// <summary>
		/// Množství bez kontroly proti podkladu (FFunction): pro potomky, které ji nechtějí.
		/// </summary>
		protected bool BaseNewEntryParsePocet(FormTabPage tabSber, decimal mnozstviZMJ, Globals.PolozkaWMSArgs polozkaWMS)
		{
			return base.NewEntryParsePocet(tabSber, mnozstviZMJ, polozkaWMS);
		}

		protected virtual void ShowTextBox(FormTabPage sender, ref FormTabPage.ShowTextBoxEventArgs e)
		{
			LoadDefaults(sender, e.Key, ref e.EditMode);
		}

		protected virtual void ShowCheckBox(object sender, ref FormTabPage.ShowCheckBoxEventArgs e)
		{
		}

		/// <summary>Typ položky dokladu WMS: O výdej</summary>
		protected virtual string GetTypPolozky()
		{
			return "O";
		}

		protected virtual Globals.TypMerneJednotky GetTypMerneJednotky()
		{
			return GetParamMJ(Globals.TypMerneJednotky.Zbozi);
		}

		/// <summary>
		/// Výdej nesmí obsahovat výrobní čísla, která nejsou stavem ani evidována navíc.
		/// </summary>
		protected override bool NewEntryParseVc(FormTabPage tabSber, string typ, FCreateVC f, out DataTable vyrobniCisla, out DataTable vyrobniCislaNavic)
		{
			if (!BaseNewEntryParseVc(tabSber, typ, f, out vyrobniCisla, out vyrobniCislaNavic))
				return false;
			if (typ == "O" && f.VyrobniCislaNavicNeevidovane.Count > 0)
				throw new FFunctionException("Výrobní čísla {0} nejsou stavem.", String.Join(", ", f.VyrobniCislaNavicNeevidovane.ToArray()));
			return true;
		}

		/// <summary>
		/// S kontrolou množství nesmí položka překročit, co ze zboží na podkladu zbývá.
		/// </summary>
		protected override bool NewEntryParsePocet(FormTabPage tabSber, decimal mnozstviZMJ, Globals.PolozkaWMSArgs polozkaWMS)
		{
			if (!BaseNewEntryParsePocet(tabSber, mnozstviZMJ, polozkaWMS))
				return false;
			if (KontrolovatMnozstvi && tabSber.CisloObjektu > 0)
			{
				Retrieve ret = new Retrieve("wms_rozdil");
				ret.AddParameter("wms_doklad", DokladWMSArgs.DokladWMS);
				ret.AddParameter("funkceWMS", Finfo.Funkce);
				ret.AddParameter("zbozi", tabSber.CisloObjektu);
				ret.AddParameter("bez_polozky", tabSber.PolozkaWMS);
				decimal zbyva = 0m;
				foreach (DataRow r in ret.RetrieveDT().Rows)
					if (Datastore.GetItemInt32(r, "zbozi", 0) == tabSber.CisloObjektu)
						zbyva += Datastore.GetItemDecimal(r, "zbyva", 0m);
				if (mnozstviZMJ > zbyva)
					throw new FFunctionException("Množství {0} je větší než zbývající množství {1}.", mnozstviZMJ.ToString("0.####"), zbyva.ToString("0.####"));
			}
			return true;
		}

		/// <summary>
		/// Množství se kontroluje proti podkladu (parametr kontrola_mnozstvi, výchozí A).
		/// </summary>
		protected virtual bool KontrolovatMnozstvi
		{
			get { return DokladSPodkladem && Params.GetStringValue("kontrola_mnozstvi", "A") == "A"; }
		}

		/// <summary>Dotaz, zda je vše z podkladu vydáno (buňka [0][0] nenulová = ano)</summary>
		protected virtual string JeVseVydanoCode()
		{
			return "je_vydano";
		}

		/// <summary>
		/// OK uloží zadanou položku s kontrolou stavu výrobních čísel podle parametru funkce.
		/// </summary>
		protected virtual void BtnOK_Click(object sender, EventArgs e)
		{
			NewEntryCreate(TabSber, true, _KontrolaStavuVC);
		}

		#endregion Položka
	}
}
