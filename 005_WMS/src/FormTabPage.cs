using System;
using System.Windows.Forms;

namespace WMS
{
	/// <summary>
	/// Záložka pro zadávání položky dokladu WMS (pole RichBox podle WMSTextBoxesEnum).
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
		public delegate void ValidateStateChangedEvent(FormTabPage sender, ValidateStateArgs e);
		public delegate void OnProcessBarCodeZbozi(FormTabPage sender, ref ProcessBarCodeZboziEventArgs e);

		public event ValidatingEvent ValidatingRichBoxBefore;
		public event OnShowTextBox ShowTextBox;
		public event ValidateStateChangedEvent ValidateStateChanged;
		public event OnProcessBarCodeZbozi ProcessBarCodeZbozi;

		public ZIA ZIA = new ZIA();
		public int CisloObjektu;
		public int PolozkaWMS;
		public int umisteni1;

		public FormTabPage(string title, Form owner, string typ) { throw new NotImplementedException(); }

		public RichBox CreateWMSBox(FFunction.WMSTextBoxesEnum key) { throw new NotImplementedException(); }
		public bool NactiPolozkuWMSkUlozeni(int polozka, int doklad, Globals.TypMerneJednotky mj, int funkce) { throw new NotImplementedException(); }
		public void NactiPolozkuWMSkEditaci(int polozka, int funkce) { throw new NotImplementedException(); }
		public void ResetPolozkyWMS() { throw new NotImplementedException(); }
		public void SmazDimenze() { throw new NotImplementedException(); }
		public void VykresliDimenze() { throw new NotImplementedException(); }
		public void GetZboziInfo(ref int zbozi, string zdroj, Globals.TypMerneJednotky mj, bool b, int doklad, int funkce) { throw new NotImplementedException(); }
	}
}
