using System;
using System.Collections.Generic;
using System.IO;

namespace Base.Trace
{
    ///<summary> Nejobecnější továrna pro vytváření konkrétního typu trasování </summary>
    public sealed class Trace
    {
        ///<summary> Rozdělit soubory trasování po dnech </summary>
        public static bool RozdelitTrace
        {
            get { return _RozdelitTrace; }
            set { _RozdelitTrace = value; }
        }
        private static bool _RozdelitTrace = false;

        internal bool ExceptionAlwaysWrite = false;
        ///<summary> Povolené trasování </summary>
        public int EnabledTrace
        {
            get { return Enabled; }
            set { Enabled = value; }
        }
        ///<summary> Stupeň nastavený na hodnotu 0 zakazuje trasování </summary>
        internal int Enabled;
        ///<summary> Název souboru </summary>
        internal readonly string FileName;
        ///<summary> Adresář pro soubory trasování </summary>
        private string _TraceDirectory;
        ///<summary> Aktuální úroveň zanoření </summary>
        private Dictionary<int, int> _CurrentDepth;

        ///<summary> Konstruktor pro továrnu trasování </summary>
        public Trace(string filename, bool exceptionAlwaysWrite)
        {
            ExceptionAlwaysWrite = exceptionAlwaysWrite;

            Enabled = 0;
            _CurrentDepth = new Dictionary<int, int>();

            //Nastaví jméno souboru s se statickými daty
            FileName = filename;

            //Kontole, jestli cesty pro soubory trasování existují
            _TraceDirectory = Path.Combine(Others.ApplicationPath, "TRACE");

            if (!Directory.Exists(_TraceDirectory)) Directory.CreateDirectory(_TraceDirectory);

            //Rozdělit trasování
            if(_RozdelitTrace)
            {
                //Smazat nejstarší soubor
                FileInfo[] files = new DirectoryInfo(_TraceDirectory).GetFiles("*.csv");
                // Runs only when day splitting is on. It counts every CSV in the directory,
                // including rotated parts of the same day.
                if (files.Length > 5)
                {
                    List<FileInfo> list = new List<FileInfo>(files);
                    // Sorting newest first puts the oldest CSVs at the end; every file past the
                    // five newest is deleted.
                    list.Sort(_CreationDateComparer);

                    //V seznamu zůstanou jen nejmladší soubory
                    for (int i = 5; i < list.Count; i++) File.Delete(list[i].FullName);
                }
            }

        }
        private int _CreationDateComparer(FileInfo f1, FileInfo f2)
        {
            // Negating DateTime.Compare sorts descending: the newest creation time comes first and
            // the oldest last.
            return DateTime.Compare(f1.CreationTime, f2.CreationTime) * -1;
        }


      
        
        

        ///<summary> Vrátí neaktivní a prázdnou továrnu pro vytvoření skutečného trasování </summary>   
        public TraceScope CreateScope(string methodName)
        {
            return CreateScope(methodName, (string)null);
        }
        public TraceScope CreateScope(string methodName, object objekt)
        {
            return CreateScope(methodName, objekt.GetType().Name);
        }
        public TraceScope CreateScope(string methodName, string objectName)
        {
            return CreateScope(System.Threading.Thread.CurrentThread.ManagedThreadId, methodName, objectName, (string)null);
        }
        public TraceScope CreateScope(string methodName, object objekt, string format, params object[] args)
        {
            return CreateScope(System.Threading.Thread.CurrentThread.ManagedThreadId, methodName, objekt.GetType().Name, format, args);
        }
        public TraceScope CreateScope(int threadId, string methodName, object objekt, string format, params object[] args)
        {
            return CreateScope(threadId, methodName, objekt.GetType().Name, format, args);
        }
        public TraceScope CreateScope(int threadId, string methodName, string objectName, string format, params object[] args)
        {
            // A depth of -1 marks a scope that was created while tracing was disabled or with
            // thread id 0. Such a scope never touches the per-thread depth table.
            int scopeDepth = -1;

            if(Enabled > 0)
            {
                // Thread id 0 is never tracked in the depth table, so its scopes stay at depth -1
                // unless tracing is on. Even then they get no entry.
                if (threadId != 0)
                lock (_CurrentDepth)
                {
                    // The first scope on a thread gets depth 0 and each nested scope adds one. For
                    // example, three nested scopes on thread 5 give depths 0, 1 and 2.
                    if (_CurrentDepth.TryGetValue(threadId, out scopeDepth))
                    {
                        scopeDepth++;
                        this._CurrentDepth[threadId] = scopeDepth; //Mám v konstruktoru obsazeno a nemůžu použít konstruktor s parametrem inicializačních hodnot
                    }
                    else
                    {
                        scopeDepth = 0;
                        this._CurrentDepth.Add(threadId, scopeDepth);
                    }
                }
            }

            //Vytvoří pozici pro zápis informací o trasování, které jsou dále vytvářeny
            return new TraceScope(this, threadId, scopeDepth, methodName, objectName, format, args);
        }

