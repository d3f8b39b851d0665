/*
 * Builds a common window shell for forms derived from MessagingCEForm: size and position taken
 * from the calling form, background colouring, and, in full-screen mode, a custom caption with
 * keyboard-state text, WiFi and battery icons, a keyboard toggle and a close button. The
 * constructor runs the virtual Init hook, records the caller and the platform, and places the
 * window. OnLoad then colours the control tree, builds the caption through SetWindowAppearance and
 * defers LoadNewFormAfter with BeginInvoke. The WiFi and battery icons are redrawn from device
 * events whose handlers are removed in Dispose, and their bitmaps are cached in static fields
 * shared by all instances. While this form is shown its caller is hidden; on close the caller
 * takes this form's bounds and is shown again.
 */
using System;
using Base;
using System.Drawing;
using System.Reflection;
using BarCodeScanner;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Base.MessagingCE;

namespace Base
{
    /// <summary>
    /// DesignerCategory("Code") makes the Visual Studio designer open this class as code instead of
    /// as a form surface.
    /// </summary>
    [DesignerCategory("Code")]
    public class FBase : MessagingCEForm
    {
        /// <summary>
        /// Keeps the messaging choice and never creates a main menu.
        /// </summary>
        public FBase(bool messaging)
            : this(messaging, false)
        { }

        /// <summary>
        /// Turns messaging on and never creates a main menu.
        /// </summary>
        public FBase()
            : this(true, false)
        { }

        #region Text
        /// <summary>
        /// Used by the Text setter to flatten titles onto one line.
        /// </summary>
        public const string CR = "\r\n";
        public const char TAB = '\t';
        #endregion

        #region Color
        /// <summary>
        /// Static, so it is shared by every form; CustomColor returns it while no per-form colour
        /// has been set.
        /// </summary>
        protected static Color DefaultColor = SystemColors.Control;

        private Color _CustomColor = Color.Empty;
        /// <summary>
        /// Barva pozadí formu
        /// </summary>
        public Color CustomColor
        {
            get
            {
                // Color.Empty marks "not set", so assigning Color.Empty also brings back the
                // shared default.
                if (_CustomColor == Color.Empty) return DefaultColor;
                else return _CustomColor;
            }
            set
            {
                _CustomColor = value;
            }
        } 
        #endregion

        /// <summary>
        /// Vrací, jestli byl stisknut Enter
        /// </summary>
        public static bool IsPressedEnter(KeyPressEventArgs e)
        {
            // Only a carriage return passes; since '\r' is itself a control character, the first
            // test never rejects it.
            return char.IsControl(e.KeyChar) & e.KeyChar == '\r';
        }

        #region Form

        // Volající formulář
        protected Form Caller;
        // Operační systém
        protected PlatformID Platform;

        /// <summary>
        /// Read by SetWindowAppearance: when false, the full-screen caption gets no close button
        /// and the button it built is disposed.
        /// </summary>
        protected bool CloseBox = true;
        /// <summary>
        /// Created by the constructor when createMainMenu is true, or by SetWindowAppearance on
        /// Windows Mobile in windowed mode; set to null in full-screen mode.
        /// </summary>
        protected MainMenu HlavniMenu;
        /// <summary>
        /// Static and null until assigned, so forms built before it is set get a null Icon.
        /// </summary>
        public static Icon DefaultIcon = null;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public FBase(bool messaging, bool createMainMenu)
            : base(messaging)
        {
            SuspendLayout();
            // Init is virtual and runs before the derived constructor body, so overrides can only
            // set state such as CloseBox that later steps read; derived fields that are
            // initialised in the constructor body are not yet set.
            Init();
            // Lets the form see keys before its controls, so OnKeyDown can handle Escape and track
            // the Control key for the whole form.
            KeyPreview = true;

            // aktuální okno na kterej převezme location a size
            Caller = LastOpenedForm;

            Icon = DefaultIcon;

            // OperatingSystem
            this.Platform = Environment.OSVersion.Platform;
            switch (Platform)
            {
                // On CE the window cannot be minimized or maximized; every other platform gets a
                // fixed 480x640 client area.
                case PlatformID.WinCE:
                    // zakážeme maximalizaci okna
                    MaximizeBox = false;
                    MinimizeBox = false;
                    break;

                default:
                    // nastavime pevnou velikost formu pro primitive OS
                    ClientSize = new Size(480, 640);
                    break;
            }

            // HlavniMenu can only be non-null here if Init assigned it, and such a menu is not
            // attached by this step.
            if (createMainMenu && HlavniMenu == null)
            {
                HlavniMenu = new MainMenu();
                Menu = HlavniMenu;
            }

            // A full-screen form draws its own caption buttons, so the system control box is
            // hidden.
            ControlBox = !FullScreenMode;

            // Places the window before layout resumes; SetWindowAppearance calls this again once
            // the border style has changed.
            SetWindowPosition();
            ResumeLayout(false);
        }

