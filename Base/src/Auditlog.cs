/*
 * Keeps a newest-first text log in a file beside the executing assembly's first module. Each write
 * reads the whole file, puts a timestamped entry in front, cuts the result to a character cap and
 * rewrites the file under a static lock. GetAuditlog and ShowAuditlog read the file without that
 * lock. A failed write shows an error through Message.DetailError and returns false.
 */
using System.IO;
using System.Text;

namespace Base
{
    public static class Auditlog
    {
        private const string _AUDITLOG_FILE = "auditlog.txt";
        private const bool _ENABLED = true;
        private const int _MAX_FILE_SIZE = 400000;

        /// <summary>
        /// Makes the read-modify-write cycle in AddToAuditlog run one caller at a time, within this
        /// process only.
        /// </summary>
        private static object _AuditlogFileLocker = new object();

        /// <summary>Zapise do auditlogu.</summary>
        /// <param name="message">Chybova hlaska</param>
        public static bool AddToAuditlog(string message)
        {
            bool success;

            string auditlogFile = System.IO.Path.GetDirectoryName(
                System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) +
                "\\" + _AUDITLOG_FILE;

            lock (_AuditlogFileLocker)
            {
                try
                {
                    string auditlogCurrData;
                    if (System.IO.File.Exists(auditlogFile))
                    {
                        System.IO.StreamReader srAuditlogRead = new System.IO.StreamReader(auditlogFile, Encoding.UTF8);
                        auditlogCurrData = srAuditlogRead.ReadToEnd();
                        srAuditlogRead.Close();
                    }
                    else auditlogCurrData = "";

                    // The new entry goes in front of the old text, so the newest entry is always
                    // at the top. The timestamp uses the current culture's format.
                    string NewData = "**** " + System.DateTime.Now.ToString() + " ****\r\n" + message + "\r\n" + auditlogCurrData;

                    // The cap counts characters, not bytes, and it cuts from the end, so the
                    // oldest text is lost first. For example, 400010 characters become the first
                    // 400000.
                    if (NewData.Length > _MAX_FILE_SIZE) NewData = NewData.Remove(_MAX_FILE_SIZE, NewData.Length - _MAX_FILE_SIZE);

                    using (System.IO.StreamWriter swAuditlogWrite = new System.IO.StreamWriter(auditlogFile, false, System.Text.Encoding.UTF8))
                    {
                        // WriteLine adds one line terminator after the whole combined block, and
                        // the file is overwritten, not appended to.
                        swAuditlogWrite.WriteLine(NewData);
                        swAuditlogWrite.Close();
                    }
                    success = true;
                }
                catch (System.Exception ex)
                {
                    success = false;
                    // The exception text is shown as the detail part of the error. The message
                    // code is translated by Message.
                    Message.DetailError("Chyba při zápisu do souboru {0}.", ex.ToString(), _AUDITLOG_FILE);
                }
            }

            return success;
        }

        public static string GetAuditlog()
        {
            string auditlogFile = System.IO.Path.GetDirectoryName(
                            System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) +
                            "\\" + _AUDITLOG_FILE;

            // Before the first AddToAuditlog there is no file: the log is empty.
            if (!File.Exists(auditlogFile)) return "";
            // File.OpenText reads the file as UTF-8, the same encoding AddToAuditlog writes.
            TextReader logfile = File.OpenText(auditlogFile);
            var resultLog = logfile.ReadToEnd();
            logfile.Close();

            return resultLog;
        }

        public static void ShowAuditlog()
        {
            MessageForm.Open(GetAuditlog(), "Auditlog");
        }
    }
}
