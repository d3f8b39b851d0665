/*
 * Service menu shown over the main form with buttons to close the application, toggle the
 * on-screen keyboard on Windows CE and open the scanner emulator. While open it takes the topmost
 * position from its owner and gives it back on close; while the emulator is open it steps back so
 * the emulator stays visible. Buttons depend on platform and scanner presence, and off Windows CE
 * the menu is sized and centred on the owner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BarCodeScanner;
using Base;
using Base.Trace;

namespace BrameRia
{
    public class ServisMenu : Form
    {
        /// <summary>
        /// Remembers whether the owner was topmost, so OnClosed restores only a state that existed.
        /// </summary>
        private bool _OwnerTopMost = false;
        private Form1 _Owner;

        public ServisMenu(Form1 owner) : base()
        {
            _Owner = owner;
            _OwnerTopMost = _Owner.TopMost;
            if (_OwnerTopMost)
                owner.TopMost = false;
            InitializeComponent();
            if (Form1.platforma != PlatformID.WinCE)
                base.Size = new Size((int)(_Owner.Size.Width * 0.7), _Owner.Size.Height / 2);

            BtnKeyBoardtext();
            base.TopMost = true;
            // Showing here means constructing the menu opens it.
            base.Show();
            base.BringToFront();
        }

        public void InitScannerEmulator()
        {
            base.TopMost = false;
            base.SendToBack();
            List<OrangePanel> p = new List<OrangePanel>();
            // Only direct children of the owner whose exact type is OrangePanel are collected;
            // derived types are skipped.
            foreach (Control c in _Owner.Controls)
            {
                if (c.GetType() == typeof(OrangePanel))
                {
                    p.Add((OrangePanel)c);
                }
            }
            em = new ScannerEmulator(p);
            em.Closed += new EventHandler(em_Closed);
            em.Show();
        }

        /// <summary>
        /// Disposes the emulator as soon as it closes and drops the reference, so each press of the
        /// scanner button builds a fresh one; the menu then returns to the top.
        /// </summary>
        private void em_Closed(object sender, EventArgs e)
        {            
            ((Form)sender).Dispose();
            em = null;
            base.TopMost = true;
            base.BringToFront();
            // BringToFront only raises the menu; Focus gives it the keys back, so Esc closes it.
            base.Focus();
        }

        private void BtnKeyBoardtext()
        {
            // btnKeyBoard exists only on Windows CE, so elsewhere the label update does nothing.
            if (btnKeyBoard != null)
            {
                if (BarCodeScanner.MobileDevice.SIP.Enabled)
                    btnKeyBoard.Text = "Hide KeyBoard";
                else
                    btnKeyBoard.Text = "Show KeyBoard";
            }
        }

        private void btnScanner_Click(object sender, EventArgs e)
        {
            InitScannerEmulator();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            using (TraceScope trcScope = Program.Trace.CreateScope("ButtonClick", this))
            {
                try
                {
                    // Topmost is dropped while the owner closes, so windows shown meanwhile are
                    // not held behind the menu, and is then set back to true.
                    base.TopMost = false;
                    _Owner.CloseFormUSER();
                    base.TopMost = !base.TopMost;
                }
                catch (System.ObjectDisposedException)
                {
                    // In win desktop it created a exception.
                }
                catch (Exception ex)
                {
                   trcScope.WriteCaughtException(ex);
                }
            }
        }

        private void btnKeyBoard_Click(object sender, EventArgs e)
        {
            // The label is refreshed from the input panel state after the owner toggles it, then
            // the menu closes.
            _Owner.InitKeyBoard();
            BtnKeyBoardtext();
            base.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            using (TraceScope trcScope = Program.Trace.CreateScope("OnClosed", "ServiceMenu"))
            {
                try
                {
                    base.TopMost = false;
                    if (_OwnerTopMost)
                        _Owner.TopMost = true;
                    // The owner gets the keys back: Activate asks the window manager, Focus gives
                    // them where there is none.
                    _Owner.Activate();
                    _Owner.Focus();
                }
                catch (Exception ex)
                {
                    trcScope.WriteCaughtException(ex);
                }
                finally
                {
                    // Called in finally so the Closed event still fires when restoring the owner
                    // fails.
                    base.OnClosed(e);
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            if (Form1.platforma != PlatformID.WinCE)
            {
                // Centres on the owner: an owner at (0,0) sized 480x640 with a 336x320 menu gives
                // (72,160).
                int x = _Owner.Location.X + ((_Owner.Width / 2) - (base.Width / 2));
                int y = _Owner.Location.Y + ((_Owner.Height / 2) - (base.Height / 2));
                base.Location = new Point(x, y);

                if (_Panel.Controls.Count > 0)
                {
                    // Client height is cut to the bottom of the last control in the panel plus 2
                    // pixels.
                    Control pos = _Panel.Controls[_Panel.Controls.Count - 1];
                    base.ClientSize = new Size(base.ClientSize.Width, pos.Location.Y + pos.Height + 2);
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Reached even when a button has focus, because InitializeComponent sets KeyPreview.
            if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                this.Close();
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private MainMenu mainMenu1;
        private ControlPanel _Panel;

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() 
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            List<Button> btns = new List<Button>();
            // 
            // panel1
            // 
            this._Panel = new ControlPanel(DockStyle.Top, false);
            this._Panel.Location = new Point(0, 0);
            // 
            // form1
            //             
            this.SuspendLayout();
            // 
            // btnClose
            // 
            btnClose = new Base.FastButton("Close TormeTo");
            this.btnClose.Name = "btnClose";
            this.btnClose.TabIndex = 0;
                        
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnKeyBoard
            // 
            btns.Add(this.btnClose);            
            if (Form1.platforma == PlatformID.WinCE)
            {
                btnKeyBoard = new Base.FastButton();
                this.btnKeyBoard.Name = "btnKeyBoard";
                this.btnKeyBoard.TabIndex = 1;
                this.btnKeyBoard.Text = "Show KeyBoard";

                this.btnKeyBoard.Click += new System.EventHandler(this.btnKeyBoard_Click);
                btns.Add(this.btnKeyBoard);
            }
            if (Form1.platforma != PlatformID.WinCE || MobileDevice.HasScanner == false)
            {
                btnScanner = new Base.FastButton("Scanner Emul.");
                this.btnScanner.Name = "btnScanner";
                this.btnScanner.TabIndex = 2;

                this.btnScanner.Click += new System.EventHandler(this.btnScanner_Click);
                btns.Add(this.btnScanner);
            }
                        
            this.MinimizeBox = this.MaximizeBox = false;
            // 
            // ServisMenu
            // 
            this.Controls.Add(_Panel);
            _Panel.AddControls(btns);
            
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "ServisMenu";
            this.Text = "ServisMenu";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The keyboard and scanner buttons are created only on some platforms and may stay null.
        /// </summary>
        private FastButton btnKeyBoard;
        private FastButton btnClose;
        private FastButton btnScanner;
        ScannerEmulator em;

       
    }
}
