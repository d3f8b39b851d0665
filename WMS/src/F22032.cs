/*
 * Two function classes are defined here. F22032 builds three tabs: an info page with a button that
 * creates a new shipment, a document grid, and a shipment grid with a label-print button. When a
 * new WMS document is created, the user may first choose a transport kind and then pick base
 * documents in a multi-select dialog. In that dialog, _MasterDocument holds the template ("vzor")
 * id: the first document added becomes the template and the selector's filter, and an existing
 * document's template cannot be removed. _Nova_Zasilka creates a shipment via
 * Globals.VytvorNovouZasilku, links it as a subordinate package, saves and prints its label;
 * printing asks for the flagged dimensions through GetZasilkaInfo. F22020 reuses F22002 with its
 * own PodkladClassNumber.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Windows.Forms;
using Base;
using Message = Base.Message;
using XmlCommunicator;

#endregion

namespace WMS
{
    /// <summary>
    /// zásilka
    /// </summary>
    internal class F22032 : FFunction
    {
        InfoTabPage _InfoPage;
        GridTabPage _DocumentsPage;
        GridTabPage _ZasilkyPage;
        /// <summary>
        /// Template document id, with 0 meaning none. It is set on load, reset at each
        /// _GetDocuments call and changed by the selector handlers, which also write it to the
        /// "vzor" parameter.
        /// </summary>
        int _MasterDocument;

        public F22032(FunctionInfo fi, Hashtable param)
            : base(fi, param)
        { }

        protected override void AddControls()
        {
            #region záložka standardních informací

            _InfoPage = new InfoTabPage("Info", 0);
            _InfoPage.SuspendLayout();
            TabControl.TabPages.Add(_InfoPage);
            _InfoPage.ResumeLayout(false);
            WmsButton btnNovaZasilka = new WmsButton(Message.GetMessage("Nová zásilka"));
            btnNovaZasilka.Click += new EventHandler(_Btn_Nova_Zasilka);
            _InfoPage.AddButtons(new WmsButton[] { btnNovaZasilka });

            #endregion záložka standardních informací

            #region záložka dokladů

            _DocumentsPage = new GridTabPage(Message.GetMessage("Doklady"), 1);
            _DocumentsPage.SuspendLayout();
            TabControl.TabPages.Add(_DocumentsPage);
            _DocumentsPage.ResumeLayout(false);
            #endregion záložka dokladů

            #region záložka  zásilek

            // This page is added to the tab control before its layout is suspended, unlike the two
            // pages above.
            TabControl.TabPages.Add(_ZasilkyPage = new GridTabPage(Message.GetMessage("Zásilky"), 2));
            _ZasilkyPage.SuspendLayout();
            WmsButton btnTiskStitku = new WmsButton(Message.GetMessage("Tisk štítku"));
            btnTiskStitku.Click += new EventHandler(_Btn_Tisk_Stitku);
            _ZasilkyPage.AddButtons(new WmsButton[] { btnTiskStitku });
            _ZasilkyPage.ResumeLayout(false);

            #endregion záložka zásilek
        }

        protected override bool ShowStornoOnClosing()
        {
            return (true);
        }

        protected override void LoadNewFormAfter()
        {
            base.LoadNewFormAfter();
            // A null Podklad becomes 0, meaning there is no template yet.
            _MasterDocument = DokladWMSArgs.Podklad.IsNull ? 0 : DokladWMSArgs.Podklad.Value;

            // A newly created WMS document gets its first shipment right away; a failure is only
            // reported inside _Nova_Zasilka.
            if (NewWmsDocument) _Nova_Zasilka();
        }

        #region places to generate functions
#pragma warning disable 0169
        /// <summary>
        /// Rebuilds the base-document relations, using the documents currently in the document grid
        /// as the preselection. The document and the grid are refreshed only when the save
        /// succeeds.
        /// </summary>
        private void _Btn_EditDoc_Click(object sender, EventArgs e)
        {
            try
            {
                Globals.DokladWMSArgs dokladArgs = new Globals.DokladWMSArgs();
                dokladArgs.DokladWMS = DokladWMSArgs.DokladWMS;
                dokladArgs.FunkceWMS = DokladWMSArgs.FunkceWMS;
                dokladArgs.PodkladoveDoklady.AddRelations(_GetDocuments(_DocumentsPage.GetValues()));
                int iddoklwms2;
                if (Globals.InsertUpdateDokladWMS(dokladArgs, out iddoklwms2))
                {
                    DokladWMSArgs.Refresh();
                    RefreshTabPage(_DocumentsPage);
                }
            }
            catch (Exception exc)
            {
                Globals.CatchEx(exc);
            }
        }
#pragma warning restore 0169

        void _Btn_Nova_Zasilka(object sender, EventArgs e)
        {
            if (_Nova_Zasilka())
                RefreshTabPage(_InfoPage);
        }

        void _Btn_Tisk_Stitku(object sender, EventArgs e)
        {
            // Prints the label of the shipment in the current grid row, then refreshes the grid so
            // a changed state shows.
            int zasilka = _ZasilkyPage.CurrentValue;
            _TiskStitku(zasilka);
            RefreshTabPage(_ZasilkyPage);
        }
        #endregion places to generate functions

        #region nastavení dokladu
        protected override int CreateNewWmsDocument(Globals.DokladWMSArgs dokladArgs)
        {
            // Only the value "A" enables the transport-kind prompt; the default is "N".
            if (Params.GetStringValue("explicitni_druh_prepravy", "N") == "A")
                dokladArgs.DruhPrepravy = _VyberDruhuPrepravy();
            // A null preselection starts the multi-select with nothing chosen.
            dokladArgs.PodkladoveDoklady.AddRelations(_GetDocuments(null));
            // At this point _MasterDocument holds the template left by the selector handlers
            // during _GetDocuments.
            dokladArgs.Podklad = _MasterDocument;
            return (Globals.InsertUpdateDokladWMS(dokladArgs));
        }

        int _VyberDruhuPrepravy()
        {
            int druh = 0;
            FSelect.Config cfg = new FSelect.Config("druh_prepravy", FSelect.ButtonsEnum.OkStorno, true, true, Message.GetMessage("Výběr druhu přepravy"));
            using (FSelect Fsel = new FSelect(cfg))
                druh = Fsel.GetIntValue;
            return (druh);
        }

        /// <param name="vybrano">může být null</param>
        List<SqlInt32> _GetDocuments(ArrayList vybrano)
        {
            // pokud se nepodaří inicializovat _MasterDoc pro existující, jdeme střelit do chvostu, eulogie nebudou.
            if (DWMSExists)
                _MasterDocument = (int)DokladWMSArgs.Podklad;
            else
                _MasterDocument = 0;

            // _MasterDocument has just been reset from the saved document's Podklad, or to 0 for a
            // new one. This makes the "vzor" filter start from the stored state, not from a
            // previous run of the dialog.
            FMultiSelect.FCreateConfig cfgM = new FMultiSelect.FCreateConfig(Finfo, PAR_PODKLAD);
            cfgM.ConfigXmlRun.Documents.Add(vybrano);
            cfgM.ConfigXmlRun.UserDataParams.AddParameter(PAR_TRIDA, -1);
            cfgM.ConfigXmlRun.UserDataParams.AddParameter("vzor", _MasterDocument);
            using (FMultiSelect ffms = new FMultiSelect(cfgM))
            {
                ffms.OnItemSelectBefore += new FMultiSelect.OnItemSelectedHandler(_Selector_OnItemSelectBefore);
                ffms.OnItemSelectAfter += new FMultiSelect.OnItemSelectedHandler(_Selector_OnItemSelectAfter);

                // Each returned row is converted to an int id. An empty selection yields an empty
                // list.
                ArrayList record = ffms.GetDocuments();
                List<SqlInt32> doklady = new List<SqlInt32>();

                //pro každý řádek
                foreach (object obj in record)
                {
                    doklady.Add(Convert.ToInt32(obj));
                }
                return (doklady);
            }
        }

        /// <summary>
        /// do selektoru: rozhodne, zda smí být položka přidána nebo odebrána, zaručuje uniformitu sdružených dokumetů
        /// </summary>
        void _Selector_OnItemSelectBefore(FMultiSelect sender, ref FMultiSelect.ItemMovedArgs e)
        {
            // Only one row may move at a time, because the after-handler takes the template from
            // RowToMove[0] alone.
            if (e.Count > 1)
            {
                e.MoveItem = false;
                Message.Error("Nelze vybírat více záznamů najednou.");
                return;
            }
            // Removal is blocked only for the template of an existing WMS document. For a new
            // document, removing the template is allowed and is handled in the after-handler.
            if (e.MoveDirection == FMultiSelect.MoveDirection.Remove && DWMSExists && _MasterDocument == (int)e.RowToMove[0])
            {
                Message.Warning("Vzorový doklad nelze odstranit.");
                e.MoveItem = false;
            }
        }

        /// <summary>
        /// do selektoru: informace o tom, jaká položka byla právě cosi vypustila nebo přibrala
        /// </summary>
        void _Selector_OnItemSelectAfter(FMultiSelect sender, ref FMultiSelect.ItemMovedArgs e)
        {
            if (e.MoveDirection == FMultiSelect.MoveDirection.Add)
            {
                // Only the first added document becomes the template. For example, with
                // _MasterDocument at 0, adding document 57 sets it to 57, pushes vzor=57, clears
                // the row filter and reloads the list.
                if (_MasterDocument == 0)
                {
                    _MasterDocument = (int)e.RowToMove[0];
                    e.Config.ConfigXmlRun.UserDataParams.AddParameter("vzor", _MasterDocument);
                    sender.DeleteRowFilter();
                    sender.ProcessData(false);
                    // Any rows left after reloading with the template are reported with an info
                    // message.
                    if (sender.PocetRadku > 0) Message.Info("Existují další doklady se stejnými parametry.");
                }
            }
            else
            {
                // jestliže se další doklad neodvíjí od vzoru, vzor se přepíše aktuálním dokladem (pro mazání předchozích nevyhovujících)
                if (e.SourceItems.Count == 0)
                {
                    // Clearing the template to 0 and pushing it to "vzor" lets the next added
                    // document become the new template.
                    _MasterDocument = 0;
                    e.Config.ConfigXmlRun.UserDataParams.AddParameter("vzor", _MasterDocument);
                }
            }
        }
        #endregion nastavení dokladu

        private bool _Nova_Zasilka()
        {
            // Returns true once the shipment is created and saved. Label printing catches its own
            // errors, so a failed print still returns true.
            bool ret = false;
            try
            {
                Globals.DokladWMSArgs dokladArgs = new Globals.DokladWMSArgs();
                dokladArgs.DokladWMS = DokladWMSArgs.DokladWMS;
                dokladArgs.FunkceWMS = DokladWMSArgs.FunkceWMS;
                dokladArgs.PodrizenaBaleni = DokladWMSArgs.PodrizenaBaleni;
                // The shipment is created from the "poradac" parameter (default 0), the template
                // document and the document's transport kind, with null treated as 0.
                int iddokzas = Globals.VytvorNovouZasilku(Params.GetInt32Value("poradac", 0), _MasterDocument, DokladWMSArgs.DruhPrepravy.IsNull ? 0 : DokladWMSArgs.DruhPrepravy.Value);
                // An id of 0 or less saves nothing and returns false.
                if (iddokzas > 0)
                {
                    // The new shipment is appended to the subordinate packages taken from the
                    // current document's args before saving.
                    dokladArgs.PodrizenaBaleni.Add(iddokzas);
                    int iddoklwms2;
                    if (Globals.InsertUpdateDokladWMS(dokladArgs, out iddoklwms2))
                    {
                        _TiskStitku(iddokzas);
                        DokladWMSArgs.Refresh();
                        ret = true;
                    }
                }
            }
            catch (Exception exc)
            {
                Globals.CatchEx(exc);
            }
            return (ret);
        }

        #region Tisk štítku
        /// <summary>
        /// Loads shipment info and asks for each dimension that the info row flags with "A". If no
        /// row is found, an error is shown and sablona stays 0. Cancelling any prompt throws
        /// FSilentException, which callers treat as a user abort.
        /// </summary>
        public static void GetZasilkaInfo(int zasilka, out int sablona, out UserDataParams atributy)
        {
            sablona = 0;
            atributy = new UserDataParams("attributes");
            Retrieve retr = new Retrieve("wms_zasilka_info");
            retr.AddParameter("zasilka", zasilka);
            DataTable info = retr.RetrieveDT();
            if (info.Rows.Count == 0)
            {
                Message.Error("K zásilce se nedohledaly žádné informace.");
                return;
            }

            // For any stav_zasilky other than "10", the user is asked whether to continue, and an
            // answer of 1 aborts silently.
            if (info.Rows[0]["stav_zasilky"].ToString() != "10" &&
                QuestionForm.Show(Message.AnoNe, 0, Message.GetMessage("Zásilka již byla uzavřena a není možné ji měnit! Přesto pokračovat?")) == 1)
                throw new FSilentException();

            decimal sirka, vyska, hloubka, hmotnost;
            string subjekt;
            WmsInputForm f1;

            // Prompts appear in a fixed order: weight, length, width, height, then the number. A
            // value is added to atributy only when its flag is "A".
            if (info.Rows[0]["wms_dotaz_na_hmotnost"].ToString() == "A")
            {
                f1 = new WmsInputForm(Message.GetMessage("Zadej hmotnost zásilky"), false, true);
                try
                {
                    // The typed text is converted with Others.ConvertToDecimal; cancelling the
                    // dialog aborts the whole label print.
                    if (f1.ShowDialog() == DialogResult.OK) hmotnost = Others.ConvertToDecimal(f1.Value); else throw new FSilentException();
                    atributy.AddParameter("hmotnost", hmotnost);
                }
                finally
                {
                    if (f1 != null) f1.Dispose();
                }
            }
            if (info.Rows[0]["wms_dotaz_na_hloubku"].ToString() == "A")
            {
                f1 = new WmsInputForm(Message.GetMessage("Zadej délku zásilky"), false, true);
                try
                {
                    if (f1.ShowDialog() == DialogResult.OK) hloubka = Others.ConvertToDecimal(f1.Value); else throw new FSilentException();
                    atributy.AddParameter("hloubka", hloubka);
                }
                finally
                {
                    if (f1 != null) f1.Dispose();
                }
            }
            if (info.Rows[0]["wms_dotaz_na_sirku"].ToString() == "A")
            {
                f1 = new WmsInputForm(Message.GetMessage("Zadej šířku zásilky"), false, true);
                try
                {
                    if (f1.ShowDialog() == DialogResult.OK) sirka = Others.ConvertToDecimal(f1.Value); else throw new FSilentException();
                    atributy.AddParameter("sirka", sirka);
                }
                finally
                {
                    if (f1 != null) f1.Dispose();
                }
            }
            if (info.Rows[0]["wms_dotaz_na_vysku"].ToString() == "A")
            {
                f1 = new WmsInputForm(Message.GetMessage("Zadej výšku zásilky"), false, true);
                try
                {
                    if (f1.ShowDialog() == DialogResult.OK) vyska = Others.ConvertToDecimal(f1.Value); else throw new FSilentException();
                    atributy.AddParameter("vyska", vyska);
                }
                finally
                {
                    if (f1 != null) f1.Dispose();
                }
            }
            if (info.Rows[0]["wms_dotaz_na_cislo"].ToString() == "A")
            {
                f1 = new WmsInputForm(Message.GetMessage("Zadej číslo zásilky"), false, true);
                try
                {
                    if (f1.ShowDialog() == DialogResult.OK) subjekt = f1.Value; else throw new FSilentException();
                    // The number prompt is stored under the "nazev_subjektu" attribute, not under
                    // a number key.
                    atributy.AddParameter("nazev_subjektu", subjekt);
                }
                finally
                {
                    if (f1 != null) f1.Dispose();
                }
            }
            // The template is read only after all prompts succeed; a DBNull value throws here and
            // is reported by _TiskStitku as a print failure.
            sablona = Convert.ToInt32(info.Rows[0]["sablona"]);
        }

        void _TiskStitku(int zasilka)
        {
            try
            {
                UserDataParams atributy;
                int sablona = 0;
                // FSilentException from the prompts or from the closed-shipment question reaches
                // the handler below as a user interruption.
                GetZasilkaInfo(zasilka, out sablona, out atributy);

                // A zero template is reported and nothing is printed.
                if (sablona == 0)
                {
                    Message.Error("K zásilce se nedohledala šablona štítků.");
                    return;
                }
                // If no "tiskarna" parameter is set, an empty printer name is passed on.
                string printer = Params.GetStringValue("tiskarna", "");

                // The print job gets the template, the printer, one copy, the cached warehouse,
                // the shipment as subject and the collected attributes as user data.
                XMLRunArgs rArgs = new XMLRunArgs(22933, Globals.TRIDA_ZASILKA);
                rArgs.Parametry.Add("sablona", sablona);
                rArgs.Parametry.Add("tiskarna", printer);
                rArgs.Parametry.Add("pocet_kopie", 1);
                rArgs.Parametry.Add("sklad", Cache.Sklad);
                rArgs.SubjectID.Add(zasilka);
                rArgs.UserData.Add(atributy);
                // Errors from the XML call itself go to CatchEx, so the outer handlers only see
                // failures raised before it.
                try
                {
                    XmlResult result;
                    if (XML.RunFunction(rArgs, out result))
                        Message.Info("Proběhl tisk štítku zásilky.");
                }
                catch (Exception exc)
                {
                    Globals.CatchEx(exc);
                    return;
                }
            }
            catch (FSilentException)
            {
                Message.Warning("Tisk štítku zásilky byl přerušen uživatelem.");
            }
            catch (Exception exc)
            {
                Message.DetailWarning("K zásilce se nepodařilo vytisknout štítek.", exc.ToString());
            }
        }
        #endregion Tisk štítku
    }

    /// <summary>
    /// Behaves like F22002 and changes only the base-document class number.
    /// </summary>
    internal class F22020 : F22002
    {
        public F22020(FunctionInfo fi, Hashtable ht) : base(fi, ht) { }
        protected override int PodkladClassNumber { get { return (-214); } }
    }
}
