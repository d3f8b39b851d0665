using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Base;
using WMS;
using Xunit;
using Message = Base.Message;

namespace Tests
{
    /// <summary>
    /// WMS as Program joins it: the server stand-in on a free port with a copy of its data (without
    /// the update manifest, so no tab change offers an update), the logon through FLogin
    /// (skladnik/heslo, profile test) and Program.Modul = new FModul() shown.
    /// </summary>
    public abstract class WmsKlient : IDisposable
    {
        protected const BindingFlags Vse = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        protected readonly WmsServer.Server Server;
        /// <summary>The server's data folder (a copy per test)</summary>
        protected readonly string Data;
        protected readonly int Port;

        protected WmsKlient() : this(true) { }

        /// <param name="otevritModul">log on and open FModul</param>
        protected WmsKlient(bool otevritModul)
        {
            string zdroj = Path.Combine(Path.GetDirectoryName(typeof(WmsServer.Server).Assembly.Location), "wmsdata");
            Data = Path.Combine(Path.GetTempPath(), "wmsdata-" + Guid.NewGuid().ToString("N"));
            foreach (string soubor in Directory.GetFiles(zdroj, "*", SearchOption.AllDirectories))
            {
                string cil = Data + soubor.Substring(zdroj.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(cil));
                File.Copy(soubor, cil);
            }
            File.Delete(Path.Combine(Data, "aktualizace", "WMS_35", "UpdateManifest.xml"));
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Server = new WmsServer.Server(Data);
            Server.Start(Port);

            Cache.NactiNastaveni();
            Cache.Config_UrlWs = "http://localhost:" + Port + "/";
            FSelect.ParametryFunkci.Clear();
            FLogin.Instalovat = false;
            Message.Language = "";
            if (otevritModul)
            {
                Assert.Equal(DialogResult.OK, Prihlas("skladnik", "heslo", null));
                Program.Modul = new FModul();
                Program.Modul.Show();
                Application.DoEvents();
            }
        }

        public virtual void Dispose()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                f.Close();
            if (Program.Modul != null && !Program.Modul.IsDisposed)
            {
                using (Dialogy d = new Dialogy().Ano())
                    Program.Modul.Close();
                Program.Modul.Dispose();
            }
            Program.Modul = null;
            try { if (XML.XC != null) XML.XC.Disconnect(); }
            catch (Exception) { }
            XML.XC = null;
            Server.Stop();
            Directory.Delete(Data, true);
        }

        /// <summary>
        /// Logon as Program does it (FLogin.ShowDialog): fills user and password and presses
        /// Přihlásit; a message the logon shows (wrong password, ...) goes to zpravy (or fails the
        /// test when zpravy is null). Returns FLogin's DialogResult.
        /// </summary>
        protected static DialogResult Prihlas(string uzivatel, string heslo, List<string> zpravy)
        {
            using (FLogin login = new FLogin())
            {
                Dialogy d = new Dialogy().Odpovez<FLogin>(f =>
                {
                    Pole<TextBox>(f, "_Uzivatel").Text = uzivatel;
                    Pole<TextBox>(f, "_Heslo").Text = heslo;
                    Dialogy.Tlacitko(f, Message.GetMessage("Přihlásit")).PerformClick();
                    // stays open after an error: closed here, so ShowDialog returns
                    if (f.Visible && f.DialogResult == DialogResult.None) f.Close();
                });
                DialogResult vysledek;
                using (d)
                    vysledek = login.ShowDialog();
                if (zpravy == null) Assert.Empty(d.Neocekavane);
                else zpravy.AddRange(d.Neocekavane);
                return vysledek;
            }
        }

