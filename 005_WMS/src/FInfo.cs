using System;
using System.Collections;
using BarCodeScanner;

namespace WMS
{
	/// <summary>
	/// Informační funkce: načtení nebo výběr subjektu a záložky s informacemi o něm.
	/// </summary>
	public class FInfo : FFunction
	{
		public FInfo(FunctionInfo fi, Hashtable ht) : base(fi, ht) { }

		public int Subject { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public string TextBoxValue { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

		protected int GetClassFromPodklad(int podklad) { throw new NotImplementedException(); }
		protected void SetSqlParam(string name, object value) { throw new NotImplementedException(); }
		protected void VymazInformace() { throw new NotImplementedException(); }
		protected void ProcessBarcode(string barcode) { throw new NotImplementedException(); }
		protected void TestReturnValue(int value, string text) { throw new NotImplementedException(); }
		protected string VyberSkupinuZboziMisto(int vyraz, int podklad, string title) { throw new NotImplementedException(); }

		protected virtual int InfoClassNumber() { throw new NotImplementedException(); }
		protected virtual bool ShowButtons() { throw new NotImplementedException(); }
		protected virtual bool ShowInputBox() { throw new NotImplementedException(); }
		protected virtual void BtnOK_Click() { throw new NotImplementedException(); }
		protected virtual void ProcessParametres(Hashtable ht) { throw new NotImplementedException(); }
		protected virtual string GetParameterName() { throw new NotImplementedException(); }
		protected virtual int GetParameterValue(string barcode, BarCodeTypes codeType) { throw new NotImplementedException(); }
	}
}
