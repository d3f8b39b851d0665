using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Base;
using BrameRia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// BrameRia's connection: a real Form1 with the settings of client.txt, connected through
    /// TCPPort to the terminal server stand-in on a free port.
    /// </summary>
    public class BrameRiaConnectionTests : BrameRiaKlient
    {
        /// <summary>
        /// The one PictureBox on the form is the cross. Single throws if the form ever holds none
        /// or two.
        /// </summary>
        PictureBox Krizek { get { return _Form.Controls.OfType<PictureBox>().Single(); } }

        [Fact]
        public void PripojeniPosleInitAKresliPrvniFormular()
        {
            // The first form counts as drawn once the visible OrangePanel holds exactly
            // Formular.Count controls.
            Cekej(() => _Form.Controls.OfType<OrangePanel>().Single(p => p.Visible).Controls.Count == Formular.Count);
            IniSection init;
            // Received is only read under its own lock, the same one every reader here takes.
            lock (_Server.Received)
                init = new IniString(_Server.Received.First(m => m.Contains("[Init]")))["Init"];
            Assert.Equal("demo", init["User"]);
            Assert.Equal("demo", init["Heslo"]);
            Assert.False(Krizek.Visible);
        }

        [Fact]
        public void KonecZeServeruZavreKlienta()
        {
            _Server.Konec();
            Cekej(() => _Form.IsDisposed);
        }

        [Fact]
        public void VypadekServeruUkazeKrizekAPripojeniHoSkryje()
        {
            _Server.Stop();
            Cekej(() => Krizek.Visible);
            // The cross sits flush with the right edge of the client area.
            Assert.Equal(_Form.ClientSize.Width, Krizek.Right);
            // Restarting on the same port must hide the cross again once the client reconnects.
            _Server.Start(_Port);
            Cekej(() => !Krizek.Visible);
        }

        [Fact]
        public void ZavreniBezSpojeniZastaviCasovacTlacitka()
        {
            _Server.Stop();
            Cekej(() => Krizek.Visible);
            _Form.Close();
            // These private fields are read by reflection, so renaming closeButtonTimer or
            // _isRunning breaks this test rather than the build.
            object casovac = typeof(Form1).GetField("closeButtonTimer", Vse).GetValue(_Form);
            Assert.False((bool)typeof(Base.Timer).GetField("_isRunning", Vse).GetValue(casovac));
        }

        [Fact]
        public void NeznamaKlavesaServisuNezastaviNacteniNastaveni()
        {
            string slozka = Form1.AppPath, jina = Path.Combine(Path.GetTempPath(), "BrameRiaTests");
            Directory.CreateDirectory(jina);
            File.WriteAllText(Path.Combine(jina, "client.txt"), "Service=Ctrl+F12\r\nHesloUkonceni=jine\r\n");
            // AppPath is redirected through its static field and restored in finally, so a failing
            // load cannot leave later tests reading the temp folder.
            typeof(Form1).GetField("_AppPath", Vse).SetValue(null, jina);
            try { cIni.LoadConfigFile(); }
            finally { typeof(Form1).GetField("_AppPath", Vse).SetValue(null, slozka); }
            // The unknown key name yields Keys.None, and the next line of the file is still read.
            Assert.Equal(Keys.None, cIni.Service.KeyData);
            Assert.Equal("jine", cIni.HesloUkonceni);
        }

        [Theory]
        [InlineData("spatne", false)]
        [InlineData("KONEC", true)]
        public void UkonceniChceHeslo(string heslo, bool zavreno)
        {
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 100 };
            // The tick polls every 100 ms until the password dialog exists, fills it and stops
            // itself, so only one dialog is answered.
            t.Tick += (s, e) =>
            {
                InputForm dialog = Application.OpenForms.OfType<InputForm>().FirstOrDefault();
                if (dialog == null)
                    return;
                t.Stop();
                dialog.Controls[0].Controls.OfType<TextBox>().Single().Text = heslo;
                dialog.DialogResult = DialogResult.OK;
            };
            t.Start();
            _Form.CloseFormUSER();
            Application.DoEvents();
            Assert.Equal(zavreno, _Form.IsDisposed);
        }
    }
}
