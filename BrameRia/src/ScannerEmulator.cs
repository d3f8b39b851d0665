/*
 * Small form where a user types a code, picks a barcode type and sends both to every visible panel
 * of the main form as if the code had been scanned. The panel list is fixed when the form is
 * built, and the Send button is enabled only while the code box holds text.
 */
using System;
using System.Collections.Generic;
using Base;

namespace BrameRia
{
    public class ScannerEmulator : System.Windows.Forms.Form
    {
        private List<OrangePanel> panels;

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.cbxVymazet = new System.Windows.Forms.CheckBox();
            this.cmbEANtyp = new System.Windows.Forms.ComboBox();
            this.txtEAN = new System.Windows.Forms.TextBox();
            this.btnKonec = new System.Windows.Forms.Button();
            this.btnOdesli = new System.Windows.Forms.Button();
            this.lblean = new System.Windows.Forms.Label();
            
            this.SuspendLayout();

            //lblean

            this.lblean.Text = "Typ kódu";
            this.lblean.Location = new System.Drawing.Point(15, 2);

            // btnOdesli

            this.btnOdesli.Text = "Odeslat";
            this.btnOdesli.Location = new System.Drawing.Point(15, 120);
            this.btnOdesli.Click += new System.EventHandler(this.btnOdesli_Click);
            this.btnOdesli.Enabled = false;

            // btnKonec

            this.btnKonec.Text = "Konec";
            this.btnKonec.Location = new System.Drawing.Point(150, 120);
            this.btnKonec.Click += new System.EventHandler(this.btnKonec_Click);

            // 
            // cbxVymazet
            // 
            this.cbxVymazet.Text = "Vymazat po odesláni";
            this.cbxVymazet.Checked = true;
            this.cbxVymazet.Location = new System.Drawing.Point(15, 95);
            this.cbxVymazet.Size = new System.Drawing.Size(200, 25);

            //
            //cmbEANtyp
            //
            this.cmbEANtyp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbEANtyp.Location = new System.Drawing.Point(15, 25);
            this.cmbEANtyp.Size = new System.Drawing.Size(200, 25);

            //
            //txtEAN
            //
            this.txtEAN.Location = new System.Drawing.Point(15, 70);
            this.txtEAN.Size = new System.Drawing.Size(270, 25);
            this.txtEAN.Left = 15;
            this.txtEAN.TextChanged += new EventHandler(txtEAN_TextChanged);
            
            // 
            // ScannerEmulator
            // 
         
            this.Controls.Add(this.lblean);
            this.Controls.Add(this.txtEAN);
            this.Controls.Add(this.cbxVymazet);
            this.Controls.Add(this.cmbEANtyp);
            this.Controls.Add(this.btnOdesli);
            this.Controls.Add(this.btnKonec);
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(300, 164);
            this.Menu = this.mainMenu1;
            this.Name = "ScannerEmulator";
            this.Text = "ScannerEmulator";
            this.ResumeLayout(false);
        }

        void txtEAN_TextChanged(object sender, EventArgs e)
        {
            btnOdesli.Enabled = !String.IsNullOrEmpty(txtEAN.Text);
        }


        private void btnKonec_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.CheckBox cbxVymazet;
        private System.Windows.Forms.ComboBox cmbEANtyp;
        private System.Windows.Forms.TextBox txtEAN;
        private System.Windows.Forms.Button btnOdesli;
        private System.Windows.Forms.Button btnKonec;
        private System.Windows.Forms.Label lblean;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        public ScannerEmulator(List<OrangePanel> p)
        {
            components = null;
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            cmbEANtyp.Items.Add("CodaBar");
            cmbEANtyp.Items.Add("EAN 13");
            cmbEANtyp.Items.Add("EAN 128");
            cmbEANtyp.Items.Add("Code 128");
            cmbEANtyp.Items.Add("Code 39");
            // Defaults to the last entry, Code 39.
            cmbEANtyp.SelectedIndex = cmbEANtyp.Items.Count - 1;
            this.MaximizeBox = this.MaximizeBox = false;

            panels = p;
        }


        /// <summary>
        /// Sends the code to the visible panel as Form1.OnRetrieveMessage sends a scan. The types
        /// follow the order of cmbEANtyp.
        /// </summary>
        private void btnOdesli_Click(object sender, EventArgs e)
        {
            // Indexed by combo box position: EAN 128 at index 2 sends Code128 and Code 128 at
            // index 3 sends Code128auto.
            BarCodeScanner.BarCodeTypes[] typy = { BarCodeScanner.BarCodeTypes.Codabar, BarCodeScanner.BarCodeTypes.EAN13,
                BarCodeScanner.BarCodeTypes.Code128, BarCodeScanner.BarCodeTypes.Code128auto, BarCodeScanner.BarCodeTypes.Code39 };
            // Visibility is checked at send time, so only panels shown now receive the code.
            foreach (OrangePanel p in panels)
                if (p.Visible)
                    p.SendDataForm(-2, typy[cmbEANtyp.SelectedIndex], txtEAN.Text, 0, "");
            // With the clear box checked, emptying the text also disables the Send button through
            // the TextChanged handler.
            if (cbxVymazet.Checked)
                txtEAN.Text = String.Empty;
        }
        #endregion

      
    }
}
