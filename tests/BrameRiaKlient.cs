using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BrameRia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A real Form1 with the settings of client.txt, connected through TCPPort to the terminal
    /// server stand-in on a free port, once it has drawn the login form.
    /// </summary>
    public abstract class BrameRiaKlient : IDisposable
    {
        protected const BindingFlags Vse = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        protected readonly TerminalServer.Server _Server = new TerminalServer.Server();
        protected readonly Form1 _Form;
        protected readonly int _Port;

        protected BrameRiaKlient()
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
            Application.DoEvents();
            // Started after Show, so the only form the server sends is the one for the connect.
            _Server.Start(_Port);
            Cekej(() => Formular != null && Formular.ID == TermForm.FormID_LoginForm && Formular[0].Prvek != null);
        }

        public void Dispose()
        {
            if (!_Form.IsDisposed)
            {
                _Form.Close();
                _Form.Dispose();
            }
            _Server.Stop();
        }

        protected TermForm Formular { get { return (TermForm)typeof(Form1).GetField("_TermForm", Vse).GetValue(_Form); } }

        protected static void Cekej(Func<bool> podminka)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!podminka())
            {
                Assert.True(sw.ElapsedMilliseconds < 10000, "timeout");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
