/*
 * Specializes the FSber entry form for one kind of document. Both location boxes are hidden, and
 * the batch and serial-number boxes are shown only when the corresponding tracking flag on
 * TabSber.ZIA is not "N". Item type, unit type, closing prompt and quantity checking are fixed
 * through overrides, and OK creates the entry with KontrolaStavuVC.BezKontroly. A new WMS document
 * takes its base document id from the HT_KEY_PODKLAD parameter, or else from a selection dialog,
 * and is rejected unless that id is positive.
 */
#region using

using System;
using System.Collections;

using Base;
using XmlCommunicator;


#endregion

namespace WMS
{
    /// <summary>
    /// zápůjčka pro předání
    /// </summary>
    class F22030 : FSber
    {
        public F22030(FunctionInfo fi, Hashtable ht) : base(fi,ht) { }

        /// <summary>
        /// Only umisteni1 gets a checkbox; every other key leaves e.ShowCheckBox as it came in.
        /// </summary>
        protected override void ShowCheckBox(object sender, ref FormTabPage.ShowCheckBoxEventArgs e)
        {
            switch (e.Key)
            {
                case WMSTextBoxesEnum.umisteni1: e.ShowCheckBox = true; break;
            }
        }

        protected override void BtnOK_Click(object sender, EventArgs e)
        {
            NewEntryCreate(TabSber, true, KontrolaStavuVC.BezKontroly);
        }

        protected override void ShowTextBox(FormTabPage sender, ref FormTabPage.ShowTextBoxEventArgs e)
        {
            // Defaults are applied first and may change e.EditMode; the switch below only adjusts
            // visibility.
            LoadDefaults(sender, e.Key, ref e.EditMode);
            switch (e.Key)
            {
                case WMSTextBoxesEnum.umisteni1 :
                case WMSTextBoxesEnum.umisteni2 :
                    e.ShowBox = false;
                break;
                case WMSTextBoxesEnum.sarze:
                // Any flag value other than exactly "N" shows the box; with "N", ShowBox keeps the
                // value it arrived with.
                if (TabSber.ZIA.SledovatVyrobniSarzi != "N")
                    e.ShowBox = true;
                break;
                case WMSTextBoxesEnum.vyrobni_cislo :
                if (TabSber.ZIA.SledovatVyrobniCislo != "N")
                    e.ShowBox = true;
                break;
                // zbozi and note keep whatever visibility they arrived with.
                case WMSTextBoxesEnum.zbozi :
                break;
                case WMSTextBoxesEnum.note :
                break;
            }

        }
        protected override string GetTypPolozky()
        {
            return ("R");
        }

        protected override Globals.TypMerneJednotky GetTypMerneJednotky()
        {
            return (GetParamMJ(Globals.TypMerneJednotky.Dokladova));
        }

        protected override bool ShowStornoOnClosing()
        {
            return (true);
        }

        protected override int CreateNewWmsDocument(Globals.DokladWMSArgs dokladArgs)
        {
            // A missing or unconvertible parameter leaves this at 0, which falls through to the
            // selection dialog.
            int zapujcka = 0;
            //předpokládá se, že jde o H zápujčky , vrací se iddokladu z wms_tx_doklady
            if (Parametry != null && Parametry.Contains(HT_KEY_PODKLAD)) zapujcka = Others.ConvertToInt(Parametry[HT_KEY_PODKLAD], 0);

            if (zapujcka == 0)
            {
                UserDataParams udp = new UserDataParams(Finfo.Funkce);
                FSelect.Config cfg = new FSelect.Config("zapujcky", FSelect.ButtonsEnum.OkStorno, udp, true, true, Message.GetMessage("Zápůjčky"));
                using (FSelect Fsel = new FSelect(cfg))
                    zapujcka = Fsel.GetIntValue;
            }

            // A cancelled or empty selection ends up here as a value of 0 or less and aborts
            // document creation.
            if (zapujcka <= 0) throw new FFunctionException("Nebyla nalezena žádná zápujčka");

            dokladArgs.Podklad = zapujcka;
            // The id returned by InsertUpdateDokladWMS becomes the new WMS document id.
            return (Globals.InsertUpdateDokladWMS(dokladArgs));
        }

        protected override string JeVseVydanoCode()
        {
            return ("je_vydano_vracenka");
        }

        protected override bool KontrolovatMnozstvi { get { return (true); } }
    }
}
