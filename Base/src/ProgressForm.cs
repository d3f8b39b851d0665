using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using Base;
using System.ComponentModel;

namespace Base
{
    [DesignerCategory("Code")]
    public class ProgressForm : FBase, IProgress, IDisposable
    {
        private int _PocetOpakovani;
        public TextBox _TextBox = new TextBox();
        private bool _Started = false;
        private int _Pokus = 0;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="pocetOpakovani">Počet opakování, než dá uživatel vědět, že je třeba zadat heslo</param>
        public ProgressForm(int pocetOpakovani, string text) : base(false)
        {
            _TextBox.Text = text + ":\r\n";
            // Used only as the denominator in the log line and as the stop limit in NextStep.
            _PocetOpakovani = pocetOpakovani;
        }

        public override void Init()
        {
            // okno je obcas stale aktivni i behem spusteni jinych dulezitych procesu (odkalulace nove verze)
            CloseBox = false;
        }

        private void _Start()
        {
            // Controls are built and the form shown only once, lazily, so an unused instance never
            // appears.
            if (!_Started)
            {
                _Started = true;
                InitializeComponent();
                Show();
            }
        }

        /// <summary>
        /// Udělá pauzu podle zadaného delay a vrátí, jestli má ještě proces pokračovat v dalším pokusu.
        /// </summary>
        /// <param name="delay">Prodleva v sekundách.</param>
        /// <returns>Jestli má proces pokračovat v dalším pokusu.</returns>
        public bool NextStep(string text, int delay)
        {
            _Start();

            _Pokus++;
            string message = (_Pokus + "/" + _PocetOpakovani + ": " + text + CR);
            Auditlog.AddToAuditlog(message);
            _TextBox.Text += message;

            // Blocks the calling thread one second at a time; with delay 3 the line gets "***";
            // zero or negative delay adds nothing.
            for (int x = 1; x <= delay; x++)
            {
                Thread.Sleep(1000);
                _TextBox.Text += '*';
            }

            // vždycky musí být newline - formátu výpisu
            _TextBox.Text += CR;
            // With pocetOpakovani 3, calls 1 and 2 return true and the third returns false.
            return _Pokus < _PocetOpakovani;
        }

        /// <summary>
        /// Vytvoření ovládacích prvků
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            ControlBox = false;

            Controls.Add(_TextBox);

            _TextBox.Dock = DockStyle.Fill;
            _TextBox.Multiline = true;
            _TextBox.TabStop = false;
            _TextBox.ReadOnly = true;
            _TextBox.ScrollBars = ScrollBars.Vertical;

            _TextBox.Font = Others.ApplyFontScale(_TextBox.Font);
            ResumeLayout(false);
        }

        private void _BtnPrerusit_Click(object sender, EventArgs e)
        {
            throw new ApplicationException("Přerušeno uživatelem");
        }

        private void _BtnPrerusit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Enter)
            {
                e.Handled = true;
                throw new ApplicationException("Přerušeno uživatelem");
            }
        }
    }
}
