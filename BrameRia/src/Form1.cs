using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Drawing;
using Base;
using Base.Trace;
using BarCodeScanner;
using BrameRia;

namespace BrameRia
{
    /// <summary>
    /// Main kiosk form of the client. It keeps two screen panels and shows them in turn, so a new
    /// server form is built on the hidden panel and then swapped in. Scanner, keyboard and battery
    /// events are marshalled onto the UI thread through Invoke.
    /// </summary>
    public class Form1 : Base.MessagingCE.MessagingCEForm
    {
        /// <summary>
        /// This text is also the window title that _KontrolaSpusteni searches for with FindWindow,
        /// so changing it breaks the single-instance check.
        /// </summary>
        const string TEXT_FORMU = "TormeTo";
        private MainMenu mainMenu1;
        private TCPPort.OnDefFormReceiveHandler portOnDefFormReceived;
        private EventHandler portOnExitClient;
        private TCPPort.ConnectionStateHandler portConnectionStateChanged;
        private Base.Trace.TraceScope _FormScope;
        private OrangePanel _ActiveScreen;
        private OrangePanel _Screen1;
        private OrangePanel _Screen2;
        private TermForm _TermForm;
        private TermForm _TermFormPrepare;

        public static TCPPort port; 
        private Base.Timer showFormTimer;
        private Base.Timer BatteryTimer;
        private Base.Timer closeButtonTimer; 
        private Base.Timer keyBoardlabelTimer; 
        public static PlatformID platforma = new PlatformID();

        private Base.FastButton btnCloseClient;
        private Label lBattery;
        private Label KeyStatusLabel;

        /// <summary>
        /// The form size as it was after the device-specific sizing in _MyInitialize. The battery
        /// label is placed against this height.
        /// </summary>
        private static Size FormSize; 

        /// <summary> 
        /// Uvolněte všechny používané prostředky.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Works out the directory of the executing module once and caches it. It is used to locate
        /// client.txt.
        /// </summary>
        public static string AppPath 
        {
            get
            {
                if (String.IsNullOrEmpty(Form1._AppPath))
                    Form1._AppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                return Form1._AppPath;
            }
        }
        private static string _AppPath;

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Vyžaduje se objekt - proměnná návrháře.
        /// </summary>
        PictureBox cross = new PictureBox();

        /// <summary>
        /// Metoda vyžadovaná pro podporu návrháře - neupravovat
        /// obsah této metody v editoru kódu.
        /// </summary>
        private void InitializeComponent()
        {
            this.cross.Image = Properties.Resources.krizek;
            this.cross.Size = new Size(25, 25);
            this.cross.Visible = true;
            this.cross.Location = new Point(this.Width - cross.Width, 0);
            this.Controls.Add(cross);
            this.cross.Click += new EventHandler(cross_Click);

            this.btnCloseClient = new Base.FastButton();
            this.Controls.Add(btnCloseClient);
            this.btnCloseClient.Dock = DockStyle.Bottom;
            this.btnCloseClient.Height = 30;
            this.btnCloseClient.Text = "Ukončit klienta";
            this.btnCloseClient.Click += new EventHandler(cross_Click);

            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            // 
            // Form1 
            // 
            this.SuspendLayout();
            this.KeyPreview = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(348, 455);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Form1";
            this.Text = TEXT_FORMU;
            this.Icon = Properties.Resources.c3;
            this.ResumeLayout(false);
        }


        #endregion


        /// <summary>
        /// The order matters. The trace scope must exist before _MyInitialize writes to it, and
        /// InitializeComponent must create btnCloseClient before _MyInitialize calls
        /// ShowCloseButton.
        /// </summary>
        public Form1() : base(true, false)
        {
            _FormScope = Program.Trace.CreateScope(TEXT_FORMU, "Form1");
            Base.Others.CreateGrafikaFromForm(this);
            InitializeComponent();
            _MyInitialize();
            _CreateShortCut2Startup();
        }