        public void TraceInfo(string format, params object[] args)
        {
            WriteInfo(TraceScope.Empty, format, args);

        }

        //Jedním souborem lze souběžně pracovat; úrovně zanoření různých vláken se mění pod zámkem
        //tabulky, takže ukončení trasování s jinou úrovní zanoření vlákno nezamkne.

        #region Metody pro jednotlivé typy vnitřních kódů
        internal void DecreaseDepth(int threadId, int scopeDepth)
        {
            if (threadId != 0)
            lock (_CurrentDepth)
            {
                int currentDepth;
                // The dictionary is shared by the scopes of every thread, so it is read and
                // written under its lock.
                if (_CurrentDepth.TryGetValue(threadId, out currentDepth))
                {
                    // Closing the depth-0 scope removes the thread entry, so the next scope on
                    // that thread starts again at 0. Any other depth rewinds to the parent level
                    // (scopeDepth - 1).
                    if (scopeDepth == 0)
                    {
                        _CurrentDepth.Remove(threadId);
                    }
                    else
                    {
                        this._CurrentDepth[threadId] = scopeDepth - 1;
                    }
                }
                else
                    throw new InvalidOperationException("Trace: Thread not found!");
            }
        }
        internal void WriteCaughtException(TraceScope ts, Exception e, string format, params object[] args)
        {
            _WriteException(ts, TraceRowKind.Caught_Exception, e, format, args);
        }
        internal void WriteEnd(TraceScope ts, string format, params object[] args)
        {
            _Write(ts, TraceRowKind.End, format, args);
        }
        internal void WriteExceptionToBeThrown(TraceScope ts, Exception e)
        {
            WriteExceptionToBeThrown(ts, e, null);
        }
        internal void WriteExceptionToBeThrown(TraceScope ts, Exception e, string format, params object[] args)
        {
            _WriteException(ts, TraceRowKind.Exception, e, format, args);
        }
        internal void WriteInfo(TraceScope ts, string format, params object[] args)
        {
            if (Enabled > 0) 
            {
                _Write(ts, TraceRowKind.Info, format, args);
            }
            
        }
        internal void WriteStart(TraceScope ts, string format, params object[] args)
        {
            _Write(ts, TraceRowKind.Start, format, args);
        }
        private enum TraceRowKind { Start, End, Info, Caught_Exception, Exception };
        #endregion  //Metody pro jednotlivé typy vnitřních kódů

        private int _FileNameComparer(FileInfo f1, FileInfo f2)
        {
            string name1 = Path.GetFileNameWithoutExtension(f1.Name);
            string name2 = Path.GetFileNameWithoutExtension(f2.Name);
            // Only the text after the last underscore is compared, so "TRC_2024_01_05_3" yields
            // "3". Numeric suffixes sort descending, which makes the highest part number come
            // first.
            name1 = name1.Substring(name1.LastIndexOf('_') + 1);
            name2 = name2.Substring(name2.LastIndexOf('_') + 1);
            try
            {
                int i1 = Convert.ToInt32(name1);
                int i2 = Convert.ToInt32(name2);
                if (i1 == i2) return 0;
                if (i1 > i2) return -1;
                return 1;
            }
            catch
            {
                // A non-numeric suffix makes either conversion throw, and the pair then falls back
                // to an ordinal comparison of the full names.
                return string.Compare(f1.Name, f2.Name);
            }

        }

