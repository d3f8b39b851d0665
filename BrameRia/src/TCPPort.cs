using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Base;
using Base.Trace;

namespace BrameRia
{
    /// <summary>
    /// Spojení s terminálovým serverem na cIni.IP:cIni.Port. Jedna zpráva je INI text v UTF-8
    /// ukončený jedním bajtem 0x00, v obou směrech. Vlastní vlákno se připojuje znovu, dokud není
    /// zavolán Disconnect; všechny události přicházejí z tohoto vlákna.
    /// </summary>
    public class TCPPort
    {
        public delegate void OnDefFormReceiveHandler(TermForm defForm);
        public delegate void ConnectionStateHandler(bool connected);

        /// <summary>Server poslal definici formuláře.</summary>
        public event OnDefFormReceiveHandler OnDefFormReceived;
        /// <summary>Server poslal zprávu se sekcí [Konec].</summary>
        public event EventHandler OnExitClient;
        /// <summary>Spojení se navázalo (true) nebo přerušilo (false).</summary>
        public event ConnectionStateHandler ConnectionStateChanged;

        private volatile bool _Running;
        private TcpClient _Client;
        private readonly object _SendLock = new object();

        /// <summary>
        /// Vrátí se hned; připojování běží ve vlastním vlákně a opakuje se po sekundě, dokud server
        /// neodpoví.
        /// </summary>
        public void Connect()
        {
            _Running = true;
            Thread th = new Thread(new ThreadStart(_Run));
            th.IsBackground = true;
            th.Start();
        }

        public void Disconnect()
        {
            _Running = false;
            TcpClient client = _Client;
            if (client != null)
                client.Close();
        }

        private void _Run()
        {
            while (_Running)
            {
                TcpClient client = new TcpClient();
                try
                {
                    client.Connect(cIni.IP, cIni.Port);
                    _Client = client;
                    if (ConnectionStateChanged != null)
                        ConnectionStateChanged(true);
                    SendInitMessage();
                    _Read(client.GetStream());
                }
                catch (Exception) { } // server je pryč, spojení se zkusí znovu
                client.Close();
                if (_Client == client)
                {
                    _Client = null;
                    if (_Running && ConnectionStateChanged != null)
                        ConnectionStateChanged(false);
                }
                if (_Running)
                    Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Čte zprávy až do uzavření spojení.
        /// </summary>
        private void _Read(NetworkStream stream)
        {
            MemoryStream zprava = new MemoryStream();
            byte[] buffer = new byte[4096];
            int n;
            while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    if (buffer[i] != 0)
                    {
                        zprava.WriteByte(buffer[i]);
                        continue;
                    }
                    _Receive(Encoding.UTF8.GetString(zprava.ToArray()));
                    zprava.SetLength(0);
                }
            }
        }

        private void _Receive(string text)
        {
            using (TraceScope t = Program.Trace.CreateScope("Receive", this))
            {
                try
                {
                    IniString ini = new IniString(text);
                    if (ini.ContainsKey("Konec"))
                    {
                        if (OnExitClient != null)
                            OnExitClient(this, EventArgs.Empty);
                        return;
                    }
                    TermForm defForm = new TermForm();
                    defForm.CreateNonVisualForm(ini);
                    if (OnDefFormReceived != null)
                        OnDefFormReceived(defForm);
                }
                catch (Exception ex)
                {
                    t.WriteCaughtException(ex);
                }
            }
        }

        /// <summary>
        /// Řekne serveru, kdo je klient; posílá se po připojení a při každé změně velikosti okna.
        /// </summary>
        public void SendInitMessage()
        {
            IniString ini = new IniString();
            ini.WriteValue("Init", "User", cIni.User);
            ini.WriteValue("Init", "Heslo", cIni.Heslo);
            ini.WriteValue("Init", "Pracoviste", cIni.Pracoviste);
            ini.WriteValue("Init", "Typ", cIni.TypZarizeni);
            ini.WriteValue("Init", "MAC", GetMACAddress());
            ini.WriteValue("Init", "Sirka", Screen.PrimaryScreen.Bounds.Width);
            ini.WriteValue("Init", "Vyska", Screen.PrimaryScreen.Bounds.Height);
            _Send(ini.ToString());
        }

        /// <summary>
        /// Pošle serveru vyplněný formulář. Bez spojení se data zahodí; server po novém připojení
        /// pošle aktuální formulář znovu.
        /// </summary>
        public void SendData(IniString data)
        {
            _Send(data.ToString());
        }

        private void _Send(string text)
        {
            TcpClient client = _Client;
            if (client == null)
                return;
            byte[] data = Encoding.UTF8.GetBytes(text + "\0");
            try
            {
                lock (_SendLock)
                    client.GetStream().Write(data, 0, data.Length);
            }
            catch (Exception)
            {
                client.Close(); // čtecí vlákno ohlásí výpadek a připojí se znovu
            }
        }

        /// <summary>
        /// MAC adresa prvního síťového rozhraní, které ji má (mimo loopback), jinak prázdný řetězec.
        /// </summary>
        public static string GetMACAddress()
        {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                byte[] mac = ni.GetPhysicalAddress().GetAddressBytes();
                if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback && mac.Length > 0)
                    return BitConverter.ToString(mac);
            }
            return String.Empty;
        }
    }
}
