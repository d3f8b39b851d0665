// Stand-in for the terminal server that drives the BrameRia terminals (the real server is not here).
// It listens on 127.0.0.1, sends the form definitions kept in forms/*.ini beside it (in file-name
// order) and answers each form the client returns with the next one. A form file with a section
// [Server] Konec=<objID> makes the press of that control end the client; so does the line "konec"
// typed on stdin. One message on the wire = INI text in UTF-8 followed by one 0x00 byte.
// Usage: mono TerminalServer.exe [port]   (default 22425; ends on a closed stdin or a signal)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TerminalServer
{
    public class Server
    {
        /// <summary>
        /// Every message received from the clients, as text, in order of arrival.
        /// </summary>
        public readonly List<string> Received = new List<string>();

        private TcpListener _Listener;
        private readonly List<TcpClient> _Clients = new List<TcpClient>();
        private string[] _Formulare;

        public static void Main(string[] args)
        {
            Server server = new Server();
            server.Start(args.Length > 0 ? int.Parse(args[0]) : 22425);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "konec")
                    server.Konec();
            }
            server.Stop();
        }

        public void Start(int port)
        {
            string dir = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "forms");
            _Formulare = Directory.GetFiles(dir, "*.ini");
            Array.Sort(_Formulare, StringComparer.Ordinal);
            _Listener = new TcpListener(IPAddress.Loopback, port);
            _Listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _Listener.Start();
            Console.WriteLine("TerminalServer: 127.0.0.1:{0}, {1} forms", port, _Formulare.Length);
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _Listener.Stop();
            lock (_Clients)
            {
                foreach (TcpClient c in _Clients)
                    c.Close();
                _Clients.Clear();
            }
        }

        /// <summary>
        /// Tells every connected client to exit.
        /// </summary>
        public void Konec()
        {
            lock (_Clients)
            {
                foreach (TcpClient c in _Clients)
                {
                    try { Send(c, "[Konec]\r\n"); }
                    catch (Exception) { } // this client is already gone
                }
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient c = _Listener.AcceptTcpClient();
                    lock (_Clients)
                        _Clients.Add(c);
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { } // the listener was stopped
        }

        /// <summary>
        /// One connection: reads messages up to each 0x00 byte and answers them.
        /// </summary>
        private void Serve(TcpClient c)
        {
            int aktualni = 0;
            MemoryStream zprava = new MemoryStream();
            try
            {
                Stream s = new BufferedStream(c.GetStream());
                int b;
                while ((b = s.ReadByte()) >= 0)
                {
                    if (b != 0)
                    {
                        zprava.WriteByte((byte)b);
                        continue;
                    }
                    string text = Encoding.UTF8.GetString(zprava.ToArray());
                    zprava.SetLength(0);
                    lock (Received)
                        Received.Add(text);
                    Console.WriteLine(text);
                    aktualni = Odpovez(c, text, aktualni);
                }
            }
            catch (Exception) { } // the client or the server closed the connection
            lock (_Clients)
                _Clients.Remove(c);
            c.Close();
        }

        /// <summary>
        /// Answers one message and returns the index of the form the client now shows.
        /// </summary>
        private int Odpovez(TcpClient c, string text, int aktualni)
        {
            string exitObjID = Hodnota(text, "DefForm", "ExitObjID");
            if (_Formulare.Length == 0 || (exitObjID == null && !text.Contains("[Init]")))
                return aktualni;
            if (exitObjID != null && exitObjID != "0")
            {
                if (exitObjID == Hodnota(File.ReadAllText(_Formulare[aktualni]), "Server", "Konec"))
                {
                    Send(c, "[Konec]\r\n");
                    return aktualni;
                }
                aktualni = (aktualni + 1) % _Formulare.Length;
            }
            Send(c, File.ReadAllText(_Formulare[aktualni]));
            return aktualni;
        }

        /// <summary>
        /// The value of a key in a section of an INI text, or null.
        /// </summary>
        private static string Hodnota(string ini, string sekce, string klic)
        {
            string aktualniSekce = null;
            foreach (string radek in ini.Split('\r', '\n'))
            {
                string r = radek.Trim();
                if (r.StartsWith("[") && r.EndsWith("]"))
                    aktualniSekce = r.Trim('[', ']');
                else if (aktualniSekce == sekce && r.StartsWith(klic + "="))
                    return r.Substring(klic.Length + 1);
            }
            return null;
        }

        private static void Send(TcpClient c, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text + "\0");
            lock (c)
                c.GetStream().Write(data, 0, data.Length);
        }
    }
}
