using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Base
{
    public class Others
    {
        public static uint GetMemoryStatus()
        {
            // The buffer is laid out as the MEMORYSTATUS struct in eight uints. If the native call
            // is missing, the array stays zeroed and the method returns 0.
            uint[] result = new uint[8];

            unsafe
            {
                try
                {
                    fixed (uint* pResult = &result[0])
                    {
                        Base.ExternalFunctions.Coredll.GlobalMemoryStatus(pResult);
                    }
                }
                catch (DllNotFoundException)
                {
                    //  Memory Statistics functions are not available on PPC2002.
                }
                catch (MissingMethodException)
                {
                    //  The method GlobalMemoryStatus is not available on PPC2002.
                }
            }

            //Jen napsané použité zdroje
            return result[3];
        }

                #region Sound (not standard)
        public class TransparentPictureBox : PictureBox
        {
            #region Member variables
            private Color _transparentColor = Color.White;
            #endregion

            #region Properties
            /// <summary>
            /// Gets or sets the color of the transparent.
            /// </summary>
            /// <value>The color of the transparent.</value>
            public Color TransparentColor
            {
                get { return _transparentColor; }
                set { _transparentColor = value; }
            }
            #endregion

            #region Event methods
            /// <summary>
            /// Handles the OnPaint event on the PictureBox.
            /// </summary>
            /// <param name="e">The <see cref="System.Windows.Forms.PaintEventArgs"/> instance containing the event data.</param>
            protected override void OnPaint(PaintEventArgs e)
            {
                if (this.Image != null)
                {
                    // Draw our image without the transparent color.
                    Rectangle rectDest = new Rectangle(0, 0, this.Width, this.Height);
                    Rectangle rectSource = new Rectangle(0, 0, this.Image.Width, this.Image.Height);
                    using (System.Drawing.Imaging.ImageAttributes imageAttr = new System.Drawing.Imaging.ImageAttributes())
                    {
                        // The top-left pixel is taken as the transparent key, not TransparentColor. A
                        // non-Bitmap Image makes this cast throw.
                        Color trans = ((Bitmap)this.Image).GetPixel(0, 0);
                        imageAttr.SetColorKey(trans, trans);
                        e.Graphics.DrawImage(this.Image, rectDest, rectSource.X, rectSource.Y, rectSource.Width, rectSource.Height, GraphicsUnit.Pixel, imageAttr);
                    }
                }
            }

            /// <summary>
            /// Handles the OnPaintBackground event on the PictureBox.
            /// </summary>
            /// <param name="e">The <see cref="System.Windows.Forms.PaintEventArgs"/> instance containing the event data.</param>
            protected override void OnPaintBackground(PaintEventArgs e)
            {
                // The background is filled with the parent's colour so that keyed-out pixels show
                // the parent through. A control without a parent throws here.
                using (SolidBrush backBrush = new SolidBrush(this.Parent.BackColor))
                    e.Graphics.FillRectangle(backBrush, this.ClientRectangle);
            }
            #endregion
        }

        [System.Runtime.InteropServices.DllImport("coredll")]
        static extern bool PlaySound(string szSound, IntPtr hMod,
           PlaySoundFlags flags);

        [Flags]
        enum PlaySoundFlags : int
        {
            SND_SYNC = 0x0000,
            SND_ASYNC = 0x0001,
            SND_NODEFAULT = 0x0002,
            SND_MEMORY = 0x0004,
            SND_LOOP = 0x0008,
            SND_NOSTOP = 0x0010,
            SND_NOWAIT = 0x00002000,
            SND_ALIAS = 0x00010000,
            SND_ALIAS_ID = 0x00110000,
            SND_FILENAME = 0x00020000,
            SND_RESOURCE = 0x00040004
        }
        
        public static void PlaySound(string strFileName)
        {
            // The call is asynchronous and by file name, so it returns at once and a new sound
            // cuts off the current one.
            PlaySound(strFileName, IntPtr.Zero, PlaySoundFlags.SND_ASYNC | PlaySoundFlags.SND_FILENAME);
        }
        #endregion //Sound (not standard)

        #region Converzion
        public static int ConvertToInt(object source, int def)
        {
            int retVal;
            try
            {
                retVal = Convert.ToInt32(source);
            }
            catch (Exception)
            {
                retVal = def;
            }
            return retVal;
        }

        //Převede jen čísla bez tečky
        public static SqlInt32 ConvertToSqlInt(object source)
        {
            try
            {
                return Convert.ToInt32(source);
            }
            catch
            {
                return SqlInt32.Null;
            }
        }

        public static decimal ConvertToDecimal(object source, decimal def)
        {
            try
            {
                return ConvertToDecimal(source);
            }
            catch
            {
                return def;
            }
        }
        public static decimal ConvertToDecimal(object source)
        {
            // Any comma is turned into a dot first, so "1,5" and "1.5" both parse as 1.5. A value
            // holding both separators, such as "1.000,5", fails. A null source throws here.
            System.Globalization.CultureInfo ci = (System.Globalization.CultureInfo.InvariantCulture.Clone()) as System.Globalization.CultureInfo;
            ci.NumberFormat.NumberDecimalSeparator = ".";
            return Convert.ToDecimal(source.ToString().Replace(",", "."), ci);
        }

        //Číslice s decimálním oddělovačem teckou a s/bez mínusu
        public static SqlDecimal ConvertToSqlDecimal(object source)
        {
            try
            {
                return ConvertToDecimal(source);
            }
            catch
            {
                return SqlDecimal.Null;
            }
        }

        //Kontrola, jestli je parametr převoditelný na decimal
        public static bool KontrolaStrToDec(object source)
        {
            try
            {
                ConvertToDecimal(source);
            }
            catch
            {
                return false;
            }
            return true;
        }
        
        //Kontrola, jestli je parametr převoditelný na int
        public static bool KontrolaStrToInt(object source)
        {
            try
            {
                Convert.ToInt32(source);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool KontrolaStrToDigits(string source)
        {
            foreach (char c in source)
            {
                // An empty string contains no non-digit characters and therefore returns true.
                if (!char.IsDigit(c)) {return false;}
            }

            return true;
        }
        public static SqlDateTime ConvertToDateTime(string input)
        {
            string datePart = string.Empty;
            string timePart = string.Empty;
            string suffix = string.Empty;

            int year = 0;
            int month = 0;
            int day = 0;

            int hour = 0;
            int minute = 0;
            int second = 0;

            if (string.IsNullOrEmpty(input)) return SqlDateTime.Null;

            input = input.Trim();

            // Any dot, dash, colon, slash or whitespace selects the separated format. Otherwise
            // only a bare six-digit YYMMDD value is accepted.
            if (System.Text.RegularExpressions.Regex.IsMatch(input, @"[\.\-\:\s/]"))
            {
                //FORMATOVANÝ  FORMÁT

                bool isParsedDate = false;

                // The input is split on single whitespace characters, so two spaces in a row leave
                // an empty time part and the suffix moves along.
                string[] inputParts = System.Text.RegularExpressions.Regex.Split(input, @"\s");
                datePart = inputParts[0];
                if (inputParts.Length > 1) timePart = inputParts[1];
                if (inputParts.Length > 2) suffix = inputParts[2];

                if (!string.IsNullOrEmpty(datePart))
                {
                    //DD.MM.YYYY nebo D.M.YYYY
                    System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(datePart,
                        @"^(\d){1,2}\.(\d){1,2}\.(\d){2,4}$");

                    if (match.Success)
                    {
                        inputParts = System.Text.RegularExpressions.Regex.Split(match.Value, @"[\.\-\:\s/]");

                        day = Convert.ToInt32(inputParts[0]);
                        month = Convert.ToInt32(inputParts[1]);
                        year = Convert.ToInt32(inputParts[2]);
                        // Years below 1000 are taken as this century, so "5.3.24" gives 2024. A
                        // three-digit year such as 999 becomes 2999.
                        if (year < 1000) year += 2000;

                        isParsedDate = true;
                    }

                    //RRRR-MM-DD
                    match = System.Text.RegularExpressions.Regex.Match(datePart,
                        @"^(\d){2,4}\-(\d){1,2}\-(\d){1,2}$");

                    if (match.Success && !isParsedDate)
                    {
                        inputParts = System.Text.RegularExpressions.Regex.Split(match.Value, @"[\.\-\:\s/]");

                        year = Convert.ToInt32(inputParts[0]);
                        if (year < 1000) year += 2000;
                        month = Convert.ToInt32(inputParts[1]);
                        day = Convert.ToInt32(inputParts[2]);

                        isParsedDate = true;
                    }

                    //DD/MM/YYYY nebo D/M/YYYY
                    match = System.Text.RegularExpressions.Regex.Match(datePart,
                        @"^(\d){1,2}\/(\d){1,2}\/(\d){2,4}$");

                    // Slashed dates are read month first, so "03/05/2024" is March 5.
                    if (match.Success && !isParsedDate)
                    {
                        inputParts = System.Text.RegularExpressions.Regex.Split(match.Value, @"[\.\-\:\s/]");

                        month = Convert.ToInt32(inputParts[0]);
                        day = Convert.ToInt32(inputParts[1]);
                        year = Convert.ToInt32(inputParts[2]);
                        if (year < 1000) year += 2000;

                        isParsedDate = true;
                    }

                    if (!isParsedDate)
                    {
                        throw new FormatException(Message.GetMessage("Chybný formát datumu ({0}).", input));
                    }
                }

                if (!string.IsNullOrEmpty(timePart))
                {
                    System.Text.RegularExpressions.Match match =
                        System.Text.RegularExpressions.Regex.Match(timePart, @"^(\d){1,2}[\:\.](\d){1,2}([\:\.](\d){1,2}){0,1}$");

                    if (match.Success)
                    {
                        inputParts = System.Text.RegularExpressions.Regex.Split(match.Value, @"[\.\-\:\s/]");

                        hour = Convert.ToInt32(inputParts[0]);
                        minute = Convert.ToInt32(inputParts[1]);
                        if (inputParts.Length > 2) second = Convert.ToInt32(inputParts[2]);

                        if (!string.IsNullOrEmpty(suffix))
                        {
                            // "pm" adds 12 to an hour below 12, and "am" turns hour 12 into 0, so
                            // "12:30 am" is half past midnight.
                            if (suffix.ToLower() == "pm" && hour < 12) hour += 12;
                            if (suffix.ToLower() == "am" && hour == 12) hour = 0;
                        }
                    }
                    else
                    {
                        throw new FormatException(Message.GetMessage("Chybný formát času ({0}).", input));
                    }
                }


            }
            else
            {
                //BEZ  FORMÁT

                if (System.Text.RegularExpressions.Regex.IsMatch(input, @"^(\d){6}$"))
                {
                    // Six digits are read as YYMMDD in the 2000s, so "240315" gives 15 March 2024.
                    year = Convert.ToInt32("20" + input.Substring(0, 2));
                    month = Convert.ToInt32(input.Substring(2, 2));
                    day = Convert.ToInt32(input.Substring(4, 2));
                }
                else
                {
                    throw new FormatException(Message.GetMessage("Chybný formát datumu ({0}).", input));
                }

            }

            // Invalid parts, such as month 13, make the SqlDateTime constructor throw. A date
            // given without a time gets midnight.
            return new SqlDateTime(year, month, day, hour, minute, second);
        }

        public static Graphics Grafika
        {
            get { return _Grafika; }
        }
        private static Graphics _Grafika = null;

        

     
        ///<summary> Nastaví globálně měřítko textu </summary>
        public static void SetFontScale(string name, float scale, bool bold)
        {
            _FontName = name;
            _FontScale = scale;
            _FontBold = bold;
        }
        private static string _FontName = "";
        private static float _FontScale = 100;
        private static bool _FontBold = false;
        public static Font ApplyFontScale(Font originFont)
        {
            // Defaults of an empty name, scale 100 and not bold return the original Font instance.
            // Any override creates a new Font. A scale of 150 turns 8 pt into 12 pt.
            if (!string.IsNullOrEmpty(_FontName) || _FontBold || _FontScale != 100)
                return new Font(
                    string.IsNullOrEmpty(_FontName) ? originFont.Name : _FontName, 
                    originFont.Size * _FontScale / 100, 
                    _FontBold ? originFont.Style | FontStyle.Bold : originFont.Style);
            else
                return originFont;
        }
        #endregion  //Converzion


        #region Grafika

        ///<summary> Vytvoří grafiku z ovládacího prvku, hledá se ve zdech </summary>
        ///<param name="c"> Ovládací prvek, který je obsažen ve formuláři </param> 
        ///<returns> Výsledek určuje správnou funkci metody </returns>
        public static bool CreateGrafikaFromForm(Control c)
        {
            if (_Grafika != null) _Grafika.Dispose();
            return CreateGraphicsFromForm(c, ref _Grafika);
        }
        ///<summary> To samé, co CreateGrafikaFromForm, ale ukládá do zadaného pole </summary>
        public static bool CreateGraphicsFromForm(Control c, ref Graphics g)
        {
            g = CreateGraphicsFromForm(c);
            return g != null;
        }
        ///<summary> Vrací grafiku v obalu, kde dojde k nalezení rodičovského ovládacího prvku, který je typu <code>Form</code> </summary>
        public static Graphics CreateGraphicsFromForm(Control c)
        {
            Graphics retVal = null;
            // The method walks up the parent chain until it reaches a Form. A control that is not
            // on any form yields null.
            if (c != null && c is Form)
            {
                retVal = c.CreateGraphics();
            }
            else if (c != null && c.Parent != null)
            {
                retVal = CreateGraphicsFromForm(c.Parent);
            }
            return retVal;
        }
        ///<summary> Zmenšení bitmapy na zadaný rozměr </summary>
        ///<param name="original"> Zdrojová bitmapa </param>
        ///<param name="newX"> Šířka výstupní bitmapy </param>
        ///<param name="newY"> Výška výstupní bitmapy </param>
        ///<returns> Změněná bitmapa </returns>
        public static Bitmap ResizeBitmap(Bitmap original, int newX, int newY)
        {
            Rectangle sourceRectangle = new Rectangle(0,0,original.Width, original.Height);
            Rectangle rectangleDestination = new Rectangle(0, 0, newX, newY);
            // The source bitmap is not disposed here, and the caller owns the returned bitmap.
            Bitmap newBitmap = new Bitmap(newX, newY);
            using (Graphics grTarget = Graphics.FromImage(newBitmap))
                grTarget.DrawImage(original, rectangleDestination, sourceRectangle, GraphicsUnit.Pixel);
            return newBitmap;
        }

        #endregion //Grafika

        ///<summary> Porovnání textu v defaultText a enteredText </summary>
        ///<param name="type"> Datový typ operandu </param>
        ///<param name="defaultText"> Text #1 </param>
        ///<param name="enteredText"> Text #2 </param>
        ///<returns> Výsledek je ok že datový typ je převodný a operand existuje </returns>
        public static bool CompareValues(InputDataType type, string defaultText, string enteredText)
        {
            bool retVal = false;
            try
            {
                switch (type)
                {
                    case InputDataType.Text: retVal = defaultText.ToLower().Equals(enteredText.ToLower()); break;
                    case InputDataType.Integer: retVal = Convert.ToInt32(defaultText) == Convert.ToInt32(enteredText); break;
                    case InputDataType.Decimal: retVal = ConvertToDecimal(defaultText) == ConvertToDecimal(enteredText); break;
                    case InputDataType.DateTime: retVal = ConvertToDateTime(defaultText).Equals(ConvertToDateTime(enteredText)); break;
                }
            }
            catch (FormatException fe)
            {
                Auditlog.AddToAuditlog(fe.Message + "\r\n" + fe.ToString());
                Message.DetailError(fe.Message, fe.ToString());
                retVal = false;
            }
            return retVal;
        }

        ///<summary> Slouží k vytvoření odkazu na soubor s programem. Používá se hlavně pro instalce </summary>
        ///<param name="destination"> Přímý výraz jména programu (předpokládá se EXE soubor včetně cesty) </param>
        ///<param name="shortCut"> název a cesta k souboru s parametry, který se vytvoří </param>
        ///<param name="parameters"> Parametry linie programu </param>
        public static bool CreateLink(string destination, string shortCut, string parameters)
        {
            try
            {
                bool wantspace = false;     //Příznak s mezerou v jméně programu
                destination = destination.Trim();
                if (destination.IndexOf(' ') > -1) wantspace = true;
                if (string.IsNullOrEmpty(parameters)) parameters = string.Empty; //Co když je null
                string _TextLink = destination;     //Pro uložení výsledného řetězce
                // The length counts the quotes added below and the separator only when there are
                // parameters, so it matches the written text.
                int lengthTextLink = destination.Length + (wantspace ? 2 : 0) + (parameters.Length > 0 ? parameters.Length + 1 : 0);  //Délka celého řetezce s parametry

                //Zabezlečení přenosu paramentrů v případě, že je mezera v názvu
                if (wantspace) _TextLink = "\"" + _TextLink + "\"";

                //připojení parametrů
                if (parameters != null && parameters.Length > 0) _TextLink = _TextLink + " " + parameters;

                //Zpracování uložení a souborem délky, který bude předán parametrem
                using (System.IO.FileStream fsPolozka = new System.IO.FileStream(shortCut, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
                using (System.IO.StreamWriter tsPolozka = new System.IO.StreamWriter(fsPolozka))
                {
                    // The file is written as "<length>#<command line>". For example, "\Prog.exe" with
                    // "-a" gives "12#\Prog.exe -a".
                    tsPolozka.Write(lengthTextLink.ToString() + "#" + _TextLink);

                    tsPolozka.Close();
                    fsPolozka.Close();
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        

        public static string ApplicationPath
        {
            get
            {
                // The path is the directory of the first module of the running assembly. It is the
                // root for the TRACE folder.
                return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            }
        }


        #region Base dotnet functionality replacement
        public static IEnumerable<T> FromSingleItem<T>(T item)
        {
            yield return item;
        }
        #endregion //Base dotnet functionality replacement


        public static bool TraceEnabled = false;

        private static Trace.Trace _Trace = null;

        /// <summary>
        /// Every read pushes the current TraceEnabled value into the shared instance, so changing
        /// the static field takes effect on the next access.
        /// </summary>
        public static Trace.Trace Trace
        {
            get
            {

                if (_Trace == null)
                {
                    // The instance is created lazily without locking. Its constructor also creates
                    // the TRACE folder and may delete an old file.
                    _Trace = new Trace.Trace("TRC", false);
                    _Trace.EnabledTrace = TraceEnabled ? 1 : 0;
                }
                else
                    _Trace.EnabledTrace = TraceEnabled ? 1 :0;

                return _Trace;
            }
        }
    }
}
