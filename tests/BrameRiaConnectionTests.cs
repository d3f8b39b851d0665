using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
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
    public class BrameRiaConnectionTests : IDisposable
    {
        const BindingFlags Vse = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        readonly TerminalServer.Server _Server = new TerminalServer.Server();
        readonly Form1 _Form;
        readonly int _Port;

        public BrameRiaConnectionTests()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            _Port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            cIni.LoadConfigFile();
            typeof(cIni).GetField("_Port", Vse).SetValue(null, _Port);
            if (Program.Trace == null)
                Program.Trace = new Base.Trace.Trace("BrameRiaTests", false);
            _Form = new Form1();
            _Form.Show();
            _Server.Start(_Port);
            Cekej(() => Formular != null && Formular.ID == TermForm.FormID_LoginForm);
        }

        public void Dispose()
        {
            if (!_Form.IsDisposed)
                _Form.Close();
            _Server.Stop();
        }

        TermForm Formular { get { return (TermForm)typeof(Form1).GetField("_TermForm", Vse).GetValue(_Form); } }
        PictureBox Krizek { get { return _Form.Controls.OfType<PictureBox>().Single(); } }

        static void Cekej(Func<bool> podminka)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!podminka())
            {
                Assert.True(sw.ElapsedMilliseconds < 10000, "timeout");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void PripojeniPosleInitAKresliPrvniFormular()
        {
            Cekej(() => _Form.Controls.OfType<OrangePanel>().Single(p => p.Visible).Controls.Count == Formular.Count);
            IniSection init;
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
            _Server.Start(_Port);
            Cekej(() => !Krizek.Visible);
        }

        [Theory]
        [InlineData("spatne", false)]
        [InlineData("KONEC", true)]
        public void UkonceniChceHeslo(string heslo, bool zavreno)
        {
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 100 };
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
