using System;
using System.Windows.Forms;
using Base;

namespace WMS
{
	/// <summary>
	/// Výběr masky pro generování výrobních čísel podle vzoru: číslice na konci úseku číslic vzoru
	/// nahrazené znaky '#' (VC.00041 → VC.#####, VC.0####, ..., VC.0004#). Prázdná maska = zrušeno.
	/// </summary>
	public class FMaskSelectVC : FBase
	{
		private ListBox _Masky;
		private TextBox _TxtMaska;

		public FMaskSelectVC(string vzor)
		{
			Text = Base.Message.GetMessage("Maska výrobních čísel");
			_TxtMaska = new TextBox();
			_TxtMaska.Dock = DockStyle.Top;
			_Masky = new ListBox();
			_Masky.Dock = DockStyle.Fill;
			_Masky.SelectedIndexChanged += delegate { if (_Masky.SelectedItem != null) _TxtMaska.Text = (string)_Masky.SelectedItem; };
			_Masky.DoubleClick += delegate { DialogResult = DialogResult.OK; };
			WmsButton ok = new WmsButton("OK");
			ok.DialogResult = DialogResult.OK;
			WmsButton storno = new WmsButton(Base.Message.GetMessage("Zrušit"));
			storno.DialogResult = DialogResult.Cancel;
			ControlPanel tlacitka = new ControlPanel();
			tlacitka.AddControls(ok, storno);
			Controls.Add(_Masky);
			Controls.Add(_TxtMaska);
			Controls.Add(tlacitka);
			AcceptButton = ok;

			// každý úsek číslic dává masky od celého úseku po jeho poslední číslici
			for (int i = 0; i < vzor.Length; i++)
			{
				if (!Char.IsDigit(vzor[i])) continue;
				int konec = i;
				while (konec < vzor.Length && Char.IsDigit(vzor[konec])) konec++;
				for (int j = i; j < konec; j++)
					_Masky.Items.Add(vzor.Substring(0, j) + new string('#', konec - j) + vzor.Substring(konec));
				i = konec;
			}
			if (_Masky.Items.Count > 0)
				_Masky.SelectedIndex = 0;
		}

		/// <summary>
		/// Vybraná maska, prázdná při zrušení.
		/// </summary>
		public string Mask
		{
			get { return DialogResult == DialogResult.OK ? _TxtMaska.Text.Trim() : String.Empty; }
		}
	}
}
