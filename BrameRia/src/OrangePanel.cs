using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Base;
using Base.Trace;
using BarCodeScanner;

namespace BrameRia
{
    /// <summary>
    /// One of the two screens of Form1. It draws a TermForm from the server as controls, answers
    /// Enter, Esc, clicks, the browser and the scanner, and sends the filled form back through
    /// Form1.port. After sending, the form waits for the server (IsSentToServer) until the next one
    /// is drawn.
    /// </summary>
    public class OrangePanel : Panel
    {
        public delegate void CheckCloseHandler(ref CancelEventArgs e);
        /// <summary>
        /// Asked before Esc closes the client from a form with XTlacitko; setting Cancel keeps it open.
        /// </summary>
        public event CheckCloseHandler CheckCloseApplication;

        private TermForm _TermForm;
        /// <summary>
        /// Set when a key sent the form, so Form1 swallows the key's character without the beep.
        /// </summary>
        public bool HotKeyPressed = false;

        public OrangePanel()
        {
            this.Dock = DockStyle.Fill;
        }

        public bool IsSentToServer
        {
            get { return _TermForm != null && _TermForm.isSentToServer; }
        }

        private void _Vycisti()
        {
            if (_TermForm != null)
                _TermForm.Dispose();
            _TermForm = null;
            while (this.Controls.Count > 0)
                this.Controls[0].Dispose();
        }

        public void ShowOfflineScreen()
        {
            _Vycisti();
            Label l = new Label();
            l.Text = "Offline" + Environment.NewLine + "Čekám na spojení se serverem";
            l.TextAlign = ContentAlignment.MiddleCenter;
            l.Dock = DockStyle.Fill;
            this.Controls.Add(l);
        }

        /// <summary>
        /// Replaces the old form with the new one; an object whose control cannot be made is left out.
        /// </summary>
        public void CreateForm(TermForm defForm)
        {
            using (TraceScope t = Program.Trace.CreateScope("CreateForm", this))
            {
                this.SuspendLayout();
                _Vycisti();
                _TermForm = defForm;
                this.BackColor = defForm.Barva;
                List<Control> pozadi = new List<Control>();
                foreach (TFControl c in defForm)
                {
                    try
                    {
                        Control ctl = _VytvorPrvek(c);
                        ctl.TabIndex = this.Controls.Count;
                        this.Controls.Add(ctl);
                        if (c is TBevel || c is TLine)
                            pozadi.Add(ctl);
                    }
                    catch (Exception ex)
                    {
                        t.WriteCaughtException(ex);
                    }
                }
                foreach (Control ctl in pozadi)
                    ctl.SendToBack();
                this.ResumeLayout();
            }
        }

