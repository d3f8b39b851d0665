using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Text;

namespace BrameRia
{
    /// <summary>
    /// client.txt
    /// 
    /// Typ = nad zařízením klienta  
    /// IP = ip adresa serveru
    /// Port 
    /// User  
    /// StavBaterie
    /// Pracoviste
    /// HesloUkonceni
    /// Service = klavesova zkratka kresici se k vyvolani servisniho menu - napr. Alt+F2
    /// AutoKeyBoard = povah vypis na pocatku formu - 1 a jen pridejte, 0 a neni povolen - muze se zobrazit jen mobdem z kontextove nabidky - kterou lze naplnit z kodu
    /// </summary>
	internal static class cIni
	{
	    static string _TypZarizeni = String.Empty;
        /// <summary>
        /// Zařízení klienta
        /// </summary>
        public static string TypZarizeni
        {
            get { return _TypZarizeni; }
        }

        static string _IP = "127.0.0.1";
        /// <summary>
        /// IP adresa serveru
        /// </summary>
        public static string IP
        {
            get { return _IP; }
        }

        static int _Port = 22425;
        public static int Port
        {
            get { return _Port; }
        }

        static string _User = String.Empty;
        /// <summary>
        /// užívateľské meno do CS užívateľa
        /// </summary>
        public static string User
        {
            get { return _User; }
        }

        static string _Heslo = String.Empty;
        public static string Heslo
        {
            get { return _Heslo; }
        }

        static int _Logovani = 0;
        public static int Logovani
        {
            get { return _Logovani; }
        }
        
        /// <summary>
        /// The default is 15 %, but a StavBaterie value in the file that cannot be parsed becomes
        /// -1, which turns off the battery timer in Form1. Setting it to 101 or more keeps the
        /// warning from ever appearing.
        /// </summary>
        static int _StavBaterie = 15;
        /// <summary>
        /// Při jaké hodnotě baterie se user informuje o nutnosti nabití (default na 15 %)
        ///  ak sa bude davat do konfigu ako 101 tak sa nesmie zobrazovat varovanie, myslim ze toto je najlepsi sposob na to aby varovanie o nabiti baterie neabudal
        /// </summary>
        public static int StavBaterie
        {
            get { return _StavBaterie; }
        }

        static string _Pracoviste = String.Empty;
        /// <summary>
        /// uživatelský název pracoviště proti kterému se bude přihlašovat
        /// </summary>
        public static string Pracoviste
        {
            get { return _Pracoviste; }
        }

        static string _HesloUkonceni = String.Empty;
        /// <summary>
        /// Heslo které bude vyžadováno při ukončení
        /// </summary>
        public static string HesloUkonceni
        {
            get { return _HesloUkonceni; }
        }

        static KeyEventArgs _Service = new KeyEventArgs(Keys.None);
        /// <summary>
        /// funkci je testovací menu vyvolané kombinací kláves
        /// </summary>
        public static KeyEventArgs Service
        {
            get { return _Service; }
        }

        static bool _AutoKeyboard = false;
        /// <summary>
        /// Automatické otevření klávesnice
        /// </summary>
        public static bool AutoKeyboard 
        {
            get { return _AutoKeyboard; }
        }

        static Keys _manualKeyboard = Keys.None;
        /// <summary>
        /// Klavesy pro ruční otevření klavesnice
        /// </summary>
        public static Keys ManualKeyboard 
        {
            get { return _manualKeyboard; }
        }
                

        /// <summary>
        /// Převede řetzec na zadanou zkráceku
        /// </summary>
        /// <param name="ShortCut">obsahuje iC ze dá dat do configu</param>
        private static KeyEventArgs GetShortCut(string ShortCut)
        { 
            Keys shortCut = Keys.None;
            
            try
            {
                if (!String.IsNullOrEmpty(ShortCut))
                {
                    ShortCut = ShortCut.Trim(' ', ';');
                    foreach (string k in ShortCut.Split('+'))
                        shortCut |= (Keys)Enum.Parse(typeof(System.Windows.Forms.Keys), k, true);
                }
            }
            catch (Exception) 
            {
                shortCut = Keys.None;
            }
            return new KeyEventArgs(shortCut);
        }

        /// <summary>
        /// Reads each name=value line. The name must consist of word characters only, names are
        /// case-sensitive, and unknown names are ignored. If a name appears more than once, the
        /// last value wins.
        /// </summary>
        public static void LoadConfigFile()
		{
			foreach (Match m in Regex.Matches(ReadINIFile(), @"(?<name>\w+)=(?<value>.*[^\r\n])"))
			{
				string value = m.Groups["value"].Value.Trim();
                switch (m.Groups["name"].Value)
                {
                    case "IP":
                        _IP = value;
                        break;
                    case "Port":
                        _Port = Base.Others.ConvertToInt(value, 22425);
                        break;    
                    case "User":
                        _User = value;
                        break;
                    case "Heslo":
                        _Heslo = value;
                        break;
                    case "Logovani":
                        _Logovani = Base.Others.ConvertToInt(value, 0);
                        break;
                    case "StavBaterie":
                        _StavBaterie = Base.Others.ConvertToInt(value, -1);
                        break;
                    case "HesloUkonceni":
                        _HesloUkonceni = value;
                        break;
                    case "Pracoviste":
                        _Pracoviste = value;
                        break;
                    case "Typ":
                        _TypZarizeni = value;
                        break;
                    case "Service":
                        _Service = GetShortCut(value);
                        break;
                    case "AutoKeyboard":
                        _AutoKeyboard = value.Equals("1");
                        break;
                    case "ManualKeyboard": // vim jedine F1,F10, ale fungovat by to melo na vsechny klavesy
                        // Only values starting with F are accepted. A value that does not parse
                        // leaves Keys.None, which turns off the configured keyboard key.
                        if (!String.IsNullOrEmpty(value) && value.StartsWith("F", StringComparison.OrdinalIgnoreCase))
                        { // zkusim su prekonvertovat
                            try
                            {
                                _manualKeyboard = (Keys)Enum.Parse(typeof(System.Windows.Forms.Keys), value, true);
                            }
                            catch
                            {
                                _manualKeyboard = Keys.None;
                            }
                        }
                        break;
                }
			}
		}

        /// <summary>
        /// Lines starting with ; are comments and are skipped. The file must exist, because
        /// StreamReader throws otherwise.
        /// </summary>
        private static string ReadINIFile()
        {
            StringBuilder sB = new StringBuilder();
            using (StreamReader sr = new StreamReader(Path.Combine(Form1.AppPath, "client.txt")))
			while (!sr.EndOfStream)
            {
                string line = sr.ReadLine().Trim();
                
				if (line.StartsWith(";")) { continue; }
                sB.Append(line + "\r\n");
            }
			return sB.ToString();
        }

        public static string AppPath
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            }
        }

    }
}
