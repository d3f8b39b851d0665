/*
 * Builds on F22002 but shows each optional box only when the matching ZIA flag of the item is "A".
 * It ignores Params, header pre-fill and _DefaultMode. Source selection is narrowed to class 214.
 * Quantity and number parsing on a new entry go straight to the base helpers.
 */
using System.Collections;
using System.Windows.Forms;
using System.Data;
using Base;
using BarCodeScanner;

namespace WMS
{
    internal class F22027 : F22002
    {
        #region Constructors
        public F22027(FFunction.FunctionInfo fi, Hashtable ht)
            : base(fi, ht)
        {
        }
        #endregion Constructors

        #region Methods
        protected override void ShowTextBox(FormTabPage sender, ref FormTabPage.ShowTextBoxEventArgs e)
        {
            // No call to F22002.ShowTextBox, so none of its header locking or parameter rules
            // apply here.
            LoadDefaults(sender, e.Key, ref e.EditMode);
            // Each listed key's ShowBox is overwritten, so any flag other than "A", including an
            // empty or null one, hides the box. Keys not listed keep what LoadDefaults and the
            // caller set.
            switch (e.Key)
            {
                case FFunction.WMSTextBoxesEnum.vyrobni_cislo:
                    e.ShowBox = sender.ZIA.PovinneVyrobniCislo == "A";
                    break;
                case FFunction.WMSTextBoxesEnum.sarze:
                    e.ShowBox = sender.ZIA.PovinneVyrobniSarze == "A";
                    break;
                case FFunction.WMSTextBoxesEnum.umisteni1:
                    e.ShowBox = sender.ZIA.PovinneUmisteni == "A";
                    break;
                case FFunction.WMSTextBoxesEnum.merna_jednotka:
                    e.ShowBox = sender.ZIA.PovinneMJSpecial == "A";
                    break;
                case FFunction.WMSTextBoxesEnum.cena_jedn:
                    e.ShowBox = sender.ZIA.PovinnaCenaZaJednotku == "A";
                    break;
                case FFunction.WMSTextBoxesEnum.varianta:
                    e.ShowBox = sender.ZIA.PovinnaVarianta == "A";
                    break;
                case FFunction.WMSTextBoxesEnum.obchodni_pripad:
                    e.ShowBox = sender.ZIA.PovinnaZakazka == "A";
                    break;
                case FFunction.WMSTextBoxesEnum.jakost:
                    e.ShowBox = sender.ZIA.PovinnaJakost == "A";
                    break;
                case FFunction.WMSTextBoxesEnum.exspirace:
                    e.ShowBox = sender.ZIA.PovinnaExpirace == "A";
                    break;
                case FFunction.WMSTextBoxesEnum.uz_id1:
                    e.ShowBox = sender.ZIA.PovinneUzId1 == "A";
                    break;
                case FFunction.WMSTextBoxesEnum.uz_id2:
                    e.ShowBox = sender.ZIA.PovinneUzId2 == "A";
                    break;
                    
            }
        }
        protected override void VyberPodkladu(Globals.DokladWMSArgs dokladArgs)
        {
            // Only 214 attaches a single source. Every other value, including the default 211,
            // leaves dokladArgs without a source and skips RozdelovatMeziVyrobniPrikazy.
            switch (PodkladClassNumber)
            {
                case 214:
                    VyberPodklad2DokladWMS(ref dokladArgs);
                    break;
            }
        }

        protected override bool NewEntryParseVc(FormTabPage tabSber, string typ, FCreateVC f,
            out DataTable vyrobniCisla, out DataTable vyrobniCislaNavic)
        {
            // Passes its arguments and result straight to BaseNewEntryParseVc, and
            // NewEntryParsePocet below does the same with BaseNewEntryParsePocet.
            return BaseNewEntryParseVc(tabSber, typ, f, out vyrobniCisla, out vyrobniCislaNavic);
        }

        protected override bool NewEntryParsePocet(FormTabPage tabSber, decimal mnozstviZMJ, Globals.PolozkaWMSArgs polozkaWMS)
        {
            return BaseNewEntryParsePocet(tabSber, mnozstviZMJ, polozkaWMS);
            
        }

        #endregion Methods
    }
}