        private Control _VytvorPrvek(TFControl c)
        {
            Control ctl;
            if (c is TBrowser)
            {
                OrangeGrid grid = new OrangeGrid((TBrowser)c);
                grid.SendDataEvent += new OrangeGrid.SendDataHandler(_Grid_SendData);
                grid.CurrentCellChanged += new EventHandler(_Grid_CurrentCellChanged);
                return grid;
            }
            if (c is TComboBox)
                return new OrangeComboBox((TComboBox)c);
            if (c is TButton)
            {
                ctl = new FastButton(c.Text);
                ctl.Click += new EventHandler(_Tlacitko_Click);
            }
            else if (c is TEdit)
            {
                OrangeTextBox edit = new OrangeTextBox();
                edit.TypVstupu = ((TEdit)c).TypVstupu;
                edit.Text = ((TEdit)c).Data;
                ctl = edit;
            }
            else if (c is TMemo)
            {
                OrangeMemoBox memo = new OrangeMemoBox();
                memo.ScrollBars = ScrollBars.Vertical;
                memo.Text = ((TMemo)c).Data;
                ctl = memo;
            }
            else if (c is TCheckBox)
            {
                CheckBox chk = new CheckBox();
                chk.Text = c.Text;
                chk.Checked = ((TCheckBox)c).Checked;
                ctl = chk;
            }
            else if (c is TLabel)
                ctl = new Label() { Text = c.Text };
            else if (c is TLine)
                ctl = new Panel() { BackColor = Color.Black, Height = 1 };
            else if (c is TBevel)
                ctl = new Panel() { BorderStyle = BorderStyle.Fixed3D };
            else if (c is TImage)
                ctl = new PictureBox() { Image = ((TImage)c).Obrazek, SizeMode = PictureBoxSizeMode.StretchImage };
            else
            {
                ctl = new PictureBox() { BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
                ctl.MouseDown += new MouseEventHandler(_Kresba_MouseDown);
                ctl.MouseMove += new MouseEventHandler(_Kresba_MouseMove);
                ctl.Paint += new PaintEventHandler(_Kresba_Paint);
            }
            c.setSharedAttributes(ctl);
            return ctl;
        }

        private void _Tlacitko_Click(object sender, EventArgs e)
        {
            SendDataForm(((TFControl)((Control)sender).Tag).ID);
        }

        private void _Grid_SendData(int id, int exitCode, string exitParam)
        {
            SendDataForm(id, BarCodeTypes.Unknown, String.Empty, exitCode, exitParam);
        }

        private void _Grid_CurrentCellChanged(object sender, EventArgs e)
        {
            OrangeGrid grid = (OrangeGrid)sender;
            ((TBrowser)grid.Tag).SetFocusedIndex(grid.CurrentRowIndex);
        }

        // Tah zacina stiskem a pokracuje tazenim se stisknutym tlacitkem
        private void _Kresba_MouseDown(object sender, MouseEventArgs e)
        {
            ((TDrawBox)((Control)sender).Tag).Tahy.Add(new List<Point>());
            _Kresba_MouseMove(sender, e);
        }

        private void _Kresba_MouseMove(object sender, MouseEventArgs e)
        {
            TDrawBox box = (TDrawBox)((Control)sender).Tag;
            if (e.Button != MouseButtons.Left || box.Tahy.Count == 0)
                return;
            box.Tahy[box.Tahy.Count - 1].Add(e.Location);
            ((Control)sender).Invalidate();
        }

        private void _Kresba_Paint(object sender, PaintEventArgs e)
        {
            foreach (List<Point> tah in ((TDrawBox)((Control)sender).Tag).Tahy)
                if (tah.Count > 1)
                    e.Graphics.DrawLines(Pens.Black, tah.ToArray());
        }

        /// <summary>
        /// Enter sends the focused button or else the default one, Esc the cancel button; Esc on a
        /// form with XTlacitko and no cancel button offers to close the client. Enter stays with a
        /// memo, a browser and an Enter-as-Tab combo.
        /// </summary>
        public void KeydownExtern(KeyEventArgs e)
        {
            if (_TermForm == null)
                return;
            Control focused = GetFocusedControl();
            TFControl cil = null;
            if (e.KeyCode == Keys.Return)
            {
                if (focused is OrangeGrid)
                    HotKeyPressed = true;
                if (focused is OrangeMemoBox || focused is OrangeGrid || (focused is OrangeComboBox && ((TComboBox)focused.Tag).EnterAsTab))
                    return;
                cil = focused is Button ? (TFControl)focused.Tag : _TermForm.getDefaultButton();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                cil = _TermForm.getCancelButton();
                if (cil == null && _TermForm.EscapeToExit)
                {
                    e.Handled = true;
                    CancelEventArgs ce = new CancelEventArgs();
                    if (CheckCloseApplication != null)
                        CheckCloseApplication(ref ce);
                    if (!ce.Cancel)
                        this.FindForm().Close();
                    return;
                }
            }
            if (cil != null && cil.Prvek != null && cil.Prvek.Enabled)
            {
                e.Handled = true;
                HotKeyPressed = true;
                SendDataForm(cil.ID);
            }
        }

        public void SendDataForm(int id)
        {
            SendDataForm(id, BarCodeTypes.Unknown, String.Empty, 0, String.Empty);
        }

        /// <summary>
        /// Sends the form once: [DefForm] with the exit data and scan, then [Objekt1..n] with each
        /// object's WriteToIni. A scan (id -2) on a form without Scanner is not sent. The scanner,
        /// stopped by Form1.device_OnScan, is switched on again in any case.
        /// </summary>
        public void SendDataForm(int id, BarCodeTypes type, string data, int exitCode, string exitParam)
        {
            using (TraceScope t = Program.Trace.CreateScope("SendDataForm", this, "id = {0}, code = {1}", id, exitCode))
            {
                try
                {
                    if (_TermForm == null || _TermForm.isSentToServer || (id == -2 && !_TermForm.Scanner))
                        return;
                    _TermForm.ExitObjID = id;
                    _TermForm.ExitCode = exitCode;
                    _TermForm.ExitParam = exitParam;
                    _TermForm.ScannerData = data;
                    _TermForm.ScannerDataType = type;

                    IniString ini = new IniString();
                    IniSection def = new IniSection();
                    def.Add("ID", _TermForm.ID.ToString());
                    def.Add("SysName", _TermForm.SysName ?? String.Empty);
                    def.Add("ExitObjID", id.ToString());
                    def.Add("ExitCode", exitCode.ToString());
                    def.Add("ExitParam", exitParam);
                    def.Add("ScannerData", data);
                    def.Add("ScannerDataType", _TermForm.GetScannerDataType());
                    ini.Add("DefForm", def);
                    for (int i = 0; i < _TermForm.Count; i++)
                    {
                        IniSection sekce = new IniSection();
                        _TermForm[i].WriteToIni(ref sekce);
                        ini.Add("Objekt" + (i + 1), sekce);
                    }
                    _TermForm.isSentToServer = true;
                    Form1.port.SendData(ini);
                }
                catch (Exception ex)
                {
                    t.WriteCaughtException(ex);
                }
                finally
                {
                    MobileDevice.Scanner.ScannerStartStop(true);
                }
            }
        }

        /// <summary>
        /// Gives the server's active object (AktivniPoleID) the focus, or else the first one that
        /// takes it.
        /// </summary>
        public new bool Focus()
        {
            TFControl c = _TermForm != null ? _TermForm.getFocusedControl() : null;
            if (c != null && c.Prvek != null && c.Prvek.CanFocus)
                return c.Prvek.Focus();
            return this.SelectNextControl(null, true, true, true, false);
        }

        public Control GetFocusedControl()
        {
            foreach (Control c in this.Controls)
                if (c.ContainsFocus)
                    return c;
            return null;
        }

        public void PlayFormSound()
        {
            if (_TermForm == null)
                return;
            if (_TermForm.Zvuk == TypZvuku.Varovani)
                MobileDevice.Notification.BeepVibrate(MobileDevice.SoundType.Warning);
            else if (_TermForm.Zvuk == TypZvuku.Chyba)
                MobileDevice.Notification.BeepVibrate(MobileDevice.SoundType.Error);
        }
    }
}
