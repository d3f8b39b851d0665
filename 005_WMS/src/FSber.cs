using System;
using System.Collections;
using System.Data;

namespace WMS
{
	/// <summary>
	/// Funkce sběru položek dokladu WMS (podklady, pozice, zboží, množství, výrobní čísla).
	/// </summary>
	public class FSber : FFunction
	{
		public FSber(FunctionInfo fi, Hashtable ht) : base(fi, ht) { }

		protected FormTabPage TabSber;
		protected GridTabPage TabRozdil;
		protected WmsButton BtnOK;
		protected bool AutoConfirmEnabled;
		protected bool DokladSPodkladem;
		protected bool KontrolaPozice;
		protected string EvidovatUtvar;
		protected string EvidovatNakladovyOkruh;
		protected string EvidovatZakazku;

		protected bool JeVseVydano() { throw new NotImplementedException(); }
		protected void ZmenaSkladu(Globals.DokladWMSArgs args) { throw new NotImplementedException(); }
		protected void UtvarZakazka2DokladWMS(Globals.DokladWMSArgs args) { throw new NotImplementedException(); }
		protected void VyberPodklady2DokladWMS(ref Globals.DokladWMSArgs args) { throw new NotImplementedException(); }
		protected void VyberPodklad2DokladWMS(ref Globals.DokladWMSArgs args) { throw new NotImplementedException(); }
		protected void RozdelovatMeziVyrobniPrikazy(ref Globals.DokladWMSArgs args) { throw new NotImplementedException(); }
		protected void ZalozDokladWMS(int doklad) { throw new NotImplementedException(); }
		protected void ResetCelehoFormulare() { throw new NotImplementedException(); }
		protected bool BaseNewEntryParseVc(FormTabPage tabSber, string typ, FCreateVC f, out DataTable vyrobniCisla, out DataTable vyrobniCislaNavic) { throw new NotImplementedException(); }
		protected bool BaseNewEntryParsePocet(FormTabPage tabSber, decimal mnozstviZMJ, Globals.PolozkaWMSArgs polozkaWMS) { throw new NotImplementedException(); }

		protected virtual void ShowTextBox(FormTabPage sender, ref FormTabPage.ShowTextBoxEventArgs e) { throw new NotImplementedException(); }
		protected virtual void ShowCheckBox(object sender, ref FormTabPage.ShowCheckBoxEventArgs e) { throw new NotImplementedException(); }
		protected virtual string GetTypPolozky() { throw new NotImplementedException(); }
		protected virtual Globals.TypMerneJednotky GetTypMerneJednotky() { throw new NotImplementedException(); }
		protected virtual bool NewEntryParseVc(FormTabPage tabSber, string typ, FCreateVC f, out DataTable vyrobniCisla, out DataTable vyrobniCislaNavic) { throw new NotImplementedException(); }
		protected virtual bool NewEntryParsePocet(FormTabPage tabSber, decimal mnozstviZMJ, Globals.PolozkaWMSArgs polozkaWMS) { throw new NotImplementedException(); }
		protected virtual bool KontrolovatMnozstvi { get { throw new NotImplementedException(); } }
		protected virtual string JeVseVydanoCode() { throw new NotImplementedException(); }
		protected virtual void BtnOK_Click(object sender, EventArgs e) { throw new NotImplementedException(); }
	}
}