        /// <summary>
        /// _MyInitialize - loose deferred initializations in Window CE before connecting to server
        /// </summary>
        private void _MyInitialize() 
        {
            using (TraceScope t = Program.Trace.CreateScope("_MyInitialize", this))
            {
                try
                {
                    port = new TCPPort();
                    //conneciton evants
                    portOnDefFormReceived = new TCPPort.OnDefFormReceiveHandler(port_OnDefFormReceived);
                    portOnExitClient = new EventHandler(port_ExitClient);
                    portConnectionStateChanged = new TCPPort.ConnectionStateHandler(port_ConnectionStateChanged);
                    port.OnDefFormReceived += portOnDefFormReceived;
                    port.OnExitClient += portOnExitClient;
                    port.ConnectionStateChanged += portConnectionStateChanged;

                    _Screen1 = new OrangePanel();
                    _Screen2 = new OrangePanel();
                    // Screen1 starts as the visible, active panel. GenerujFormular later builds
                    // into whichever panel is hidden.
                    _ActiveScreen = _Screen1;
                    this.Controls.Add(_Screen1);
                    this.Controls.Add(_Screen2);
                    _Screen1.Visible = true;
                    _Screen2.Visible = false;
                    _Screen1.CheckCloseApplication += CheckCloseApplication;
                    _Screen2.CheckCloseApplication += CheckCloseApplication;

                    //timer state batery
                    BatteryTimer = new Base.Timer(new TimerCallback(this.BatteryCallback));

                    //pamtovani doby zobrazeni ovladaciho prvku pro zobrazeni close buttonu na klienkovskem pc
                    closeButtonTimer = new Base.Timer(new TimerCallback(this.CloseButtonTimerCallBack));
                    // With the connection down, the full-width close button is shown again 10 s
                    // after the connection drops, through ShowCloseButton.
                    closeButtonTimer.Interval = 1000 *10;
                    // Shows the close button before any connection exists, so the client can be
                    // closed while it is offline.
                    this.ShowCloseButton();

                    BarCodeScanner.MobileDevice.InitCurrentDevice();


                    // On the handheld the form goes full-screen and topmost, and it wires up the
                    // scanner, key-state and battery handlers. On a desktop it becomes a sizable
                    // 245x360 window without them.
                    if (BarCodeScanner.MobileDevice.IsWinCE)
                    {
                        this.TopMost = true;

                        //battery
                        if (cIni.StavBaterie > 0)
                        {
                            BatteryTimer.Interval = 1000*60;
                            BatteryTimer.Start();
                        }

                        //scaner 
                        BarCodeScanner.MobileDevice.Scanner.OnScan += device_OnScan;

                        //key
                        BarCodeScanner.MobileDevice.KeyBoard.DisplayKeyShortCuts = false;
                        BarCodeScanner.MobileDevice.KeyBoard.OnKeyStateChanged += KeyBoard_OnKeyStateChanged;


                        //umisteni formu
                        this.Location = new Point(0, 0);
                        this.Size = new Size(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
                    }
                    else
                    {
                        this.FormBorderStyle = FormBorderStyle.Sizable;
                        this.Size = new Size(245, 360);
                        
                    }

                    //keyboard
                    keyBoardlabelTimer = new Base.Timer(new TimerCallback(this.labelTimerCallback));
                    // The key-state overlay disappears 2 s after the last key-state change.
                    keyBoardlabelTimer.Interval = 2000;
                    KeyStatusLabel = new Label();
                    KeyStatusLabel.BackColor = Color.Transparent;
                    KeyStatusLabel.Font = new Font("Arial", 18, FontStyle.Bold);
                    this.Controls.Add(KeyStatusLabel);
                    KeyStatusLabel.SendToBack();


                    _ActiveScreen.ShowOfflineScreen();
                    // FormSize is taken only after the device-specific resize above.
                    FormSize = this.Size;
                    showFormTimer = new Base.Timer(new TimerCallback(this.ShowForm));
                    showFormTimer.Interval = 1000;
                    // Connect runs last, so the event handlers and both screens already exist when
                    // the first callbacks arrive.
                    port.Connect();
                }
                catch (System.Exception ex)
                {
                    t.WriteCaughtException(ex);
                }
            }
        }
         
        #region KEYBOARD INPUT
        /// <summary>
        /// The key-state and timer callbacks can arrive off the UI thread, so they go through
        /// Invoke.
        /// </summary>
        private void KeyBoard_OnKeyStateChanged(object sender, string keyStatus)
        {
            this.Invoke(new KeyboardHandler(DisplayKeyBoardStatus), true);
        }

        private void labelTimerCallback(object state)
        {
            this.Invoke(new KeyboardHandler(DisplayKeyBoardStatus), false);
        }

        /// <summary>
        /// When enable is true, shows the current key state centred on the screen and restarts the
        /// 2 s hide timer. When false, pushes the label behind the other controls instead of
        /// removing it.
        /// </summary>
        private void DisplayKeyBoardStatus(bool enable)
        {
            if (enable)
            {
                KeyStatusLabel.Text = MobileDevice.KeyBoard.CurrentKeyState;
                SizeF size = Base.Others.Grafika.MeasureString(KeyStatusLabel.Text, KeyStatusLabel.Font);
                KeyStatusLabel.Size = new Size(Convert.ToInt32(size.Width) + 5, Convert.ToInt32(size.Height) + 5);
                int x = (Screen.PrimaryScreen.Bounds.Width / 2) - (KeyStatusLabel.Width / 2);
                int y = (Screen.PrimaryScreen.Bounds.Height / 2) - (KeyStatusLabel.Height / 2);
                KeyStatusLabel.Location = new Point(x, y);
                KeyStatusLabel.BringToFront();
                keyBoardlabelTimer.Start(); 
            }
            else
            {
                keyBoardlabelTimer.Stop();
                KeyStatusLabel.SendToBack();
            }
        }
        #endregion

        #region xx
        private void port_ExitClient(object sender, System.EventArgs e)
        {
            this.Invoke(new runfunction(this._Close));
        }

        /// <summary>
        /// Stops all timers before closing, so their callbacks do not Invoke on a form that is
        /// being torn down.
        /// </summary>
        private void _Close()
        {
            showFormTimer.Stop();
            BatteryTimer.Stop();
            closeButtonTimer.Stop();
            keyBoardlabelTimer.Stop(); 
            this.Close();
        }

        /// <summary>
        /// A form with ID 1000001 is shown with a delay of 1 s through showFormTimer. Every other
        /// form is shown immediately. Only the latest form received is kept, in _TermFormPrepare.
        /// </summary>
        private void port_OnDefFormReceived(TermForm defForm)
        {
            _TermFormPrepare = defForm;
            if (defForm.ID == TermForm.FormID_MessageForm)
                showFormTimer.Start();
            else
                ShowForm(null);
        }

        /// <summary>
        /// Also runs as the timer callback, off the UI thread, so the screen is built through
        /// Invoke. Exceptions are swallowed, for example when Invoke is called on a disposed form
        /// during shutdown.
        /// </summary>
        private void ShowForm(Object state)
        {
            try
            {
                showFormTimer.Stop();
                _TermForm = this._TermFormPrepare;
                //defForm Generate 
                this.Invoke(new FormCreateHandler(this.GenerujFormular), new object[] { _TermForm });
            }
            catch
            {
            }
        }

        /// <summary>
        /// GenerujFormular
        /// </summary>
        private void GenerujFormular(TermForm defForm)
        {
            // Any pending image request from the scanner is cancelled before the screens are
            // swapped.
            MobileDevice.Scanner.CancelImageRequest();
            // Builds the new form on the hidden panel and then flips the visibility of both
            // panels. This way the user never sees a half-built form.
            this._ActiveScreen = _Screen1.Visible ? _Screen2 : _Screen1;
            _ActiveScreen.CreateForm(defForm);
            _Screen1.Visible = !_Screen1.Visible;
            _Screen2.Visible = !_Screen2.Visible;
            _ActiveScreen.PlayFormSound();
            this._ActiveScreen.Focus();
        }
        #endregion

        #region Close
        private void CheckCloseApplication(ref CancelEventArgs e)
        {
            e.Cancel = !this.CloseApplication();
        }

        /// <summary>
        /// base.OnResize is not called. While the form is visible, a resize re-sends the init
        /// message and the current form data. Every resize, also the sizing before the form is
        /// shown, moves the cross to the right edge of the client area.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (Visible)
            {
                if (port != null)
                    port.SendInitMessage();
                if (_ActiveScreen != null)
                {
                    _ActiveScreen.SendDataForm(0);
                }
            }
            this.cross.Location = new Point(this.ClientSize.Width - cross.Width, 0);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Shows the soft input panel on the handheld only. If the control would be covered by the
        /// panel, the panel is moved to just above the control. Otherwise it is moved to just below
        /// the control.
        /// </summary>
        public static void ShowInputPanel(System.Windows.Forms.Control control)
        {
            if (BarCodeScanner.MobileDevice.IsWinCE)
            {
                if (control != null)
                {
                    MobileDevice.SIP.UnlockSIP();
                    int X = 0;
                    int Y = 0;
                    Rectangle sipBounds = MobileDevice.SIP.Bounds;

                    //inputCotrol in SIP
                    if (sipBounds.IntersectsWith(control.Parent.RectangleToScreen(control.Bounds)))
                        Y = control.Parent.PointToScreen(control.Location).Y - sipBounds.Height;
                    else
                        Y = control.PointToScreen(new Point(0, control.Height)).Y;

                    MobileDevice.SIP.SetLocation(X, Y);
                }
                BarCodeScanner.MobileDevice.SIP.Enabled = true; 
            }
        }

        /// <summary>
        /// Removes the low-battery label when the charge is above the threshold or mains power is
        /// connected. It creates the label once, with a beep, when the charge is at or below the
        /// threshold on battery, and after that only updates its text.
        /// </summary>
        private void SetBatteryLabel(int procenta, MobileDevice.ACLineStatus ACStatus)
        {
            using (TraceScope t = Program.Trace.CreateScope("SetBatteryLabel", "Form1"))
            {
                try
                {
                    if (procenta > cIni.StavBaterie || ACStatus == MobileDevice.ACLineStatus.Online)
                    {
                        //hide label
                        if (lBattery != null && this.Controls.Contains(lBattery))
                        {
                            this.Controls.Remove(lBattery);
                            lBattery.Dispose();
                            lBattery = null;
                        }
                    }
                    else if (procenta <= cIni.StavBaterie && ACStatus == MobileDevice.ACLineStatus.Offline)
                    {
                        if (lBattery == null)
                        {
                            //create label
                            lBattery = new Label();
                            lBattery.Location = new Point(3, FormSize.Height - lBattery.Height);
                            // The width is measured for the widest text, 100%, so that later text
                            // updates are never clipped.
                            lBattery.Size = new Size((int)(Base.Others.Grafika.MeasureString("Low Battery:100%", lBattery.Font).Width + 2), lBattery.Height);
                            this.Controls.Add(lBattery);
                            lBattery.BackColor = Color.Red;
                            lBattery.BringToFront();
                            MobileDevice.Notification.BeepVibrate(MobileDevice.SoundType.Warning);
                        }
                        if (lBattery != null)
                            lBattery.Text = "Low Battery:" + procenta.ToString() + "%";
                    }

                }
                catch (System.Exception e1)
                {
                    t.WriteCaughtException(e1);
                }
            }
        }

        private bool IsACOnlineBefore = false;
        /// <summary>
        /// Runs on the battery timer. A battery update is passed on at every poll while on battery,
        /// but while on mains power only once, when the change to mains happens, so the label is
        /// removed without repeated Invokes.
        /// </summary>
        private void BatteryCallback(Object state)
        {
            try
            {
                MobileDevice.SYSTEM_POWER_STATUS_EX2 powerStatus;
                if (MobileDevice.GetSystemPowerStatus(out powerStatus) > 0)
                {
                    if ((powerStatus.ACLineStatus == 1 && !IsACOnlineBefore) || powerStatus.ACLineStatus == 0)
                    {
                        Invoke(new BatteryStatusHandler(this.SetBatteryLabel), new object[] { powerStatus.BatteryLifePercent, (MobileDevice.ACLineStatus)powerStatus.ACLineStatus });
                        IsACOnlineBefore = (powerStatus.ACLineStatus == 1);
                    }
                }
            }
            catch (System.ObjectDisposedException) { }
        }
        private delegate void BatteryStatusHandler(int procenta, MobileDevice.ACLineStatus ACStatus);

        private void port_ConnectionStateChanged(bool connected)
        {
            this.Invoke(new TCPPort.ConnectionStateHandler(this.ConnectState), connected);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Print)
            { // UNITECH RELEASE BUTTON
                MobileDevice.Scanner.TriggerOFF();
            }
        }

