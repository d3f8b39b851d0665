/*
 * Adapts the FSber entry form: it decides which entry boxes to show, lock or pre-fill, using
 * Params settings, the header values in DokladWMSArgs and the item settings in sender.ZIA. When
 * the document has a source (DokladSPodkladem) and TabSber holds no item yet, opening TabSber or
 * building its controls first tries to load the current TabRozdil row through
 * TabSber.NactiPolozkuWMSkUlozeni. A double-click or Enter on TabRozdil runs the same load. During
 * each load the shared _DefaultMode flag is true, so ShowTextBox only clears box texts and skips
 * its per-key rules. CreateNewWmsDocument picks the source document or documents and, if
 * configured, a target position before it writes the header.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using Base;
using BarCodeScanner;

namespace WMS
{
    internal class F22002 : FSber
    {
        #region Constructors

        public F22002(FFunction.FunctionInfo fi, Hashtable ht)
            : base(fi, ht)
        {
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Adds three handlers after the base setup: sarze validation, auto-confirm when BtnOK gets
        /// focus, and loading a row picked in TabRozdil.
        /// </summary>
        protected override void AddControls()
        {
            base.AddControls();
            TabSber.ValidatingRichBoxBefore += new FormTabPage.ValidatingEvent(ValidatingRichBoxBefore);
            BtnOK.GotFocus += new EventHandler(_BtnOK_GotFocus);
            TabRozdil.DoubleClickEnterKeyDownEvent += new GridTabPage.DoubleClickEnterKeyDownEventHandler(_TabRozdil_DoubleClickEnterKeyDownEvent);
        }
        /// <summary>
        /// For TabSber, the base tab handling runs only when _NactiDalsiPolozku loaded no row; any
        /// other tab goes straight to the base.
        /// </summary>
        protected override void TabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (TabControl.TabPages[TabControl.SelectedIndex] == TabSber)
            {
                if (!_NactiDalsiPolozku())
                    base.TabControl_SelectedIndexChanged(sender, e);
            }
            else
            {
                base.TabControl_SelectedIndexChanged(sender, e);
            }
        }
        /// <summary>
        /// <para>Slouží k manipulaci nad textboxy na účtenkách zadávaných technikou PDA.</para>
        /// <para>Dle asynchroního formulářového eventu řeší nastavení hodoty parametru Proceed</para>
        /// <para>argumentu e, vyvolané asynchroním formulářovým eventem Validating, který 
        /// propaguje validité vstupu do určitého RichBoxu.</para>
        /// </summary>
        /// <param name="sender">
        /// <para>Objekt volající tuto událost</para>
        /// </param>
        /// <param name="e">
        /// <para>Argumenty předané do této události.</para>
        /// <para>Obsahuje FFunction.WMSTextBoxesEnum textbox, kterého se událost týká. TextBoxEditMode
        /// zadávaného RichBoxu.</para>
        /// </param>
        protected virtual void ValidatingRichBoxBefore(FormTabPage sender, ref FormTabPage.ValidatingEventArgs e)
        {
            // Only sarze is checked; for every other key Proceed keeps the value it arrived with.
            switch (e.Key)
            {
                case FFunction.WMSTextBoxesEnum.sarze:
                    // With zakladat_vc set to "A", validation of the sarze box is stopped by
                    // setting Proceed to false.
                    if (Params.GetStringValue("zakladat_vc", "N") == "A")
                        e.Proceed = false;
                    break;
            }
        }
        /// <summary>
        /// Replaces the base logic without calling it; every key except umisteni1 keeps its
        /// incoming ShowCheckBox value.
        /// </summary>
        protected override void ShowCheckBox(object sender, ref FormTabPage.ShowCheckBoxEventArgs e)
        {
            //Umisteni odebrani zobrazit vždy
            switch (e.Key)
            {
                case FFunction.WMSTextBoxesEnum.umisteni1:
                    e.ShowCheckBox = true;
                    break;
            }
        }
        protected override void ShowTextBox(FormTabPage sender, ref FormTabPage.ShowTextBoxEventArgs e)
        {
            // LoadDefaults runs for every key before the rules below, so the rules work on top of
            // its EditMode.
            LoadDefaults(sender, e.Key, ref e.EditMode);
            // While a row is being loaded, each box's text is emptied and ShowBox is left as it
            // came in.
            if (_DefaultMode)
                e.EditMode.EditText = string.Empty;
            else
            {
                switch (e.Key)
                {
                    case FFunction.WMSTextBoxesEnum.umisteni1:
                        // Any zbozi_jako_prvni value other than "A" shows the box. Then
                        // pouze_kontrola "A" hides it and skips the later branches. Example:
                        // zbozi_jako_prvni "N", pouze_kontrola "N", header Umisteni1 0 and
                        // ZIA.UmisteniDef 5 leave the box shown; with KontrolaPozice false it gets
                        // Protekovany only if ZIA.Umisteni1 > 0.
                        if (Params.GetStringValue("zbozi_jako_prvni", "A") != "A")
                            e.ShowBox = true;
                        if (Params.GetStringValue("pouze_kontrola", "N") == "A")
                            e.ShowBox = false;
                        else if ((!DokladWMSArgs.Umisteni1.IsNull) && (DokladWMSArgs.Umisteni1.Value > 0))
                        {
                            // A header position overrides the item's own one, and the box is
                            // locked to it.
                            e.EditMode.ReadOnly = true;
                            e.EditMode.DefaultText = DokladWMSArgs.Umisteni1Refer;
                            e.EditMode.DefaultSubject = DokladWMSArgs.Umisteni1.Value;
                        }
                        else if (sender.ZIA.UmisteniDef > 0)
                        {
                            if (KontrolaPozice)
                                e.EditMode.Potvrzovany = true;
                            else
                                e.EditMode.Protekovany = sender.ZIA.Umisteni1 > 0;
                        }
                        break;
                    case FFunction.WMSTextBoxesEnum.umisteni2:
                        // umisteni2 appears only when the header already has a value, and it is
                        // always read-only.
                        if ((!DokladWMSArgs.Umisteni2.IsNull) && (DokladWMSArgs.Umisteni2.Value > 0))
                        {
                            e.ShowBox = true;
                            e.EditMode.ReadOnly = true;
                            e.EditMode.DefaultText = DokladWMSArgs.Umisteni2Refer;
                            e.EditMode.DefaultSubject = DokladWMSArgs.Umisteni2.Value;
                        }
                        break;
                    case FFunction.WMSTextBoxesEnum.sarze:
                        // Any value other than "N", including an empty one, shows the box.
                        if (sender.ZIA.SledovatVyrobniSarzi != "N")
                            e.ShowBox = true;
                        break;
                    case FFunction.WMSTextBoxesEnum.vyrobni_cislo:
                        if (sender.ZIA.SledovatVyrobniCislo != "N")
                            e.ShowBox = true;
                        // Check-only mode hides the box unless kontrola_vc is "A", even when the
                        // item tracks the number.
                        if (Params.GetStringValue("pouze_kontrola", "N") == "A" &&
                            Params.GetStringValue("kontrola_vc", "N") == "N")
                            e.ShowBox = false;
                        break;
                    case FFunction.WMSTextBoxesEnum.utvar:
                        // utvar, nakladovy_okruh and obchodni_pripad follow the same rule: a
                        // header value above zero locks and pre-fills the box, and otherwise the
                        // setting "P" shows an editable box.
                        if ((!DokladWMSArgs.Utvar.IsNull) && (DokladWMSArgs.Utvar.Value > 0))
                        {
                            e.ShowBox = true;
                            e.EditMode.ReadOnly = true;
                            e.EditMode.DefaultSubject = DokladWMSArgs.Utvar.Value;
                            e.EditMode.DefaultText = DokladWMSArgs.UtvarRefer;
                        }
                        else if (EvidovatUtvar == "P")
                            e.ShowBox = true;
                        break;
                    case FFunction.WMSTextBoxesEnum.nakladovy_okruh:
                        if ((!DokladWMSArgs.NakladovyOkruh.IsNull) && (DokladWMSArgs.NakladovyOkruh.Value > 0))
                        {
                            e.ShowBox = true;
                            e.EditMode.ReadOnly = true;
                            e.EditMode.DefaultSubject = DokladWMSArgs.NakladovyOkruh.Value;
                            e.EditMode.DefaultText = DokladWMSArgs.NakladovyOkruhRefer;
                        }
                        else if (EvidovatNakladovyOkruh == "P")
                            e.ShowBox = true;
                        break;
                    case FFunction.WMSTextBoxesEnum.obchodni_pripad:
                        if ((!DokladWMSArgs.Zakazka.IsNull) && (DokladWMSArgs.Zakazka.Value > 0))
                        {
                            e.ShowBox = true;
                            e.EditMode.ReadOnly = true;
                            e.EditMode.DefaultSubject = DokladWMSArgs.Zakazka.Value;
                            e.EditMode.DefaultText = DokladWMSArgs.ZakazkaRefer;
                        }
                        else if (EvidovatZakazku == "P")
                            e.ShowBox = true;
                        // Reads the flag from TabSber rather than sender and shows the box even
                        // after the branches above have run.
                        if (TabSber.ZIA.PovinnaZakazka == "A") 
                            e.ShowBox = true;
                        break;
                    case FFunction.WMSTextBoxesEnum.vyrobni_prikaz:
                        // With rozdelovatVP "B", the first entry of VyrobniPrikazy is locked in.
                        // "C" shows an empty editable box. Any other value, or "B" with a null or
                        // empty list, leaves ShowBox unchanged.
                        var param = Params.GetStringValue("rozdelovatVP", "N");
                        if ((param == "B") && (DokladWMSArgs.VyrobniPrikazy != null) &&(DokladWMSArgs.VyrobniPrikazy.Count > 0))
                        {
                            e.ShowBox = true;
                            e.EditMode.ReadOnly = true;
                            e.EditMode.DefaultSubject = DokladWMSArgs.VyrobniPrikazy[0].Value;
                            e.EditMode.DefaultText = DokladWMSArgs.VyrobniPrikazy.Reference(e.EditMode.DefaultSubject);
                        } else if (param == "C")
                        {
                            e.ShowBox = true;
                        }
                        break;
                    case FFunction.WMSTextBoxesEnum.operace_vp:
                        param = Params.GetStringValue("rozdelovatVP", "N");
                        // Same pattern as vyrobni_prikaz, with the codes "E" and "F" and the
                        // Operace_VP list.
                        if ((param == "E") && (DokladWMSArgs.Operace_VP != null) && (DokladWMSArgs.Operace_VP.Count > 0))
                        {
                            e.ShowBox = true;
                            e.EditMode.ReadOnly = true;
                            e.EditMode.DefaultSubject = DokladWMSArgs.Operace_VP[0].Value;
                            e.EditMode.DefaultText = DokladWMSArgs.Operace_VP.Reference(DokladWMSArgs.Operace_VP[0]);
                        }
                        else if (param == "F")
                        {
                            e.ShowBox = true;
                        }
                        break;
                    // These keys get no extra rule and keep what LoadDefaults and the caller set.
                    case FFunction.WMSTextBoxesEnum.zbozi:
                    case FFunction.WMSTextBoxesEnum.note:
                    case FFunction.WMSTextBoxesEnum.merna_jednotka:
                    case FFunction.WMSTextBoxesEnum.cena_jedn:
                    case FFunction.WMSTextBoxesEnum.varianta:
                    case FFunction.WMSTextBoxesEnum.podklad:
                        break;
                }
            }
        }

        private void _TabRozdil_DoubleClickEnterKeyDownEvent(GridTabPage sender, int value)
        {
            // _DefaultMode stays true until the tab switch is done. The finally block clears it
            // even if loading throws.
            try
            {
                _DefaultMode = true;
                // Values of zero or less are ignored. The form moves to TabSber only when the load
                // reports success.
                if ((value > 0) && TabSber.NactiPolozkuWMSkUlozeni(value, DokladWMSArgs.DokladWMS,
                    GetParamMJ(DokladSPodkladem ? Globals.TypMerneJednotky.Camo : Globals.TypMerneJednotky.Zbozi), Finfo.Funkce))
                    VyberTabPage(TabSber);
            }
            finally
            {
                _DefaultMode = false;
            }
        }

        void _BtnOK_GotFocus(object sender, EventArgs e)
        {
            // AutoConfirmEnabled is false while NewEntryCreate runs, so any GotFocus raised in
            // that time skips this block. The finally block turns it back on after an exception.
            if (Params.GetStringValue("auto_confirm", "N") == "A" && AutoConfirmEnabled)
            {
                try
                {
                    AutoConfirmEnabled = false;
                    Globals.Beep();
                    NewEntryCreate(TabSber, false, FFunction.KontrolaStavuVC.BezKontroly);
                }
                finally
                {
                    AutoConfirmEnabled = true;
                }
            }
        }
        #endregion Methods

        #region Virtual methods

        /// <summary>
        /// Comes from the PAR_PODKLAD parameter, with 211 as the default. VyberPodkladu and
        /// CreateNewWmsDocument branch on this value.
        /// </summary>
        protected override int PodkladClassNumber { get { return Params.GetInt32Value(PAR_PODKLAD, 211); } }
        protected override string GetTypPolozky()
        {
            return "O";
        }

        protected override Globals.TypMerneJednotky GetTypMerneJednotky()
        {
            // Uses the same unit rule as both row loads: Camo for a document with a source, Zbozi
            // otherwise.
            return GetParamMJ(DokladSPodkladem ? Globals.TypMerneJednotky.Camo : Globals.TypMerneJednotky.Zbozi);
        }
        protected override void CreatePageControls(FormTabPage tabPage)
        {
            // The base builds the tab's controls only when no TabRozdil row was loaded into it.
            if (!_NactiDalsiPolozku())
            {
                base.CreatePageControls(tabPage);
            }
        }

        protected override void SetShortCutParams(FFunction.FunctionInfo fi, ref Hashtable par)
        {
            switch (fi.StdFunkce)
            {
                case WMSFunkce.PresunRucni:
                    // Hashtable.Add throws ArgumentException if HT_KEY_REFERENCE is already in
                    // par. The base is not called for this function.
                    par.Add(HT_KEY_REFERENCE, string.Empty);
                    break;
                default:
                    base.SetShortCutParams(fi, ref par);
                    break;
            }
        }

        /// <summary>
        /// The steps run in order: an optional warehouse change, source selection, an optional
        /// target position, then copying utvar and zakazka. Only after that is the header inserted
        /// or updated, and the new id returned.
        /// </summary>
        protected override int CreateNewWmsDocument(Globals.DokladWMSArgs dokladArgs)
        {
            // The warehouse is changed only when no source class is configured (value 0) and all
            // warehouses are allowed.
            if (PodkladClassNumber == 0 && BratVsechnySklady)
            {
                ZmenaSkladu(dokladArgs);
            }

            VyberPodkladu(dokladArgs);

            // In picking mode without an implicit target position, the user must choose one. A
            // value of zero or less throws and stops creation before anything is written.
            if (Params.GetStringValue("vychystani", "N") == "A" &&
                Params.GetStringValue("implicitni_cilova_pozice", "N") == "N")
            {
                // If kontrola_cilove_pozice is not set, it counts as "A", so the chosen position
                // is checked.
                bool kontrola = Params.GetStringValue("kontrola_cilove_pozice", "A") == "A";

                int vydejova_pozice = Globals.VyberVydejovePozice(kontrola);
                if (vydejova_pozice > 0)
                    dokladArgs.Umisteni2 = vydejova_pozice;
                else
                    throw new FFunction.FFunctionException("Výdejová pozice musí být zadána!");
            }

            UtvarZakazka2DokladWMS(dokladArgs);
            return Globals.InsertUpdateDokladWMS(dokladArgs);
        }

        protected virtual void VyberPodkladu(Globals.DokladWMSArgs dokladArgs)
        {
            // Example: with the default 211, one source is attached, and with BratVsechnySklady
            // the warehouse follows that source. 1189, 0 and any other unlisted value go to
            // RozdelovatMeziVyrobniPrikazy.
            switch (PodkladClassNumber)
            {
                case 1188:
                case 1190:
                case 212:
                case 214:
                    VyberPodklady2DokladWMS(ref dokladArgs);
                    break;
                case -214:
                case 211:
                case 479:
                    VyberPodklad2DokladWMS(ref dokladArgs);
                    if (BratVsechnySklady)
                        ZmenaSkladuPodlePodkladu((int)dokladArgs.Podklad);
                    break;
                case 1189:
                default:
                    RozdelovatMeziVyrobniPrikazy(ref dokladArgs);
                    break;
            }
        }

        protected override void SetFormTitle()
        {
            // Example: PodkladRefer "A1" and ExpedicePodklad "E2" give the title "(A1,E2) " plus
            // the function name. If both are empty, the title is left unchanged and the base is
            // not called.
            if (DokladSPodkladem)
            {
                string referenceDokladu = DokladWMSArgs.PodkladRefer;
                if (!String.IsNullOrEmpty(DokladWMSArgs.ExpedicePodklad))
                    referenceDokladu += "," + DokladWMSArgs.ExpedicePodklad;
                if (!string.IsNullOrEmpty(referenceDokladu))
                    Text = "(" + referenceDokladu + ") " + Finfo.Nazev;
            }
            else
                base.SetFormTitle();
        }

        protected void ResetFormToNewDWMS(int dokladWMS)
        {
            // The new document is created before the reset, so the reset works on the new
            // document.
            ZalozDokladWMS(dokladWMS);
            ResetCelehoFormulare();
        }

        #endregion Virtual methods

        #region Private methods

        private bool _NactiDalsiPolozku()
        {
            bool setEntryDone = false;
            // Runs only for a document with a source while TabSber holds no object or item.
            // Otherwise it returns false and the caller sets up the tab.
            if (DokladSPodkladem && TabSber.CisloObjektu == 0 && TabSber.PolozkaWMS == 0)
            {
                // After the refresh and the focus move, CurrentValue reads the first row of the
                // current list. A value of zero or less skips the load.
                RefreshTabPage(TabRozdil);
                TabRozdil.FocusToFirst();
                int value = TabRozdil.CurrentValue;
                if (value > 0)
                {
                    try
                    {
                        _DefaultMode = true;
                        // Set only when the load finds the line; otherwise the caller prepares
                        // the tab itself.
                        setEntryDone = TabSber.NactiPolozkuWMSkUlozeni(value, DokladWMSArgs.DokladWMS,
                            GetParamMJ(DokladSPodkladem?Globals.TypMerneJednotky.Camo:Globals.TypMerneJednotky.Zbozi), Finfo.Funkce);
                    }
                    finally
                    {
                        _DefaultMode = false;
                    }
                }

            }
            return setEntryDone;
        }
        #endregion Private methods

        #region Fields
        /// <summary>
        /// Set only inside the try blocks of the two row loads, where it makes ShowTextBox clear
        /// boxes instead of applying its rules.
        /// </summary>
        private bool _DefaultMode = false;
        #endregion Fields
    }
}
