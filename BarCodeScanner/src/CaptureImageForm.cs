using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace BarCodeScanner {
    /// <summary>
    /// Derevní form pro zobrazeni fotky nebo kamery, dedi se na formu, kvuli stejné design
    /// </summary>
    abstract class CaptureImageForm : System.Windows.Forms.Form {
        private bool isPreview;
        /// <summary>
        /// Inicializace managementu fotky nebo kamery
        /// </summary>
        protected abstract void InitImager();
        /// <summary>
        /// Zabrani managementu kamery nebo fotky
        /// </summary>
        protected abstract void CaptureImage();
        /// <summary>
        /// Vypne preview, implementuje potomek
        /// </summary>
        protected abstract void StopPreview();
        /// <summary>
        /// Zpusti preview, implemnetuje potomek
        /// </summary>
        /// <returns>U Symbol vraci vždy true, jinak false pokud by selhal management fotky</returns>
        protected abstract bool StartPreview();
        /// <summary>
        /// Uvolneni potemku managementy fotaku ane kamery
        /// </summary>
        protected abstract void DisposeImager();

        /// <summary>
        /// Overridnuto pro dostane na uvolnení managementu
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing) {
            // The imager is released before the base form so the preview stops before its picture
            // box is disposed.
            DisposeImager();
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region komponenty

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        protected System.Windows.Forms.PictureBox pictureView;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCapture;


        /// <summary>
        /// Opravenni konstuktoru komponent kvůli berku dotnetu na WM5.0
        /// </summary>
        private void InitializeComponent() 
        {
            this.pictureView = new System.Windows.Forms.PictureBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCapture = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureView
            // 
            this.pictureView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureView.Location = new System.Drawing.Point(0, 0);
            this.pictureView.Name = "pictureView";
            this.pictureView.Size = new System.Drawing.Size(318, 295);
            this.pictureView.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(162, 0);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(153, 25);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            // 
            // btnCapture
            // 
            this.btnCapture.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.btnCapture.Location = new System.Drawing.Point(0, 0);
            this.btnCapture.Name = "btnCapture";
            this.btnCapture.Size = new System.Drawing.Size(134, 25);
            this.btnCapture.TabIndex = 3;
            this.btnCapture.Text = "ZACHYTIT";
            this.btnCapture.Click += new System.EventHandler(this.btnCapture_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnCapture);
            this.panel1.Controls.Add(this.btnOK);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 270);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(318, 25);
            // 
            // CaptureImageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(318, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pictureView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CaptureImageForm";
            this.Text = "Capture";
            this.TopMost = true;
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion komponenty

        /// <summary>
        /// kostuktor okna, nastaví se celá obrazovka, panel s tlacitkama se natykne na velikost panelu, inicializace imageru, zminta velikosti na celou obrazovku, vypni preview
        /// </summary>
        internal CaptureImageForm() {
            components = null;
            // Components must exist before InitImager, because StartPreview draws into
            // pictureView.
            InitializeComponent();
            this.Location = new Point(0, 0);
            // The dialog covers the whole primary screen regardless of its designed size.
            this.Size = Screen.PrimaryScreen.Bounds.Size;
            panel1.Resize += new EventHandler(panel1_Resize);
            InitImager();
            _StartPreviewScreen();

        }

        /// <summary>
        /// Kod pro zpuštění preview
        /// </summary>
        private void _StartPreviewScreen() {
            // When the preview cannot start, a placeholder image is shown and capture is still
            // allowed.
            if(!StartPreview()) pictureView.Image = BarCodeScanner.Properties.Resources.viewNotAvailable;
            //nastav text na zachytit
            isPreview = true;
            btnOK.Enabled = false;
            // The previous photo is dropped so pressing Capture again cannot return a discarded
            // picture.
            _PictureStream = null;
            btnCapture.Text = "Zachytit";
        }

        private void panel1_Resize(object sender, EventArgs e) {
            if (panel1.Controls.Count > 0) {
                // Splits the width evenly with one-pixel gaps; for width 318 and two buttons, w is
                // (318-2+1)/2 = 158.
                int w = (panel1.Width - panel1.Controls.Count + 1) / panel1.Controls.Count; // pro vyoh
                int l = 1;
                foreach (Control v in panel1.Controls) {
                    v.Size = new Size(w, panel1.Height - 2);
                    v.Location = new Point(l, 1); // aby byli vidat okraje
                    l += w + 1;
                }
            }
        }


        private MemoryStream _PictureStream;
        internal MemoryStream Picture {
            get { return _PictureStream; }
        }

        private void btnCapture_Click(object sender, EventArgs e) {
            // The same button captures in preview mode and discards the photo otherwise.
            if (isPreview) CaptureImage();
            else _StartPreviewScreen();
        }
        /// <summary>
        /// Nastaveni bitmapy fotky pro potomka
        /// </summary>
        /// <param name="image"></param>
        protected void SetCapturedImage(Image image) {
            // The photo is kept as a JPEG so Picture has the same format whichever setter a
            // subclass uses.
            _PictureStream = new MemoryStream();
            image.Save(_PictureStream, System.Drawing.Imaging.ImageFormat.Jpeg);
            _SetVisibleData(image);
        }
        /// <summary>
        /// vyvola nastaveni fotky v gui
        /// </summary>
        /// <param name="image"></param>
        private void _SetVisibleData(Image image) {
            // The preview is stopped before the still image replaces it in the picture box.
            StopPreview();
            pictureView.Image = image;
            btnCapture.Text = "Zahodit";
            btnOK.Enabled = true;
            isPreview = false;
        }

        /// <summary>
        /// Do memory streamu se ulozi buffer streamu, ale symbol ten streak pouzie jako memory stram, tak takhle to je ok, jinak by se musel strea nakopirovat do jine pameti, coz bude tezke
        /// </summary>
        /// <param name="stream"></param>
        protected void SetCapturedStream(System.IO.MemoryStream stream) {
            _PictureStream = stream;
            // The bitmap is read from the same stream that Picture returns, so the stream must not
            // be disposed while the form shows it.
            _SetVisibleData(new Bitmap(stream));
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);
            // zruseni okna pomoci ECS
            if (e.KeyCode == Keys.Escape) {
                e.Handled = true;
                DialogResult = DialogResult.Cancel;
            }
        }
    }
}