        /// <summary>
        /// While the current screen is waiting for the server, every typed character is swallowed
        /// with an error beep. A character that belongs to a hot key only clears the HotKeyPressed
        /// flag, without the beep.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (_ActiveScreen != null && _ActiveScreen.IsSentToServer)
            {
                e.Handled = true;
                if (!_ActiveScreen.HotKeyPressed)
                    MobileDevice.Notification.BeepVibrate(MobileDevice.SoundType.Error);
                else
                    _ActiveScreen.HotKeyPressed = false;
            }
        }

        /// <summary>
        /// The order of the branches is significant. The trigger, exit, keyboard and service-menu
        /// keys are handled before any key reaches the screen, and keys never reach a screen that
        /// is waiting for the server.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.None) { return; }
            
            if (e.KeyCode == Keys.Print) 
            { // UNITECH TRIGGER BUTTON
                MobileDevice.Scanner.TriggerOn(); 
            }
            else if ((e.Modifiers == Keys.Alt && e.KeyCode == Keys.F4) || (e.Shift && e.KeyCode == Keys.F2))
            {// exit from user
                this.CloseFormUSER();
            }
            else if (e.KeyCode == cIni.ManualKeyboard
                || (e.KeyCode == Keys.F1 && cIni.TypZarizeni.ToUpper().Equals("UNITECH"))
                || (e.KeyCode == Keys.F10 && cIni.TypZarizeni.ToUpper().Equals("SYMBOL")))
            {
                this.InitKeyBoard();
            }
            else if (e.KeyCode == cIni.Service.KeyCode && e.Modifiers == cIni.Service.Modifiers)
            { // show test menu
                ServisMenu form = new ServisMenu(this);
            }
            else if (_ActiveScreen != null && !_ActiveScreen.IsSentToServer)
            {
                try
                {
                    _ActiveScreen.KeydownExtern(e);
                }
                catch (System.ObjectDisposedException) { }
            }
        }

        #region CLOSE BUTTON
        /// <summary>
        /// Stops the timer so that the show happens once per disconnect period.
        /// </summary>
        private void ShowCloseButton()
        {
            btnCloseClient.BringToFront();
            btnCloseClient.Show();
            closeButtonTimer.Stop();
        }

        private void CloseButtonTimerCallBack(Object state)
        {
            this.Invoke(new runfunction(this.ShowCloseButton));
        }

        /// <summary>
        /// On disconnect, shows the cross at once and starts the 10 s timer for the full close
        /// button. On reconnect, hides both of them.
        /// </summary>
        private void ConnectState(bool connected)
        {
            if (!connected)
            { // zobrazeni close buttonu
                this._FormScope.WriteInfo("Connection failure");
                this.cross.BringToFront();
                this.cross.Show();
                this.closeButtonTimer.Start();
            }
            else
            { // schovani close buttonu
                this.closeButtonTimer.Stop();
                this.cross.Hide();
                this.btnCloseClient.Hide();
                this._FormScope.WriteInfo("Connection established");
            }
        }
        #endregion

        public void CloseFormUSER()
        {
            if (CloseApplication()) { this.Close(); }
        }
        private void cross_Click(object sender,EventArgs e)
        {
            this.CloseFormUSER();
        }

        private void CloseFormServer(string data)
        {
            this.Close();
        }

        /// <summary>
        /// Returns true immediately when no exit password is configured. Otherwise it asks for the
        /// password and compares it without regard to case. TopMost is dropped so the dialog can
        /// show, and it is set back only on a handheld if the check fails.
        /// </summary>
        public bool CloseApplication()
        {
            bool res = false;
            if (!String.IsNullOrEmpty(cIni.HesloUkonceni))
            {
                this.TopMost = false;
                using (InputForm form = new InputForm("Zadejte heslo pro ukončení", String.Empty))
                {
                    form.MaskedText = true;
                    form.TopMost = true;
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        if (form.Value.ToLower().Equals(cIni.HesloUkonceni.ToLower())) 
                            res = true; 
                    }
                }
                if (!res)
                {
                    this.TopMost = (BarCodeScanner.MobileDevice.IsWinCE && res == false);
                }
            }
            else res = true;

            return res;
        }

        /// <summary>
        /// Works as a toggle. It hides the input panel if it is open. Otherwise it opens the panel,
        /// placed next to the focused control only when that control is a TextBox.
        /// </summary>
        public void InitKeyBoard()
        {
            if (BarCodeScanner.MobileDevice.SIP.Enabled)
                BarCodeScanner.MobileDevice.SIP.Enabled = false;
            else
            {//show keyBoard
                Control active = _ActiveScreen != null ? this._ActiveScreen.GetFocusedControl() : null;
                if (active != null && active is TextBox == false)
                    active = null;
                ShowInputPanel(active);
            }
        }

        /// <summary>
        /// The port handlers are unhooked and the timers stopped in finally, so they run even if
        /// Disconnect throws. All errors are swallowed so that closing always reaches
        /// base.OnClosing. The close goes on even when a field fails the validation that the
        /// desktop framework runs before it, as on the device, which runs none.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            try
            {
                using (TraceScope t = Program.Trace.CreateScope("CLOSE FORM1", this))
                { }
                try
                {
                    port.Disconnect();
                }
                finally
                {
                    //uninstall events
                    port.OnDefFormReceived -= portOnDefFormReceived;
                    port.OnExitClient -= portOnExitClient;
                    port.ConnectionStateChanged -= portConnectionStateChanged;
                    
                    //stop timers and dispose scanner
                    showFormTimer.Stop();
                    BatteryTimer.Stop();
                    closeButtonTimer.Stop();
                    keyBoardlabelTimer.Stop();
                    MobileDevice.Dispose();

                    //disconnect trace
                    _FormScope.Dispose();
                }
            }
            catch { }
            e.Cancel = false;
            base.OnClosing(e);
        }
        #endregion

        /// <summary>
        /// Further scans are blocked until the data has been sent. The barcode is passed in a
        /// message as code, then a tab, then type, and OnRetrieveMessage splits it back in that
        /// format.
        /// </summary>
        private void device_OnScan(object sender, BarCodeReaderEventArgs e)
        {
            using (TraceScope ts = Program.Trace.CreateScope("Scanner", this, "data = {0}, type = {1}", e.BarCode, e.CodeType.ToString()))
            {
                MobileDevice.Notification.BeepVibrate(MobileDevice.SoundType.Error);

                Base.MessagingCE.MessagingCEForm.SendMessage(e.BarCode + "\t" + e.CodeType.ToString());// sendback message for interpretation
                e.AllowNextScan = false;  // na prevez ji dalsi cteni - tzn. cte se az po letuspesnem odeslani behem interpretace pres SendDataForm
            }
        }
    
		//Vyvola se zdeddeneho formu
        public override void OnRetrieveMessage(string message)
        {
            // The message must have the format code, tab, type. A message without a tab, or with
            // an unknown type name, throws at cb[1] or at Enum.Parse. -2 is passed as the first
            // argument to SendDataForm.
            if (_ActiveScreen != null)
            {
                string[] cb = message.Split('\t');
                BarCodeScanner.BarCodeTypes bcd = (BarCodeScanner.BarCodeTypes)Enum.Parse(typeof(BarCodeScanner.BarCodeTypes), cb[1], true);
                _ActiveScreen.SendDataForm(-2, bcd, cb[0], 0, "");
            }
        }

        /// <summary>
        /// Provede kontrole běhu klienta
        /// </summary>
        /// <returns><c>true</c> pokud není klient spuštěn jinak <c>false</c></returns>
        public static bool _KontrolaSpusteni() 
        {
            int hWnd = 0;
            try {
                hWnd = Base.ExternalFunctions.Coredll.FindWindow("#NETCF_AGL_BASE_", TEXT_FORMU);
            }
            catch (System.DllNotFoundException) { }
            catch (System.MissingMethodException) { }
            if (hWnd > 0) 
                return false;
            else
                return true;
        }

        /// <summary>
        /// V případě že to je vlastně na konečném zařízení vytvoří odkaz k programu z nabídky (start menu)
        /// </summary>
        private void _CreateShortCut2Startup()
        {
            using (TraceScope t = Program.Trace.CreateScope("CreateShortCut2Startup", this))
            {
                if (BarCodeScanner.MobileDevice.IsWinCE && !String.IsNullOrEmpty(cIni.HesloUkonceni))
                {
                    try
                    {
                        string spath;
                        spath = BarCodeScanner.MobileDevice.GetSpecialFolderPath(BarCodeScanner.MobileDevice.SpecialFolder.Startup);
                        if (!String.IsNullOrEmpty(spath))
                        {
                            Assembly a = Assembly.GetExecutingAssembly();
                            spath = System.IO.Path.Combine(spath, a.GetName().Name + ".lnk");
                            if (!File.Exists(spath))
                            {
                                Base.Others.CreateLink(a.GetModules()[0].FullyQualifiedName, spath, null);
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        t.WriteCaughtException(e);
                    }
                }
            }
        }
        private delegate void KeyboardHandler(bool enabled);
        private delegate void runfunction();
        private delegate void FormCreateHandler(TermForm defForm);


    }
}
