/*
 * Translates Czech message codes into English when Language is "EN", and shows info, warning and
 * error dialogs through MessageForm. The English table is built the first time EN is read.
 * AddTranslates extends it but skips keys that are already present. A code missing from the table,
 * or any other Language value, is shown as given. The overloads that take args format the
 * translated text with string.Format.
 */
using System.Collections.Generic;

namespace Base
{
    public static class Message
    {
        /// <summary>
        /// Only "EN" changes output. Every other value, including the empty default, leaves codes
        /// untranslated.
        /// </summary>
        public static string Language = "";

        public static void AddTranslates(Dictionary<string, string> dictionary)
        {
            foreach (string word in dictionary.Keys)
            {
                // Reading EN builds the built-in table first, so built-in entries and earlier
                // registrations always win over later ones with the same key.
                if (!EN.ContainsKey(word)) EN.Add(word, dictionary[word]);
            }
        }

        private static Dictionary<string, string> _EN = null;
        public static Dictionary<string, string> EN
        {
            get
            {
                // The table is built on first use, with no locking.
                if (_EN == null)
                    _EN = _GetTranslates("EN");

                return _EN;
            }
        }

        private static Dictionary<string, string> _GetTranslates(string language)
        {
            // Dictionary.Add throws on a duplicate key, so each Czech code may appear only once
            // below.
            Dictionary<string, string> tran = new Dictionary<string, string>();
            tran.Add("Dotaz", "Question");
            tran.Add("Dialog", "Dialog");
            tran.Add("Filtr se nepovedlo sestavit ({0}).", "Setting up filtr failed ({0}).");
            tran.Add("Chyba", "Error");
            tran.Add("Chyba při formátování textu", "Text formatting error.");
            tran.Add("Chyba při zápisu do souboru {0}.", "Write error to file {0}.");
            tran.Add("Chybný formát datumu ({0}).", "Invalid date format ({0}).");
            tran.Add("Chybný formát času ({0}).", "Invalid time format ({0}).");
            tran.Add("Nastavit", "Set up");
            tran.Add("Neobsahuje", "Doesn't contain");
            tran.Add("Nepodařilo se setřídit data podle zadaného sloupečku.", "Data sorting failed");
            tran.Add("Nezačíná na", "Doesn't start with");
            tran.Add("Obsahuje", "Contains");
            tran.Add("Opravdu si přejete log (error_{0}.txt) uložit?", "Really save the log (error_{0}.txt)?");
            tran.Add("Řádkový filtr", "Row filter");
            tran.Add("Storno", "Cancel");
            tran.Add("Ulož", "Save");
            tran.Add("Vymazat", "Delete");
            tran.Add("Začíná na", "Starts with");

            return tran;
        }

        public static string GetMessage(string code)
        {
            // When nothing matches, the code itself is the message, so Czech text works as its own
            // default.
            string message = code;
            switch (Language)
            {
                case "EN":
                    if (EN.ContainsKey(code)) message = EN[code];
                    break;
                default: break;
            }

            return message;
        }

        public static string GetMessage(string code, params object[] args)
        {
            // Arguments are formatted after translation, so both the Czech code and its English
            // text must hold the same placeholders. For example, with "EN", "Chyba při zápisu do
            // souboru {0}." and "auditlog.txt" give "Write error to file auditlog.txt.". A
            // placeholder with no matching argument makes string.Format throw.
            return string.Format(GetMessage(code), args);
        }

        public static void Info(string code)
        {
            MessageForm.Open(GetMessage(code), "Info", string.Empty);
        }

        public static void Info(string code, params object[] args)
        {
            MessageForm.Open(GetMessage(code, args), "Info", string.Empty);
        }

        public static void Warning(string code)
        {
            // "Upozornění" is not in the built-in table, so it stays Czech under "EN" unless it is
            // added through AddTranslates.
            MessageForm.Open(GetMessage(code), GetMessage("Upozornění"), string.Empty);
        }

        public static void Warning(string code, params object[] args)
        {
            MessageForm.Open(GetMessage(code, args), GetMessage("Upozornění"), string.Empty);
        }

        public static void DetailWarning(string code, string detail)
        {
            MessageForm.Open(GetMessage(code), GetMessage("Upozornění"), detail);
        }

        public static void DetailWarning(string code, string detail, params object[] args)
        {
            MessageForm.Open(GetMessage(code, args), GetMessage("Upozornění"), detail);
        }

        public static void Error(string code)
        {
            // Errors use a DarkRed colour. Info and warning dialogs use none.
            MessageForm.Open(GetMessage(code), GetMessage("Chyba"), string.Empty, System.Drawing.Color.DarkRed);
        }

        public static void Error(string code, params object[] args)
        {
            MessageForm.Open(GetMessage(code, args), GetMessage("Chyba"), string.Empty, System.Drawing.Color.DarkRed);
        }

        public static void DetailError(string code, string detail)
        {
            MessageForm.Open(GetMessage(code), GetMessage("Chyba"), detail, System.Drawing.Color.DarkRed);
        }

        public static void DetailError(string code, string detail, params object[] args)
        {
            MessageForm.Open(GetMessage(code, args), GetMessage("Chyba"), detail, System.Drawing.Color.DarkRed);
        }

        /// <summary>
        /// A new array is built on each read, so it follows the current Language.
        /// </summary>
        public static string[] AnoNe { get { return new string[] { GetMessage("ANO"), GetMessage("NE") }; } }
        /// <summary>
        /// "OK" is never translated. Only the cancel text goes through GetMessage.
        /// </summary>
        public static string[] OKCancel { get { return new string[] { "OK", GetMessage("Zrušit") }; } }
    }
}