        //Vrací vnreje kódu zprávy:  [úroveň vnoření] +
        private object _TraceFileLocker = new object();
        private void _Write(TraceScope ts, TraceRowKind rowKind, string format, params object[] args)
        {
            // Exception rows pass this check even when tracing is disabled. _WriteException has
            // already applied ExceptionAlwaysWrite to them.
            if (Enabled > 0 || rowKind == TraceRowKind.Caught_Exception || rowKind == TraceRowKind.Exception)
            {
                //Vyčištění paměti
                if (BarCodeScanner.MobileDevice.IsWinCE)
                {
                    // The double collect-and-finalize pass makes the memory figure below reflect
                    // live objects only, at the cost of a full GC on every trace row on CE
                    // devices.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }

                uint memory = Others.GetMemoryStatus();

                // Depth -1 gives "[-1]" followed by no plus signs. Depth 2 gives "[2]+++".
                string strDepth = string.Format("[{1}]{0}", new string('+', ts.Depth + 1), ts.Depth);
                // Null or empty args leave the format text as written, so braces in it are never
                // interpreted. Otherwise string.Format applies and throws if the placeholders do
                // not match args.
                format = string.IsNullOrEmpty(format) ? string.Empty : ((args == null || args.Length == 0) ? format : string.Format(format, args));
                DateTime now = DateTimePrecisely.Now;
                if (rowKind == TraceRowKind.Start)
                {
                    // Start rows stamp the scope so the matching End row can report elapsed
                    // milliseconds and the memory delta. An End row without a prior Start measures
                    // from tick 0.
                    ts.TickOnStart = now.Ticks;
                    ts.MemoryOnStart = memory;
                }

                string template = "{0};{1};{2};{3};{4};{5};{6};{7};{8};{9}\r\n";
                string record = string.Format(
                    template
                    , ts.ThreadId.ToString().PadLeft(2)
                    , now.ToString("HH:mm:ss,fff")
                    , memory
                    , rowKind.ToString().ToUpper()
                    , (rowKind == TraceRowKind.End) ? TimeSpan.FromTicks(now.Ticks - ts.TickOnStart).TotalMilliseconds.ToString("0") : string.Empty
                    , (rowKind == TraceRowKind.End) ? ((long)memory - (long)ts.MemoryOnStart).ToString("0") : string.Empty
                    , ts.MethodName
                    , format
                    , ts.ObjectName
                    , strDepth);

                // The date is always part of the name, so files change daily whatever
                // RozdelitTrace says. That flag only controls size rotation and old-file deletion.
                string traceFileName = FileName + "_" + now.ToString("yyyy_MM_dd");
                string ext = ".csv";
                string fileName = traceFileName + ext;
                string filePath = Path.Combine(_TraceDirectory, fileName);

                //Každé vlákno nabere objekt pro uzamčení a poté čeká, až se k němu "někdo dokope"
                lock (_TraceFileLocker)
                {
                    //Kontrola jestliže je maximální velikosti souboru trasování dosaženo
                    if (_RozdelitTrace)
                    {
                        if (File.Exists(filePath))
                        {
                            long fileLen = new FileInfo(filePath).Length;
                            // Rotation starts once today's file exceeds 1 MiB (1048576 bytes).
                            if (fileLen > 1024 * 1024)
                            {

                                //Listování adresáře pro soubory trasování
                                FileInfo[] files = new DirectoryInfo(_TraceDirectory).GetFiles(traceFileName + "_*" + ext);

                                //Přejmenování souborů na adresáři v návaznosti na jejich staří
                                //Změna názvu  u starších souborů staří, jestliže starší soubor už existuje
                                if (files.Length > 0)
                                {
                                    List<FileInfo> list = new List<FileInfo>(files);
                                    // Parts are renamed highest first, so _3 becomes _4 before _2
                                    // becomes _3, and no move ever targets a name that still
                                    // exists.
                                    list.Sort(_FileNameComparer);

                                    foreach (FileInfo f in list)
                                    {
                                        string oldTraceFileName = Path.GetFileNameWithoutExtension(f.Name);
                                        string oldVersion = oldTraceFileName.Substring(oldTraceFileName.LastIndexOf('_') + 1);
                                        int newVersion = 0;
                                        try
                                        {
                                            newVersion = Convert.ToInt32(oldVersion) + 1;
                                        }
                                        catch
                                        {
                                            // A part whose suffix is not a number is renamed to a
                                            // random number below 999. That can clash with an
                                            // existing name, and File.Move then throws inside the
                                            // lock.
                                            Random r = new Random();
                                            newVersion = r.Next(999);
                                        }
                                        File.Move(Path.Combine(_TraceDirectory, f.Name), Path.Combine(_TraceDirectory, traceFileName + "_" + newVersion.ToString() + ext));
                                    }
                                }

                                //Přejmenování souboru trasování na název s indexem 1
                                File.Move(filePath, Path.Combine(_TraceDirectory, traceFileName + "_" + 1.ToString() + ext));

                            }
                        }
                    }

                    //Otevře se výstupní proud - toky zároveň
                    using (StreamWriter sw = System.IO.File.AppendText(filePath))
                    {
                        //Do nastaveného souboru doplní text na konec
                        try
                        {
                            sw.Write(record);
                            sw.Close();
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        private void _WriteException(TraceScope ts, TraceRowKind rowKind, Exception e, string format, params object[] args)
        {
            // ExceptionAlwaysWrite lets exception rows through while tracing is disabled. _Write
            // relies on this check having been made.
            if (Enabled > 0 || ExceptionAlwaysWrite)
            {
                string exceptionText = string.Empty;
                if (!string.IsNullOrEmpty(format))
                {
                    exceptionText = args != null && args.Length > 0 ? string.Format(format, args) : format;
                }

                // The row text joins the caller's message, the exception type name and its
                // message, separated by commas inside the CSV field.
                _Write(ts, rowKind, "{0}, {1}, {2}", exceptionText, e.GetType().ToString(), e.Message);
            }
        }
    }
}
