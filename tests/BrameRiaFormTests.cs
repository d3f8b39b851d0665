using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Base;
using BrameRia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// BrameRia's server forms: a real Form1 connected to the terminal server stand-in on a free
    /// port draws forms as it does for the server, and the answers are read from what the
    /// stand-in received.
    /// </summary>
    public class BrameRiaFormTests : BrameRiaKlient
    {
        OrangePanel Obrazovka { get { return (OrangePanel)typeof(Form1).GetField("_ActiveScreen", Vse).GetValue(_Form); } }

        /// <summary>
        /// Non-public members are called by name. A renamed method makes GetMethod return null and
        /// fails here with NullReferenceException.
        /// </summary>
        static object Volej(object o, string metoda, params object[] args)
        {
            return o.GetType().GetMethod(metoda, Vse).Invoke(o, args);
        }

        /// <summary>
        /// Draws a form (a file of the stand-in or INI text) as Form1 draws the server's forms.
        /// </summary>
        TermForm Kresli(string formular)
        {
            // A name found in the forms folder beside the server assembly is read from that file.
            // Anything else is taken as the INI text itself.
            string soubor = Path.Combine(Path.GetDirectoryName(typeof(TerminalServer.Server).Assembly.Location), "forms", formular);
            TermForm f = new TermForm();
            f.CreateNonVisualForm(new IniString(File.Exists(soubor) ? File.ReadAllText(soubor) : formular));
            Volej(_Form, "GenerujFormular", f);
            // Lets the drawing started by GenerujFormular finish before the test reads the
            // controls.
            Application.DoEvents();
            return f;
        }

        /// <summary>
        /// Runs the action and gives the filled form that the stand-in then receives.
        /// </summary>
        IniString Odeslano(Action akce)
        {
            // Messages already received are counted first, so only answers sent after the action
            // are searched.
            int n;
            lock (_Server.Received)
                n = _Server.Received.Count;
            akce();
            string odeslany = null;
            Cekej(() =>
            {
                lock (_Server.Received)
                    odeslany = _Server.Received.Skip(n).FirstOrDefault(m => m.Contains("ExitObjID=") && !m.Contains("ExitObjID=0\r"));
                return odeslany != null;
            });
            return new IniString(odeslany);
        }

        [Fact]
        public void KazdyTypPrvkuSeNakresli()
        {
            string[] typy = Enum.GetNames(typeof(TypFormControl));
            // One object per enum name, with IDs 1..n. With names A and B this gives "[Objekt1]
            // Typ=A ID=1" and "[Objekt2] Typ=B ID=2".
            TermForm f = Kresli("[DefForm]\nID=5\n" + String.Concat(typy.Select((t, i) => "[Objekt" + (i + 1) + "]\nTyp=" + t + "\nID=" + (i + 1) + "\n")));
            Assert.Equal(typy.Length, f.Count);
            Assert.Equal(typy.Length, Obrazovka.Controls.Count);
            // Each drawn control's Tag points back to its TermForm control.
            Assert.All(f, c => Assert.Same(c, c.Prvek.Tag));
            Assert.Contains(Obrazovka.Controls.Cast<Control>(), c => c is DataGrid);
        }

        [Fact]
        public void NeznamyTypPrvkuSePreskoci()
        {
            // Typ=Tabulka is expected to be dropped while the Label after it is still drawn.
            TermForm f = Kresli("[DefForm]\nID=5\n[Objekt1]\nTyp=Tabulka\nID=1\n[Objekt2]\nTyp=Label\nID=2\nText=Dalsi\n");
            Assert.Equal(2, Assert.Single(f).ID);
            Assert.Equal("Dalsi", Assert.Single(Obrazovka.Controls.Cast<Control>()).Text);
        }

        [Theory]
        [InlineData(Keys.Return, "6")]
        [InlineData(Keys.Escape, "7")]
        public void EnterPosleVychoziEscStornoTlacitko(Keys klavesa, string tlacitko)
        {
            TermForm f = Kresli("01_prihlaseni.ini");
            f.getControlByID(5).Prvek.Text = "tajne";
            // Return and Escape pick buttons 6 and 7 of 01_prihlaseni.ini, and the typed text goes
            // out as Objekt5's Data.
            IniString ini = Odeslano(() => Volej(_Form, "OnKeyDown", new KeyEventArgs(klavesa)));
            Assert.Equal(tlacitko, ini["DefForm"]["ExitObjID"]);
            Assert.Equal("1000010", ini["DefForm"]["ID"]);
            Assert.Equal("tajne", ini["Objekt5"]["Data"]);
        }

        [Fact]
        public void PoOdeslaniNeplatnehoCislaKonecZavreKlienta()
        {
            TermForm f = Kresli("03_formular.ini");
            // "12a" is not a number. After it is sent, Konec must still close the client.
            f.getControlByID(3).Prvek.Text = "12a";
            Odeslano(() => Volej(_Form, "OnKeyDown", new KeyEventArgs(Keys.Return)));
            _Server.Konec();
            Cekej(() => _Form.IsDisposed);
        }

        [Fact]
        public void BehemCekaniNaServerSePsaniPolkne()
        {
            Kresli("01_prihlaseni.ini");
            Volej(_Form, "OnKeyDown", new KeyEventArgs(Keys.Return));
            // Once the screen is marked as sent, typed characters are swallowed until the server
            // answers.
            Assert.True(Obrazovka.IsSentToServer);
            KeyPressEventArgs e = new KeyPressEventArgs('a');
            Volej(_Form, "OnKeyPress", e);
            Assert.True(e.Handled);
        }

        [Fact]
        public void VybranyRadekBrowseruSeOdesle()
        {
            Kresli("02_browser.ini");
            OrangeGrid grid = Obrazovka.Controls.OfType<OrangeGrid>().Single();
            // Row index 3 of 02_browser.ini sends Data 1004 together with the tab-separated column
            // order.
            grid.CurrentRowIndex = 3;
            IniString ini = Odeslano(() => Volej(grid, "ProcessDialogKey", Keys.Return));
            Assert.Equal("2", ini["DefForm"]["ExitObjID"]);
            Assert.Equal("1004", ini["Objekt2"]["Data"]);
            Assert.Equal("kod\tnazev\tmnozstvi\tbarva", ini["Objekt2"]["SloupcePoradi"]);
        }

        [Theory]
        [InlineData("SloupceSirka=45\t\t65\t0")]
        [InlineData("")]
        public void PrazdnaSirkaSloupceJeNula(string sirky)
        {
            string ini = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(TerminalServer.Server).Assembly.Location), "forms", "02_browser.ini"));
            // The widths line either gets an empty second width or is removed entirely. Both must
            // give 4 columns, a second width of 0 and all 5 rows.
            TBrowser b = (TBrowser)Kresli(ini.Replace("SloupceSirka=45\t105\t65\t0", sirky)).getControlByID(2);
            Assert.Equal(4, b.Columns.Count);
            Assert.Equal(0, b.Columns[1].Sirka);
            Assert.Equal(5, b.Items.Count);
        }

        [Fact]
        public void EscNaBrowseruPosleStorno()
        {
            Kresli("02_browser.ini");
            OrangeGrid grid = Obrazovka.Controls.OfType<OrangeGrid>().Single();
            Assert.True(grid.Focused);
            // WM_KEYDOWN as the message loop hands it on: dialog keys of the focused control, then its window.
            System.Windows.Forms.Message m = System.Windows.Forms.Message.Create(grid.Handle, 0x100, (IntPtr)Keys.Escape, IntPtr.Zero);
            IniString ini = Odeslano(() =>
            {
                // The key goes to the window only when dialog-key preprocessing did not consume
                // it, as the message loop does.
                if (grid.PreProcessControlMessage(ref m) != PreProcessControlState.MessageProcessed)
                    grid.WindowTarget.OnMessage(ref m);
            });
            Assert.Equal("4", ini["DefForm"]["ExitObjID"]);
        }

        [Fact]
        public void PolozkaKontextovehoMenuSeOdesle()
        {
            Kresli("02_browser.ini");
            OrangeGrid grid = Obrazovka.Controls.OfType<OrangeGrid>().Single();
            // The second context menu item is expected to send ExitCode 12.
            IniString ini = Odeslano(() => grid.ContextMenu.MenuItems[1].PerformClick());
            Assert.Equal("12", ini["DefForm"]["ExitCode"]);
        }

        [Fact]
        public void KlikNaHlavickuPosleTrideni()
        {
            Kresli("02_browser.ini");
            OrangeGrid grid = Obrazovka.Controls.OfType<OrangeGrid>().Single();
            System.Drawing.Rectangle bunka = grid.GetCellBounds(0, 1);
            // Column 0 starts at x 0, so the click point is measured from the grid's own left
            // edge.
            Assert.Equal(0, grid.GetCellBounds(0, 0).X);
            IniString ini = Odeslano(() =>
            {
                // The press lands 5 px right of and 5 px above the cell of row 0, column 1, which
                // is the header of "nazev". A click there sends ExitCode 1001.
                Volej(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, bunka.Left + 5, bunka.Top - 5, 0));
                Volej(grid, "OnClick", EventArgs.Empty);
            });
            Assert.Equal("1001", ini["DefForm"]["ExitCode"]);
            Assert.Equal("nazev", ini["DefForm"]["ExitParam"]);
        }

        [Fact]
        public void ServisniMenuVratiKlavesyFormulari()
        {
            Kresli("02_browser.ini");
            ServisMenu menu = new ServisMenu(_Form);
            Application.DoEvents();
            // Focus leaves the form while ServisMenu is open and must come back after it closes.
            Assert.False(_Form.ContainsFocus);
            menu.Close();
            Application.DoEvents();
            Assert.True(_Form.ContainsFocus);
        }

        [Fact]
        public void SkenZEmulatoruDojdeNaServer()
        {
            ScannerEmulator em = new ScannerEmulator(_Form.Controls.OfType<OrangePanel>().ToList());
            TextBox kod = (TextBox)typeof(ScannerEmulator).GetField("txtEAN", Vse).GetValue(em);
            ((ComboBox)typeof(ScannerEmulator).GetField("cmbEANtyp", Vse).GetValue(em)).SelectedIndex = 1;
            kod.Text = "8594000000001";
            IniString ini = Odeslano(() => Volej(em, "btnOdesli_Click", em, EventArgs.Empty));
            // A scan goes out as exit object -2, and the code box is emptied after sending.
            Assert.Equal("-2", ini["DefForm"]["ExitObjID"]);
            Assert.Equal("8594000000001", ini["DefForm"]["ScannerData"]);
            Assert.Equal("EAN 13", ini["DefForm"]["ScannerDataType"]);
            Assert.Equal("", kod.Text);
        }
    }
}
