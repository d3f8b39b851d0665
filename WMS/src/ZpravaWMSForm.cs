/*
 * Pages through the given messages in one window: the constructor shows the first, each OK moves
 * to the next, and OK on the last sets DialogResult to close.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Base;
using Message = Base.Message;

namespace WMS
{
	/// <summary>
	/// Zobrazení doručených zpráv WMS, jedné po druhé (odesílatel a text); OK ukáže další, po
	/// poslední okno zavře.
	/// </summary>
	[System.ComponentModel.DesignerCategory("Code")]
	public class ZpravaWMSForm : FBase
	{
		private List<StavZpravy> _Zpravy;
		private int _Index;
		private TextBox _TextBox;
		private WmsButton _BtnOK;

		public ZpravaWMSForm(List<StavZpravy> zpravy) : base(true)
		{
			// The list needs at least one message, because _Zobraz reads index 0 immediately.
			_Zpravy = zpravy;
			InitializeComponent();
			_Zobraz();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			_TextBox = new TextBox();
			_TextBox.Multiline = true;
			_TextBox.ReadOnly = true;
			_TextBox.ScrollBars = ScrollBars.Vertical;
			_TextBox.Dock = DockStyle.Fill;
			_TextBox.Font = Others.ApplyFontScale(_TextBox.Font);

			_BtnOK = new WmsButton("OK");
			_BtnOK.Click += new EventHandler(_BtnOK_Click);
			ControlPanel panel = new ControlPanel();

			Controls.Add(_TextBox);
			Controls.Add(panel);
			panel.AddControls(_BtnOK);
			ResumeLayout(false);
		}

		private void _Zobraz()
		{
			StavZpravy zprava = _Zpravy[_Index];
			// The title counts from one, e.g. index 0 of 3 gives "1/3".
			Text = Message.GetMessage("Zpráva {0}/{1}", _Index + 1, _Zpravy.Count);
			_TextBox.Text = Message.GetMessage("Od{0}", ":") + " " + zprava.Odesilatel + "\r\n\r\n" + zprava.TextZpravy;
		}

		private void _BtnOK_Click(object sender, EventArgs e)
		{
			if (++_Index < _Zpravy.Count)
				_Zobraz();
			else
				DialogResult = DialogResult.OK;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			_BtnOK.Focus();
		}
	}
}
