using System;
using System.Collections;
using System.Windows.Forms;
using Base;

namespace WMS
{
	/// <summary>
	/// Formulář funkce WMS a život jejího dokladu WMS.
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

		public class FFunctionException : Exception
		{
			public FFunctionException(string format, params object[] args) : base(format) { }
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

		public TabControl TabControl;
		public FunctionInfo Finfo;
		protected FunctionParams Params;
		protected Hashtable Parametry;
		protected Globals.DokladWMSArgs DokladWMSArgs;
		protected bool DWMSExists;
		protected bool NewWmsDocument;
		protected bool BratVsechnySklady;

		public FFunction(FunctionInfo fi, Hashtable ht) { throw new NotImplementedException(); }

		public static bool DecodeShortcut(KeyEventArgs e, out FunctionInfo fi) { throw new NotImplementedException(); }

		protected void RefreshTabPage(WmsTabPage page) { throw new NotImplementedException(); }
		protected void RefreshVisibleTabPage() { throw new NotImplementedException(); }
		protected void VyberTabPage(TabPage page) { throw new NotImplementedException(); }
		protected void ZmenaSkladuPodlePodkladu(int podklad) { throw new NotImplementedException(); }
		protected Globals.TypMerneJednotky GetParamMJ(Globals.TypMerneJednotky def) { throw new NotImplementedException(); }
		protected void AddEntryButtons(GridTabPage page, bool b) { throw new NotImplementedException(); }
		protected void DohledejNeboZalozDokladWMS() { throw new NotImplementedException(); }
		protected void ResetFormTabPage(FormTabPage page) { throw new NotImplementedException(); }
		protected void NewEntryCreate(FormTabPage page, bool b, KontrolaStavuVC kontrola) { throw new NotImplementedException(); }

		protected virtual void AddControls() { throw new NotImplementedException(); }
		protected virtual void CreatePageControls(FormTabPage tabPage) { throw new NotImplementedException(); }
		protected virtual bool RealizeCheck() { throw new NotImplementedException(); }
		protected virtual void TabControl_SelectedIndexChanged(object sender, EventArgs e) { throw new NotImplementedException(); }
		protected virtual void SetFormTitle() { throw new NotImplementedException(); }
		protected virtual bool ShowStornoOnClosing() { throw new NotImplementedException(); }
		protected virtual bool HledatDalsiRozpracovane() { throw new NotImplementedException(); }
		protected virtual void BeforeLoadFunction() { throw new NotImplementedException(); }
		protected virtual void LoadDefaults(FormTabPage tabPage, WMSTextBoxesEnum key, ref EditMode mode) { throw new NotImplementedException(); }
		protected virtual void SetShortCutParams(FunctionInfo fi, ref Hashtable par) { throw new NotImplementedException(); }
		protected virtual int CreateNewWmsDocument(Globals.DokladWMSArgs dokladArgs) { throw new NotImplementedException(); }
		protected virtual int PodkladClassNumber { get { throw new NotImplementedException(); } }
	}
}