        /// <summary>
        /// A private field of an object (FModul's tabs, panels and buttons, ...).
        /// </summary>
        public static T Pole<T>(object o, string nazev)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(nazev, Vse);
                if (fi != null) return (T)fi.GetValue(o);
            }
            throw new ArgumentException(o.GetType().Name + " has no field " + nazev);
        }

        /// <summary>
        /// Pumps messages until the condition holds (10 s at most).
        /// </summary>
        public static void Cekej(Func<bool> podminka)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!podminka())
            {
                Assert.True(sw.ElapsedMilliseconds < 10000, "timeout");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// A double click on a row of a grid as the mouse gives it (mouse down on the row's first
        /// cell, then DoubleClick); dialogs it opens are answered by a Dialogy made before.
        /// </summary>
        public static void Dvojklik(AdvancedDataGrid grid, int radek)
        {
            System.Drawing.Rectangle bunka = grid.GetCellBounds(radek, 0);
            MouseEventArgs mys = new MouseEventArgs(MouseButtons.Left, 1, bunka.X + 2, bunka.Y + 2, 0);
            typeof(Control).GetMethod("OnMouseDown", Vse).Invoke(grid, new object[] { mys });
            typeof(Control).GetMethod("OnMouseUp", Vse).Invoke(grid, new object[] { mys });
            typeof(Control).GetMethod("OnDoubleClick", Vse).Invoke(grid, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        /// <summary>
        /// A key pressed on the focused control of the form as the message loop hands WM_KEYDOWN on
        /// (dialog keys of the control, then its window and the form's KeyPreview), with Shift or
        /// Control held in Mono's key state while it runs; dialogs it opens are answered by a
        /// Dialogy made before.
        /// </summary>
        public static void Stiskni(Form f, Keys klavesa)
        {
            Control c = Dialogy.Prvky(f).FirstOrDefault(x => x.Focused) ?? f;
            object klavesnice = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("Keyboard", Vse).GetValue(null);
            byte[] stav = (byte[])klavesnice.GetType().GetField("key_state_table", Vse).GetValue(klavesnice);
            stav[0x10] = (byte)((klavesa & Keys.Shift) != 0 ? 0x80 : 0);
            stav[0x11] = (byte)((klavesa & Keys.Control) != 0 ? 0x80 : 0);
            try
            {
                System.Windows.Forms.Message m = System.Windows.Forms.Message.Create(c.Handle, 0x100, (IntPtr)(klavesa & Keys.KeyCode), IntPtr.Zero);
                if (c.PreProcessControlMessage(ref m) != PreProcessControlState.MessageProcessed)
                    c.WindowTarget.OnMessage(ref m);
            }
            finally
            {
                stav[0x10] = stav[0x11] = 0;
            }
            Application.DoEvents();
        }
    }

    /// <summary>
    /// Answers the modal dialogs that a step opens, in their order, from a WinForms timer on the
    /// test's thread (it ticks inside ShowDialog). Each dialog's text (caption, text boxes, labels)
    /// goes to Texty. An answer waits for a dialog it fits; any other dialog is closed and its text
    /// goes to Neocekavane.
    /// Usage: using (Dialogy d = new Dialogy().Ano().Ok()) { button.PerformClick(); } then assert on
    /// d.Texty / d.Neocekavane.
    /// </summary>
    public sealed class Dialogy : IDisposable
    {
        private readonly Queue<KeyValuePair<Predicate<Form>, Action<Form>>> _Odpovedi = new Queue<KeyValuePair<Predicate<Form>, Action<Form>>>();
        private readonly HashSet<Form> _Videne = new HashSet<Form>();
        private readonly System.Windows.Forms.Timer _Timer = new System.Windows.Forms.Timer();
        public readonly List<string> Texty = new List<string>();
        public readonly List<string> Neocekavane = new List<string>();
        /// <summary>an exception thrown by an answer</summary>
        public Exception Chyba;

        /// <summary>the Dialogy made last and not yet disposed answers alone (a nested one first)</summary>
        private static readonly List<Dialogy> _Zive = new List<Dialogy>();

        public Dialogy()
        {
            _Zive.Add(this);
            _Timer.Interval = 50;
            _Timer.Tick += new EventHandler(_Tick);
            _Timer.Start();
        }

        /// <summary>answers not used yet</summary>
        public int Zbyva { get { return _Odpovedi.Count; } }

        /// <summary>
        /// The next dialog of type T gets the action (a dialog still open after it is closed).
        /// </summary>
        public Dialogy Odpovez<T>(Action<T> akce) where T : Form
        {
            _Odpovedi.Enqueue(new KeyValuePair<Predicate<Form>, Action<Form>>(f => f is T, f => akce((T)f)));
            return this;
        }

        /// <summary>the button of this text in the next dialog that has one</summary>
        public Dialogy Stiskni(string tlacitko)
        {
            _Odpovedi.Enqueue(new KeyValuePair<Predicate<Form>, Action<Form>>(
                f => Prvky(f).OfType<Button>().Any(b => b.Text == tlacitko), f => Tlacitko(f, tlacitko).PerformClick()));
            return this;
        }

        public Dialogy Ano() { return Stiskni(Message.GetMessage("ANO")); }
        public Dialogy Ne() { return Stiskni(Message.GetMessage("NE")); }
        public Dialogy Ok() { return Stiskni("OK"); }

        /// <summary>FSelect: the row of this index (in the shown list), then OK</summary>
        public Dialogy Vyber(int radek)
        {
            return Odpovez<FSelect>(f =>
            {
                Prvky(f).OfType<AdvancedDataGrid>().Single().CurrentRowIndex = radek;
                Tlacitko(f, "OK").PerformClick();
            });
        }

        public void Dispose()
        {
            _Zive.Remove(this);
            _Timer.Dispose();
        }

        private void _Tick(object sender, EventArgs e)
        {
            // the newest shown form, when it is a dialog
            if (_Zive.LastOrDefault() != this) return;
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible && !x.IsDisposed);
            if (f == null || !f.Modal || _Videne.Contains(f)) return;
            _Videne.Add(f);
            string text = Text(f);
            Texty.Add(text);
            Action<Form> odpoved = null;
            if (_Odpovedi.Count > 0 && _Odpovedi.Peek().Key(f)) odpoved = _Odpovedi.Dequeue().Value;
            else Neocekavane.Add(text);
            // run from the dialog's message loop, not inside this tick: Mono's timer does not tick
            // again while its handler runs, and the answer may open further dialogs
            f.BeginInvoke(new MethodInvoker(() =>
            {
                try
                {
                    if (odpoved != null) odpoved(f);
                }
                catch (Exception ex)
                {
                    if (Chyba == null) Chyba = ex;
                }
                if (!f.IsDisposed && f.Visible && f.Modal && f.DialogResult == DialogResult.None) f.Close();
            }));
        }

        /// <summary>
        /// All controls of a form (past MessagingCEForm's own Controls).
        /// </summary>
        public static IEnumerable<Control> Prvky(Control c)
        {
            foreach (Control d in ((Control)c).Controls)
            {
                yield return d;
                foreach (Control e in Prvky(d)) yield return e;
            }
        }

        public static Button Tlacitko(Form f, string text)
        {
            return Prvky(f).OfType<Button>().First(b => b.Text == text && b.Visible);
        }

        /// <summary>
        /// Caption, then the texts of text boxes and labels, joined by " | ".
        /// </summary>
        public static string Text(Form f)
        {
            List<string> texty = new List<string> { f.Text };
            foreach (Control c in Prvky(f))
                if (c is TextBoxBase || c is Label || c is AdvancedLabel)
                    texty.Add(c.Text);
            return string.Join(" | ", texty);
        }
    }
}