        public virtual void Init() { }

        #endregion

        #region Klávesnice
        // text zobrazující stav směny - zobrazuje se v pravém horním rohu
        AdvancedLabel _KeyBoardStatuslabel = null;
        /// <summary>
        /// The label exists only after a full-screen SetWindowAppearance. The step is skipped when
        /// the keyboard state text is null or empty, so the previous text stays.
        /// </summary>
        public void SetKeyBoardStatus()
        {
            if (_KeyBoardStatuslabel != null && !string.IsNullOrEmpty(MobileDevice.KeyBoard.CurrentKeyState))
            {
                _KeyBoardStatuslabel.Text = MobileDevice.KeyBoard.CurrentKeyState;
                // Widens the label to the measured text plus 5 pixels and keeps its height, so a
                // longer state string does not get clipped.
                using (Graphics g = Others.CreateGraphicsFromForm(this))
                    _KeyBoardStatuslabel.Size =
                        new Size(
                                 (int)g.MeasureString(_KeyBoardStatuslabel.Text, _KeyBoardStatuslabel.Font).Width + 5,
                                 _KeyBoardStatuslabel.Height);
                _KeyBoardStatuslabel.Refresh();
            }
        }
        #endregion

        #region Caption

        /// <summary>
        /// Non-null only in full-screen mode; it is rebuilt each time SetWindowAppearance runs.
        /// </summary>
        ActiveCaption _Caption = null;
        Others.TransparentPictureBox _WiFiIndikator = null;
        /// <summary>
        /// Last level drawn by the event handlers; an event carrying the same level does not redraw
        /// the icon.
        /// </summary>
        int _WiFiIndikatorLevel = 0;
        Others.TransparentPictureBox _BatteryIndikator = null;
        int _BatteryIndikatorLevel = 0;

