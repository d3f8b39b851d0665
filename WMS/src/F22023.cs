/*
 * Inter-warehouse move variant of F22002: the window title shows the source document and both
 * warehouses, and a new WMS document asks for the target warehouse unless an implicit one is
 * configured.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Base;
using static WMS.Globals;
using XmlCommunicator;

using BarCodeScanner;

namespace WMS
{
	class F22023 : F22002
	{
		public F22023(FFunction.FunctionInfo fi, Hashtable param)
			: base(fi, param)
		{ }

		protected override void BeforeLoadFunction()
		{
			base.BeforeLoadFunction();

			// Builds a title such as "(P1 z SKLAD_A do SKLAD_B) Name"; the warehouse part is added
			// only when both references are non-empty.
			string sklad = this.DokladWMSArgs.SkladRefer;
			string sklad2 = this.DokladWMSArgs.Sklad2Refer;
			// Each warehouse reference is cut to 10 characters to keep the title short.
			if (sklad.Length > 10) sklad = sklad.Substring(0, 10);
			if (sklad2.Length > 10) sklad2 = sklad2.Substring(0, 10);

			string controlText = "";
			if (!String.IsNullOrEmpty(this.DokladWMSArgs.PodkladRefer))
				controlText += this.DokladWMSArgs.PodkladRefer;
			if (!String.IsNullOrEmpty(sklad) && !String.IsNullOrEmpty(sklad2))
				controlText += " z " + sklad + " do " + sklad2;
			if (!String.IsNullOrEmpty(controlText))
				controlText = "(" + controlText + ") ";

			this.Text = controlText + this.Finfo.Nazev;
		}

		protected override int CreateNewWmsDocument(DokladWMSArgs dokladArgs)
		{
			int sklad2 = 0;
			// With the default "N" the user must pick a target warehouse; any other value leaves
			// Sklad2 as the caller set it.
			if (Params.GetStringValue("implicitni_sklad2", "N").Equals("N"))
			{
				sklad2 = Globals.VyberSkladu2();
				// A selection of 0 means no choice was made, so the document is not created and
				// the base is never called.
				if (sklad2 == 0) throw new FFunctionException("Nebyl vybrán cílový sklad pro Meziskladový přesun.");
				dokladArgs.Sklad2 = sklad2;
			}

			return base.CreateNewWmsDocument(dokladArgs);
		}

	}
}
