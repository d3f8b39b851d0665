using System;
using System.Drawing;
using System.Windows.Forms;
using Base;

namespace WMS
{
	/// <summary>
	/// Vstupní pole formuláře WMS: popis, textové pole s hodnotou (subjekt a jeho reference)
	/// a volitelně zaškrtávátko pro zachování hodnoty pro další položku.
	/// </summary>
	[System.ComponentModel.DesignerCategory("Code")]
	public class RichBox : Panel
	{
		public FFunction.WMSTextBoxesEnum Key { get; private set; }
		private EditMode _EditMode;
		/// <summary>Režim pole (výchozí hodnota, jen pro čtení, potvrzované, protékané)</summary>
		public EditMode EditMode { get { return _EditMode; } }
		/// <summary>Číslo subjektu ověřené hodnoty (0 = hodnota bez subjektu)</summary>
		public int Subject { get; set; }
		/// <summary>Hodnota pole je ověřena</summary>
		public bool Validated;
		/// <summary>Enter v poli (potvrzení hodnoty)</summary>
		public event EventHandler Confirm;

		private Label _Label;
		private TextBox _Text;
		private CheckBox _Check;
		private bool _Nastavuji;
		private string _Popis;

		public RichBox(FFunction.WMSTextBoxesEnum key, string popis, EditMode mode, bool checkBox)
		{
			Key = key;
			Dock = DockStyle.Top;
			Height = 26;
			_Text = new TextBox();
			_Text.Dock = DockStyle.Fill;
			_Text.Font = Others.ApplyFontScale(_Text.Font);
			_Text.KeyDown += new KeyEventHandler(_Text_KeyDown);
			_Text.TextChanged += new EventHandler(_Text_TextChanged);
			Controls.Add(_Text);
			if (checkBox)
			{
				_Check = new CheckBox();
				_Check.Dock = DockStyle.Right;
				_Check.Width = 20;
				_Check.TabStop = false;
				Controls.Add(_Check);
			}
			_Label = new Label();
			_Label.Text = _Popis = popis;
			_Label.Dock = DockStyle.Left;
			_Label.Width = 80;
			_Label.TextAlign = ContentAlignment.MiddleLeft;
			Controls.Add(_Label);
			NastavRezim(mode);
		}

		/// <summary>
		/// Nastaví pole podle režimu: výchozí hodnota, jen pro čtení, potvrzovaná, protékaná.
		/// </summary>
		public void NastavRezim(EditMode mode)
		{
			_EditMode = mode;
			_Text.ReadOnly = mode.ReadOnly;
			_Text.TabStop = !mode.ReadOnly;
			_Text.BackColor = mode.ReadOnly ? SystemColors.Control : SystemColors.Window;
			if (!String.IsNullOrEmpty(mode.EditText))
				SetValue(0, mode.EditText, false);
			else if (mode.Potvrzovany && !mode.ReadOnly)
			{
				// potvrzovanou hodnotu je nutné načíst znovu, výchozí je jen nápověda
				SetValue(0, String.Empty, false);
				_Label.Text = _Popis + " (" + mode.DefaultText + ")";
			}
			else
				SetValue(mode.DefaultSubject, mode.DefaultText, mode.ReadOnly || (mode.Protekovany && !String.IsNullOrEmpty(mode.DefaultText)));
		}

		/// <summary>
		/// Zapíše hodnotu bez vyvolání opětovné validace.
		/// </summary>
		public void SetValue(int subject, string text, bool validated)
		{
			_Nastavuji = true;
			_Text.Text = text ?? String.Empty;
			_Nastavuji = false;
			Subject = subject;
			Validated = validated;
		}

		public string TextValue { get { return _Text.Text.Trim(); } }

		public bool Checked
		{
			get { return _Check != null && _Check.Checked; }
			set { if (_Check != null) _Check.Checked = value; }
		}

		public RichBoxValues Values
		{
			get { return new RichBoxValues(Subject, TextValue, Checked ? CheckState.Checked : CheckState.Unchecked); }
		}

		/// <summary>Pole lze vyplnit (není jen pro čtení)</summary>
		public bool Editable { get { return !_Text.ReadOnly; } }

		public new bool Focus()
		{
			_Text.SelectAll();
			return _Text.Focus();
		}

		public new bool Focused { get { return _Text.Focused; } }

		private void _Text_TextChanged(object sender, EventArgs e)
		{
			// změněný text je nutné znovu ověřit
			if (!_Nastavuji)
			{
				Validated = false;
				Subject = 0;
			}
		}

		private void _Text_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				e.Handled = true;
				if (Confirm != null)
					Confirm(this, EventArgs.Empty);
			}
		}
	}
}