        /// <summary>
        /// Called from OnLoad. It can be called again to rebuild the window after FullScreenMode
        /// changes, because any existing caption is removed and disposed first.
        /// </summary>
        protected void SetWindowAppearance()
        {
            Cursor OriginCursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Used only to measure text heights and disposed near the end of the try block.
                Graphics g = Others.CreateGraphicsFromForm(this);

                // uzivatelsky caption - odstranime pokud existuje
                if (Controls.Contains(_Caption))
                {
                    Controls.Remove(_Caption);
                    _Caption.Dispose();
                    _Caption = null;
                }

                // Resets the state first so that a form that was maximized earlier is not left
                // maximized in full-screen mode.
                WindowState = FormWindowState.Normal;

                if (FullScreenMode)
                {
                    Menu = null;
                    FormBorderStyle = FormBorderStyle.None;

                    List<Control> buttons = new List<Control>();
                    // tlacitko pro zavreni okna
                    Button closeButton = new Button();
                    closeButton.Font = new Font(closeButton.Font.Name, closeButton.Font.Size, FontStyle.Bold);
                    closeButton.Text = "X";
                    SizeF SzF = g.MeasureString(closeButton.Text, closeButton.Font);
                    // Every caption element is scaled to this measured height; for example, a
                    // height of 13.2 rounds up to 14, giving a 16x16 close button and an 18-pixel
                    // caption.
                    int H = Convert.ToInt32(Math.Ceiling(SzF.Height));
                    closeButton.Size = new Size(H + 2, H + 2);
                    // A Button with a DialogResult sets the form's DialogResult when it is
                    // clicked, which closes a form shown with ShowDialog. CloseButton_Click runs
                    // as well.
                    closeButton.DialogResult = DialogResult.Cancel;
                    closeButton.Click += new EventHandler(CloseButton_Click);

                    // Indikátor stavu směny
                    _KeyBoardStatuslabel = new AdvancedLabel();
                    // Starts at zero width; SetKeyBoardStatus later sizes it to its text.
                    _KeyBoardStatuslabel.Width = 0;
                    _KeyBoardStatuslabel.TextAlignment = LabelTextAlignment.MiddleRight;
                    _KeyBoardStatuslabel.ForeColor = Color.Yellow;
                    _KeyBoardStatuslabel.BackColor = SystemColors.ActiveCaption;
                    _KeyBoardStatuslabel.Font = new Font(_KeyBoardStatuslabel.Font.Name, _KeyBoardStatuslabel.Font.Size, FontStyle.Bold);
                    buttons.Add(_KeyBoardStatuslabel);

                    // ikona stavu wifi (pouze pokud je nakonfigurovana wifi)
                    if (ShowIconWLAN && BarCodeScanner.MobileDevice.WLAN.IsEnableWLANManager)
                    {
                        _WiFiIndikator = new Others.TransparentPictureBox();
                        _WiFiIndikator.Click += new EventHandler(_WiFiIndikator_Click);
                        // Removing the handler before adding it keeps exactly one subscription
                        // when the caption is rebuilt.
                        MobileDevice.WLAN.OnWLANIndikatorChange -= _WLAN_OnWLANIndikatorChange;
                        MobileDevice.WLAN.OnWLANIndikatorChange += _WLAN_OnWLANIndikatorChange;
                        int wifiLevel = (int) MobileDevice.WLAN.SignalQuality;
                        Bitmap bitmap = _WifiLevelBitmap(wifiLevel);
                        // Keeps the aspect ratio at caption height; for example, a 32x16 bitmap
                        // with H=14 becomes 28x14.
                        _WiFiIndikator.Image = Others.ResizeBitmap(bitmap, bitmap.Width * H / bitmap.Height, H);
                        _WiFiIndikator.Width = _WiFiIndikator.Image.Width;
                        _WiFiIndikator.SizeMode = PictureBoxSizeMode.CenterImage;
                        buttons.Add(_WiFiIndikator);

                    }
                    // ikona stavu baterie (pouze pokud je nakonfigurovana baterie)
                    if (ShowIconBattery && BarCodeScanner.MobileDevice.Battery.IsEnableBatteryManager)
                    {
                        _BatteryIndikator = new Others.TransparentPictureBox();
                        // inicializace pro info, event IsBatteryLow
                        BarCodeScanner.MobileDevice.Battery.EnableBatteryManager = true;

                        // Each rebuild subscribes once; Dispose unsubscribes again.
                        BarCodeScanner.MobileDevice.Battery.OnBatteryIndikatorChange -=
                            _Battery_OnBatteryIndikatorChange;
                        BarCodeScanner.MobileDevice.Battery.OnBatteryIndikatorChange +=
                            _Battery_OnBatteryIndikatorChange;

                        // Mapped by _BatteryLevelBitmap: values 1–4 have their own image and any
                        // other value shows the level-0 image.
                        int batteryLevel = MobileDevice.Battery.BatteryLevel;
                        Bitmap bitmap = _BatteryLevelBitmap(batteryLevel);
                        _BatteryIndikator.Image = Others.ResizeBitmap(bitmap, bitmap.Width * H / bitmap.Height, H);
                        _BatteryIndikator.Width = _BatteryIndikator.Image.Width;
                        _BatteryIndikator.SizeMode = PictureBoxSizeMode.CenterImage;
                        buttons.Add(_BatteryIndikator);
                    }
                    // ikona klavesnice
                    if( ShowIconKeyboard )
                    {
                        PictureBox _KeyBoardButton = new PictureBox();
                        _KeyBoardButton.Image = Others.ResizeBitmap(Resource.keyboard, Resource.keyboard.Width * H / Resource.keyboard.Height, H);
                        _KeyBoardButton.Click += new EventHandler(_KeyBoardButton_Click);
                        _KeyBoardButton.Width = _KeyBoardButton.Image.Width;
                        _KeyBoardButton.SizeMode = PictureBoxSizeMode.CenterImage;
                        buttons.Add(_KeyBoardButton);
                    }
                    // The close button is added last, so it ends up as the last control handed to
                    // the caption.
                    if (CloseBox)
                    {
                        buttons.Add(closeButton);
                    }
                    else closeButton.Dispose();

                    // Fills the new status label right away instead of waiting for the next
                    // activation.
                    SetKeyBoardStatus();

                    // vytvoreni captionu
                    _Caption = new ActiveCaption(H + 4);
                    _Caption.Text = Text;
                    _Caption.AddControls(buttons);
                    _Caption.BackColor = _CaptionBackColor;

                    // Pridame nakonec abychom mohli menit text na captionu pred touto operci
                    Controls.Add(_Caption);
                }
                else
                {
                    // Without the label, SetKeyBoardStatus does nothing in windowed mode.
                    if (_KeyBoardStatuslabel != null)
                    {
                        _KeyBoardStatuslabel.Dispose();
                        _KeyBoardStatuslabel = null;
                    }

                    FormBorderStyle = FormBorderStyle.Sizable;

                    if (MobileDevice.IsWinCE)
                    {
                        if (MobileDevice.IsWinMobile)
                        {
                            // On Windows Mobile the form's menu (a new one when it has none) is
                            // attached each time this runs in windowed mode; plain CE maximizes
                            // instead.
                            if (HlavniMenu == null) HlavniMenu = new MainMenu();
                            Menu = HlavniMenu;
                        }
                        else WindowState = FormWindowState.Maximized;
                    }
                }
                g.Dispose();
                SetWindowPosition();
            }
            finally
            {
                Cursor.Current = OriginCursor;
            }
        }

        #region WiFi
        /// <summary>
        /// Acts only on CE with the WLAN manager enabled. A result of 0 from the question dialog
        /// powers the adapter on, and the wait cursor stays until that call returns.
        /// </summary>
        private void _WiFiIndikator_Click(object sender, EventArgs e)
        {
            if (BarCodeScanner.MobileDevice.IsWinCE && BarCodeScanner.MobileDevice.WLAN.IsEnableWLANManager)
            {
                Cursor OriginCursor = Cursor.Current;
                try
                {
                    if (QuestionForm.Show(Message.AnoNe, 0, Message.GetMessage("Restartovat WiFi adaptér?")) == 0)
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        BarCodeScanner.MobileDevice.WLAN.PowerOnAdapter();
                    }
                }
                finally
                {
                    Cursor.Current = OriginCursor;
                }
            }
        }
        #endregion

        /// <summary>
        /// Ignores events until the indicator has been built, and ignores levels it has already
        /// drawn. The new image keeps the current image's size, and the old one is disposed only
        /// after it has been replaced.
        /// </summary>
        void _Battery_OnBatteryIndikatorChange(object sender, int newLevel)
        {
            if (_BatteryIndikator != null && _BatteryIndikator.Image != null && _BatteryIndikatorLevel != newLevel)
            {
                try
                {
                    _BatteryIndikatorLevel = newLevel;
                    Bitmap image = _BatteryLevelBitmap(newLevel);
                    Image oldimage = _BatteryIndikator.Image;
                    _BatteryIndikator.Image = Others.ResizeBitmap(image, _BatteryIndikator.Image.Width, _BatteryIndikator.Image.Height);
                    if( oldimage != null ) oldimage.Dispose();
                }
                catch (ObjectDisposedException)
                {
                    // nekdy se stane ze je obrazek v $PB = NULL, velikut je zarovnat na rezii indikatoru
                }
            }
        }
        /// <summary>
        /// Adapts the device event signature to the public method, so the same refresh can also be
        /// triggered directly.
        /// </summary>
        void _WLAN_OnWLANIndikatorChange(object sender, WLANIndikatorEventArgs e) { WLANIndikatorChange(e); }
        /// <summary>
        /// A strength of -100 or lower counts as not connected whatever quality was reported. The
        /// quality's integer value chooses the bitmap, and the trace line is written even when no
        /// icon exists.
        /// </summary>
        public void WLANIndikatorChange(WLANIndikatorEventArgs e)
        {
            WLANSignalQuality quality = e.Quality;
            // dostali jsme signal < -99dBm jakoby zakazana wifi
            if (e.Strength <= -100) quality = WLANSignalQuality.NotConnected;

            Others.Trace.TraceInfo("WLAN quality: {0}: {1}", quality, e.Strength);
            int level = (int)quality;
            if (_WiFiIndikator != null && _WiFiIndikator.Image != null && _WiFiIndikatorLevel != level)
            {
                try
                {
                    _WiFiIndikatorLevel = level;
                    Bitmap image = _WifiLevelBitmap(level);
                    Image oldimage = _WiFiIndikator.Image;
                    _WiFiIndikator.Image = Others.ResizeBitmap(image, _WiFiIndikator.Image.Width, _WiFiIndikator.Image.Height);
                    if (oldimage != null) oldimage.Dispose();
                }
                catch (ObjectDisposedException)
                {
                    // nekdy se stane ze je obrazek v $PB = NULL, velikut je zarovnat na rezii indikatoru
                }
            }
        }

        /// <summary>
        /// These static caches are loaded from Resource on first use and then shared by every FBase
        /// instance.
        /// </summary>
        static Bitmap _wifi_0;
        Bitmap _Wifi_0 { get { if (_wifi_0 == null) _wifi_0 = Resource.wifi_0; return _wifi_0; } }
        static Bitmap _wifi_1;
        Bitmap _Wifi_1 { get { if (_wifi_1 == null) _wifi_1 = Resource.wifi_1; return _wifi_1; } }
        static Bitmap _wifi_2;
        Bitmap _Wifi_2 { get { if (_wifi_2 == null) _wifi_2 = Resource.wifi_2; return _wifi_2; } }
        static Bitmap _wifi_3;
        Bitmap _Wifi_3 { get { if (_wifi_3 == null) _wifi_3 = Resource.wifi_3; return _wifi_3; } }
        static Bitmap _wifi_4;
        Bitmap _Wifi_4 { get { if (_wifi_4 == null) _wifi_4 = Resource.wifi_4; return _wifi_4; } }
        static Bitmap _wifi_5;
        Bitmap _Wifi_5 { get { if (_wifi_5 == null) _wifi_5 = Resource.wifi_5; return _wifi_5; } }
        static Bitmap _wifi_x;
        Bitmap _Wifi_x { get { if (_wifi_x == null) _wifi_x = Resource.wifi_x; return _wifi_x; } }

        /// <summary>
        /// Levels 0 to 5 have their own images; any other value, negative or above 5, shows the
        /// wifi_x image.
        /// </summary>
        private Bitmap _WifiLevelBitmap(int level)
        {
            switch (level)
            {
                case 0: return _Wifi_0;
                case 1: return _Wifi_1;
                case 2: return _Wifi_2;
                case 3: return _Wifi_3;
                case 4: return _Wifi_4;
                case 5: return _Wifi_5;
                default: return _Wifi_x;
            }
        }

        static Bitmap _battery_0;
        Bitmap _Battery_0 { get { if (_battery_0 == null) _battery_0 = Resource.Battery_0; return _battery_0; } }
        static Bitmap _battery_1;
        Bitmap _Battery_1 { get { if (_battery_1 == null) _battery_1 = Resource.Battery_1; return _battery_1; } }
        static Bitmap _battery_2;
        Bitmap _Battery_2 { get { if (_battery_2 == null) _battery_2 = Resource.Battery_2; return _battery_2; } }
        static Bitmap _battery_3;
        Bitmap _Battery_3 { get { if (_battery_3 == null) _battery_3 = Resource.Battery_3; return _battery_3; } }
        static Bitmap _battery_4;
        Bitmap _Battery_4 { get { if (_battery_4 == null) _battery_4 = Resource.Battery_4; return _battery_4; } }

        /// <summary>
        /// Only levels 1 to 4 have their own images; 0 and every out-of-range value fall through to
        /// the level-0 image.
        /// </summary>
        private Bitmap _BatteryLevelBitmap(int level)
        {
            switch (level)
            {
                case 1: return _Battery_1;
                case 2: return _Battery_2;
                case 3: return _Battery_3;
                case 4: return _Battery_4;
                default: return _Battery_0;
            }
        }

        /// <summary>
        /// Toggles the on-screen keyboard, so each tap opens or closes it.
        /// </summary>
        private void _KeyBoardButton_Click(object sender, EventArgs e)
        {
            MobileDevice.SIP.Enabled = !MobileDevice.SIP.Enabled;
        }

        /// <summary>
        /// Tato metoda slouží jen jako referenc
        /// </summary>
        protected virtual void CloseButton_Click(object sender, EventArgs e)
        { }

        /// <summary>
        /// Recursively sets the background to CustomColor. The type test is an exact match, so the
        /// listed controls and their children keep their own colours, while subclasses of those
        /// types are still recoloured; GTextBox, for example, loses its light blue background.
        /// </summary>
        protected virtual void Barvicky(Control control)
        {
            control.BackColor = this.CustomColor;
            foreach (Control child in control.Controls)
            {
                // nechceme formatovat URUV!!! kvuli barve pozadi "Materialu"
                if (child.GetType() != typeof(TextBox) && child.GetType() != typeof(ComboBox) &&
                    child.GetType() != typeof(AdvancedDataGrid) && child.GetType() != typeof(MonthCalendar) &&
                    child.GetType() != typeof(ActiveCaption))
                    Barvicky(child);
            }
        }

        #region Caption

        /// <summary>
        /// Read only when SetWindowAppearance builds the caption, so a change through
        /// CaptionBackColor affects only the next rebuild.
        /// </summary>
        private Color _CaptionBackColor = SystemColors.ActiveCaption;

        /// <summary>
        /// Text pro titulek obrazovky. Za prvé - je bez zalomení (chceme vidět celý), za druhé - je to radek pouze s jednim textem (rozmyslete).
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Replacing CRLF first turns each line break into a single space: "A\r\nB" becomes
                // "A B", and a bare "\n" is also replaced.
                string txt = value.Replace(CR, " ").Replace("\n", " ");
                base.Text = txt;
                // Keeps the custom caption in step with the title when it is changed after the
                // caption has been built.
                if (_Caption != null) _Caption.Text = txt;
            }
        }

        public Color CaptionBackColor { set { _CaptionBackColor = value; } }
        #endregion
        #endregion

        #region Barukod
        /// <summary>
        /// Operace v případě, že se načetl kód z pálky
        /// </summary>
        protected virtual void OnRetrievedBarCode(object sender, BarCodeReaderEventArgs e) { }

        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Colouring runs before the caption is added, and ActiveCaption is excluded from
            // colouring anyway, so the caption keeps CaptionBackColor.
            Barvicky(this);
            SetWindowAppearance();
            // BeginInvoke queues LoadNewFormAfter, so it runs only after OnLoad and the current
            // message have finished.
            BeginInvoke(new MethodInvoker(LoadNewFormAfter));
        }

        /// <summary>
        /// Nastavit okno podle Caller formu
        /// </summary>
        protected void SetWindowPosition()
        {
            // Full-screen covers the whole primary screen. A windowed form copies the caller's
            // bounds, and without a caller it keeps its current position and size.
            if (FullScreenMode)
            {
                Location = new Point(0, 0);
                Size = Screen.PrimaryScreen.Bounds.Size;
            }
            else
            {
                if (Caller != null)
                {
                    Location = Caller.Location;
                    Size = Caller.Size;
                }
            }
        }

        #region OnEvents

        protected override void OnActivated(EventArgs e)
        {
            // The keyboard state can change while another form is active, so the label is
            // refreshed on every activation.
            SetKeyBoardStatus();
            base.OnActivated(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Passes this form's final bounds back to the caller, so a moved or resized window
            // carries over, and shows the caller again.
            if (Caller != null)
            {
                Caller.Location = this.Location;
                Caller.Size = this.Size;
                Caller.Visible = true;
                Caller.Update();
            }
            base.OnClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Makes sure the caller becomes visible even when the form is disposed without
                // being closed.
                if (Caller != null)
                    Caller.Visible = true;
            }
            catch (ObjectDisposedException)
            {
                // Probably there is a logical bug somewhere in the program that makes MessagingCE dispose the window multiple times.
            }
            catch (NotSupportedException)
            {
                // Instances cannot be disposed explicitly.
                // This object is contained by a Control and will be disposed when the containing object is disposed.To prevent this object from being disposed more than once, do not call the Component.Dispose method on this object.
            }
            base.Dispose(disposing);
            // Unsubscribes after base disposal; removing a handler that was never added has no
            // effect, so forms without icons are unaffected.
            MobileDevice.WLAN.OnWLANIndikatorChange -= _WLAN_OnWLANIndikatorChange;
            MobileDevice.Battery.OnBatteryIndikatorChange -= _Battery_OnBatteryIndikatorChange;

            // Re-raises the WLAN event with the current values, so WiFi indicators on other forms
            // that are still subscribed redraw.
            if (MobileDevice.WLAN != null && MobileDevice.WLAN.IsEnableWLANManager)
                MobileDevice.WLAN.WLANIndikatorChangeEvent(MobileDevice.WLAN.SignalQuality, MobileDevice.WLAN.SignalStrength);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Hides the caller on every paint, in full-screen mode as well, so only the top form
            // stays visible.
            if (Caller != null) Caller.Visible = false;
            base.OnPaint(e);
        }

        protected virtual void LoadNewFormAfter()
        {
            Visible = true;
            // In full-screen mode the caller is hidden by OnPaint instead.
            if(Caller!=null && !FullScreenMode) Caller.Visible = false;
            Update(); // Donutime okno nakreslit - jiank se to musi nakreslit pro metodu ShowDialog.
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // ControlKeyON is a static flag on AdvancedDataGrid; it is set in OnKeyDown and
            // cleared here when the Control key is released.
            if (e.KeyCode == Keys.ControlKey) AdvancedDataGrid.ControlKeyON = false;
            base.OnKeyUp(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // KeyData must match exactly, so Escape with a modifier held is not handled. Setting
            // DialogResult closes a form shown with ShowDialog.
            if (e.KeyData == Keys.Escape)
            {
                e.Handled = true;
                DialogResult = DialogResult.Cancel;
            }
            else if (e.KeyCode == Keys.ControlKey) AdvancedDataGrid.ControlKeyON = true;
            base.OnKeyDown(e);
        }
        #endregion

        /// <summary>
        /// Returns the name of type of the specified object
        /// </summary>
        public static string TypeName(object objekt)
        {
            // Returns the short type name without its namespace.
            return objekt.GetType().Name;
        }

        /// <summary>
        /// Příjem zprávy s načteným kódem
        /// </summary>
        public override void OnRetrieveMessage(string message)
        {
            // Replace removes every "BarCode:" occurrence, not only a prefix; for example,
            // "BarCode:123" is decoded from "123". The sender is always null.
            OnRetrievedBarCode(null, BarCodeReaderEventArgs.DecodeScannerMessage(message.Replace("BarCode:", string.Empty)));
        }

        /// <summary>
        /// A private parameterless delegate used by OnLoad to queue LoadNewFormAfter through
        /// BeginInvoke.
        /// </summary>
        private delegate void MethodInvoker();
    }
}
