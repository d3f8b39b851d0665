/*
 * Works out which client files must be fetched from an update web service and, optionally,
 * downloads them. Initialize creates the shared ClientUpdate proxy and loads localized messages,
 * and it must run before StartProcess. StartProcess reads the current manifest and the update
 * manifest, each into a dictionary keyed by FileDescriptor. It then compares every update entry
 * with the disk and the current manifest, and calls _LoadFile for each file that differs. After a
 * full download pass, the update manifest text is saved as the new current manifest. Subscribers
 * hear about each file through LoadFileBefore and LoadFileAfter.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Globalization;
using WMSDownloader.WsUpdate;

namespace WMSDownloader
{
    /// <summary>
    /// Stahovani souboru pro updatovani WinWMS klienta.
    /// </summary>
    public class Downloader
    {
        #region Constants

        /// <summary>
        /// Client name sent with _Author to the service when it asks for the manifest and for each
        /// file.
        /// </summary>
        public const string _Client = "WMS_35";
        public const string _Author = "Cyvelin";
        public const string _ManifestXsdSchemaUrl = "http://helios.eu/ClientUpdateManifest.xsd";
        /// <summary>
        /// Kept in AppPath and listing the name and CRC of each installed file; StartProcess
        /// overwrites it after a completed download run.
        /// </summary>
        public const string _CurrentManifestFileName = "CurrentManifest.xml";
        /// <summary>
        /// If this file is in AppPath, _LoadManifest uses it instead of asking the server, and
        /// deletes it when downloading.
        /// </summary>
        public const string _UpdateManifestFileName = "UpdateManifest.xml";
        /// <summary>
        /// Suffix that FullShadowFileName appends to a full file name.
        /// </summary>
        public const string _ShadowFileExtension = ".Shadow";

        #endregion

        #region FileDescriptor

        /// <summary>
        /// Names one file from a manifest and the CRC expected for it. It serves as the dictionary
        /// key, so two descriptors match when their file, plugin and author names match ignoring
        /// case, whatever their CRC.
        /// </summary>
        public class FileDescriptor
        {
            private string _PluginAuthor;
            private string _PluginName;
            private string _FileName;
            private string _CRC;
            private bool _DirectUpdate;

            public string PluginAuthor
            {
                get
                {
                    return _PluginAuthor;
                }
            }

            public string PluginName
            {
                get
                {
                    return _PluginName;
                }
            }

            public string FileName
            {
                get
                {
                    return _FileName;
                }
            }

            public string CRC
            {
                get
                {
                    return _CRC;
                }
            }

            public bool DirectUpdate
            {
                get
                {
                    return _DirectUpdate;
                }
            }

            public bool IsClientFile
            {
                get
                {
                    // Both plugin fields empty or null means the file belongs to the client. Every
                    // descriptor built by _LoadManifest passes nulls, so it counts as a client
                    // file.
                    return (String.IsNullOrEmpty(_PluginAuthor) && String.IsNullOrEmpty(_PluginName));
                }
            }

            /// <summary>
            /// Client files sit in AppPath itself; plugin files go in
            /// AppPath\Plugins\&lt;author&gt;\&lt;name&gt;.
            /// </summary>
            public string DirectoryName
            {
                get
                {
                    string directoryName;
                    if (IsClientFile)
                    {
                        directoryName = AppPath;
                    }
                    else
                    {
                        directoryName = AppPath;
                        directoryName = Path.Combine(directoryName, "Plugins");
                        directoryName = Path.Combine(directoryName, PluginAuthor);
                        directoryName = Path.Combine(directoryName, PluginName);
                    }
                    return directoryName;
                }
            }

            public string FullFileName
            {
                get
                {
                    return Path.Combine(DirectoryName, FileName);
                }
            }

            /// <summary>
            /// For example, a.dll in the client directory gives &lt;AppPath&gt;\a.dll.Shadow.
            /// </summary>
            public string FullShadowFileName
            {
                get
                {
                    return (Path.Combine(DirectoryName, FileName)) + _ShadowFileExtension;
                }
            }


            public FileDescriptor(string pluginAuthor, string pluginName,
                                    string fileName, string crc, bool directUpdate)
            {
                _PluginAuthor = pluginAuthor;
                _PluginName = pluginName;
                _FileName = fileName;
                _CRC = crc;
                _DirectUpdate = directUpdate;
            }

            /// <summary>
            /// For example, a client file a.dll with crc 12 gives
            /// "PAuthor=,PName=,FName=a.dll,CRC=12, DU=True".
            /// </summary>
            public override string ToString()
            {
                return String.Format("PAuthor={0},PName={1},FName={2},CRC={3}, DU={4}",
                    this.PluginAuthor, this.PluginName, this.FileName, this.CRC, this.DirectUpdate);
            }

            /// <summary>
            /// Hashes only the lower-cased file name, so descriptors that Equals treats as equal
            /// always hash alike. Same-named files under different plugins share a bucket but stay
            /// distinct keys. Throws if FileName is null.
            /// </summary>
            public override int GetHashCode()
            {
                return this.FileName.ToLower(System.Globalization.CultureInfo.InvariantCulture).GetHashCode();
            }

            /// <summary>
            /// The CRC and DirectUpdate are left out, so the same file found in both manifests
            /// matches even when its CRC changed. StartProcess relies on this to compare CRCs.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;
                FileDescriptor fd = obj as FileDescriptor;
                if (fd != null)
                {
                return   String.Equals(fd.FileName, this.FileName, StringComparison.InvariantCultureIgnoreCase)
                    && String.Equals(fd.PluginName, this.PluginName, StringComparison.InvariantCultureIgnoreCase)
                    && String.Equals(fd.PluginAuthor, this.PluginAuthor, StringComparison.InvariantCultureIgnoreCase);
                }
                else
                    return false;

            }
        }

        #endregion

        /// <summary>
        /// Static, so every Downloader shares one proxy and the last Initialize call decides its
        /// URL and credentials.
        /// </summary>
        public static ClientUpdate CUpdate = null;

        /// <summary>
        /// Checked before each file in StartProcess, which returns false once it is set.
        /// StartProcess resets it after loading the manifests, so a value set earlier has no
        /// effect.
        /// </summary>
        public bool Canceled = false;

        /// <summary>
        /// Message codes sent to GetMessages; Initialize requires the reply to have exactly one
        /// text per code.
        /// </summary>
        public string[] XCodes = new string[]
               {"W32U_UserCancel", "ButCancel", "W32U_RunApp", "W32U_Downloading", "W32U_Finished",
                "W32U_Error", "W32U_Total", "W32U_DeleteError", "W32U_CannotStart"};

        /// <summary>
        /// Static texts from the server, one per XCodes entry, with "~n" already turned into line
        /// breaks.
        /// </summary>
        public static string[] XTexts = null;

        #region Events od 3.5.6836.31629

        /// <summary>
        /// Handlers get the arguments by reference. The event is raised after each file is fetched,
        /// with the service reply in LCFD.
        /// </summary>
        public delegate void OnLoadFileAfter(object sender, ref LoadFileAfterEventArgs e);

        private OnLoadFileAfter _OnLoadFileAfter;

        public event OnLoadFileAfter LoadFileAfter
        {
            // Synchronized accessors lock the instance while a handler is added or removed.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { _OnLoadFileAfter += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { _OnLoadFileAfter -= value; }
        }


        public delegate void OnLoadFileBefore(object sender, ref LoadFileBeforeEventArgs e);

        private OnLoadFileBefore _OnLoadFileBefore;

        public event OnLoadFileBefore LoadFileBefore
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { _OnLoadFileBefore += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { _OnLoadFileBefore -= value; }
        }


        /// <summary>
        /// Carries the descriptor that was fetched and the raw reply from the service.
        /// </summary>
        public class LoadFileAfterEventArgs : EventArgs
        {
            public FileDescriptor FD;
            public LoadClientFileDescriptor LCFD;

            public LoadFileAfterEventArgs(FileDescriptor fd, LoadClientFileDescriptor lcfd)
            {
                FD = fd;
                LCFD = lcfd;
            }
        }

        /// <summary>
        /// Carries the descriptor about to be checked; it is raised for every update entry,
        /// including files that turn out not to need loading.
        /// </summary>
        public class LoadFileBeforeEventArgs : EventArgs
        {
            public FileDescriptor FD;

            public LoadFileBeforeEventArgs(FileDescriptor fd)
            {
                FD = fd;
            }
        }

        #endregion


        /// <summary>
        /// Directory of the file of the executing assembly's first module; every local path and
        /// manifest location is built from it.
        /// </summary>
        static public string AppPath
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            }
        }

        /// <summary>
        /// Reads the whole file through File.OpenText and closes the reader before returning.
        /// </summary>
        public static string ReadAllText(string path, System.Text.Encoding encoding)
        {
            TextReader tr = File.OpenText(path);
            string result = tr.ReadToEnd();
            tr.Close();
            return result;
        }

        /// <summary>
        /// File.CreateText creates the file or overwrites it.
        /// </summary>
        public static void WriteAllText(string path, string contents, System.Text.Encoding encoding)
        {
            StreamWriter sw = File.CreateText(path);
            sw.Write(contents);
            sw.Close();
        }


        /// <summary>
        /// Only exception type that StartProcess and Initialize let out; other failures get wrapped
        /// in it.
        /// </summary>
        public class DownloaderException : System.ApplicationException
        {
            public DownloaderException(string text, System.Exception innerException) : base(text, innerException)
            {
            }

            public DownloaderException(string text) : base(text)
            {
            }
        }

        /// <summary>
        /// Leaves CUpdate untouched, so Initialize must be called before StartProcess.
        /// </summary>
        public Downloader()
        {
            ;
        }

        public Downloader(string url) : this(url, null)
        {
            ;
        }

        /// <summary>
        /// 3.4.6565.22372 z upgrade 1.9., nova varianta s credential (misto user name a pass)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="credential"></param>
        public Downloader(string url, ICredentials credential)
        {
            Initialize(url, credential);
        }


        public void Initialize(string url)
        {
            Initialize(url, null);
        }


        /// <summary>
        /// Replaces the shared proxy, so other Downloader instances also start using the new URL
        /// and credentials.
        /// </summary>
        public void Initialize(string url, ICredentials credential)
        {
            CUpdate = new ClientUpdate();
            CUpdate.Credentials = credential;
            CUpdate.Url = url;

            try
            {
                // The texts are requested in the "CZ" language; any transport or server exception
                // becomes a DownloaderException.
                XTexts = CUpdate.GetMessages(XCodes, "CZ");
                for (int i = 0; i < XTexts.Length; i++)
                { 
                    // Turns the server's "~n" marker into a Windows line break, e.g. "A~nB"
                    // becomes "A" + CRLF + "B".
                    XTexts[i] = XTexts[i].Replace("~n", "\r\n");
                }
            }
            catch (Exception e)
            {
                throw new DownloaderException("Connection to server failed.\r\n\r\n" + e.ToString(), e);
            }
            // A reply whose count differs from XCodes is read as a server error, with its first
            // entry as the message; an empty reply passes this check.
            if (XTexts != null && XTexts.Length > 0 && XTexts.Length != XCodes.Length)
            {
                throw new DownloaderException("Error on server\r\n\r\n" + XTexts[0]);
            }
        }

        /// <summary>
        /// Returns true if at least one file differs from the installed state. With download false
        /// nothing is fetched, deleted or written, so the call only reports whether an update
        /// exists.
        /// </summary>
        public bool StartProcess(bool download)
        {
            bool downLoaded = false;

            Dictionary<FileDescriptor, string> currentFiles = new Dictionary<FileDescriptor, string>();
            Dictionary<FileDescriptor, string> updateFiles = new Dictionary<FileDescriptor, string>();

            try
            {
                // Nacist odpovidajici manifest na lokalnim disku a soucasne smazat tento soubor ze zdroje
                _LoadManifest(currentFiles, _CurrentManifestFileName, download);

                // Nacist manifest a odpovidajici update soubory ze serveru
                string updateManifestContent = _LoadManifest(updateFiles, _UpdateManifestFileName, download);

                // The current manifest must be loaded first: with download true, _LoadManifest
                // deletes each file as it reads it.
                Canceled = false;

                // Projit vsechny update soubory a porovnat se souborem stavajicim
                // Pokud soubor neni na lokalnim disku, stahnu ho
                // Pokud jsou rozdilne, stahnu update
                // Projit update soubory
                foreach (KeyValuePair<FileDescriptor, string> de in updateFiles)
                {
                    FileDescriptor fd = de.Key;
                    // On cancel the new current manifest is not written. With download true the
                    // old one was already deleted, so the next run finds every file missing from
                    // currentFiles and reloads it.
                    if (Canceled)
                        return false;

                    // Informace o tom, že jsem zaèal stahovat další soubor
                    {
                        // Raised before the decision, for every file in the update manifest.
                        LoadFileBeforeEventArgs args = new LoadFileBeforeEventArgs(fd);
                        if (_OnLoadFileBefore != null)
                            _OnLoadFileBefore(this, ref args);
                    }

                    bool loadFile = false;
                    // Three cases trigger a load: the file is missing on disk, it is absent from
                    // the current manifest, or its recorded CRC differs. For example, current crc
                    // "A1" against update crc "B2" reloads it.
                    if (!File.Exists(fd.FullFileName))
                    {
                        loadFile = true;
                    }
                    else
                    {
                        if (!currentFiles.ContainsKey(fd))
                        {
                            loadFile = true;
                        }
                        else
                        {
                            // Compares the CRC stored for the matching key in the current manifest
                            // with the CRC from the update manifest.
                            if (currentFiles[fd] != fd.CRC)
                                loadFile = true;
                        }
                    }

                    if (loadFile)
                    {
                        // The flag is set even when nothing is fetched, which is what lets a
                        // check-only run report pending updates.
                        if (download)
                            _LoadFile(_Author, _Client, fd);
                        downLoaded = true;
                    }
                }

                // Runs only after every file was processed without cancel or exception, so a
                // failed run leaves no new current manifest.
                if (download)
                    WriteAllText(Path.Combine(AppPath, _CurrentManifestFileName),
                                 updateManifestContent, System.Text.Encoding.UTF8);
            }
            catch (DownloaderException)
            {
                // Rethrown as is, so messages from the manifest or path checks are not wrapped a
                // second time.
                throw;
            }
            catch (Exception e)
            {
                // Wraps anything else, such as I/O errors or a duplicate manifest entry raised by
                // Dictionary.Add.
                throw new DownloaderException(e.Message, e);
            }

            return downLoaded;
        }

        /// <summary>
        /// Nacist obsah manifestu
        /// </summary>
        /// <param name="manifestFileName">file name for locad file OR for loaded content</param>
        /// <returns></returns>
        private string _LoadManifest(Dictionary<FileDescriptor, string> files, string manifestFileName, bool download)
        {
            // Fills files with one entry per manifest File element, mapping it to its crc
            // attribute. Returns the raw manifest text, or an empty string if neither disk nor
            // server supplied one.
            string manifestContent = string.Empty;
            string manifestFilePath = Path.Combine(AppPath, manifestFileName);
            // Nacist obsah manifestu
            // Smazat manifest
            if (File.Exists(manifestFilePath))
            {
                manifestContent = ReadAllText(manifestFilePath, System.Text.Encoding.UTF8);
                // The file is only deleted in download mode, so a check-only run leaves the local
                // manifests in place.
                if (download == true)
                    File.Delete(manifestFilePath);
            }

            // Nacist obsah manifestu ze serveru
            if (string.IsNullOrEmpty(manifestContent) && manifestFileName == _UpdateManifestFileName)
            {
                // Only the update manifest falls back to the server; a missing current manifest
                // simply leaves files empty.
                ClientManifestDescriptor updateCMD = CUpdate.GetClientManifestInfo(_Author, _Client);

                // The bytes are decoded before checking WasError because on error they carry the
                // message text.
                string info = System.Text.Encoding.UTF8.GetString(updateCMD.Data, 0, updateCMD.Data.Length);
                if (updateCMD.WasError)
                    throw new DownloaderException(info);

                manifestContent = info;
            }

            // Zpracovat manifest
            if (!string.IsNullOrEmpty(manifestContent))
            {
                using (StringReader stringReader = new StringReader(manifestContent))
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver the document loads without fetching external DTDs or
                    // entities.
                    doc.XmlResolver = null;
                    doc.Load(stringReader);

                    XmlNamespaceManager namespaceManager = new XmlNamespaceManager(doc.NameTable);
                    namespaceManager.AddNamespace("mu", _ManifestXsdSchemaUrl);
                    // Elements must be in the schema namespace mapped to "mu", otherwise no File
                    // nodes match and the dictionary stays empty.
                    XmlNodeList fileNodes = doc.SelectNodes("/mu:UpdateManifest/mu:Files/mu:DirectUpdate/mu:File", namespaceManager);

                    foreach (XmlElement el in fileNodes)
                    {
                        string name = el.GetAttribute("name");
                        string crc = el.GetAttribute("crc");
                        // DirectUpdate entries are the only ones flagged for deletion before
                        // _LoadFile fetches them again.
                        FileDescriptor fd = new FileDescriptor(null, null, name, crc, true);
                        _CheckFilePath(fd);
                        // A second entry with the same name, in any group and ignoring case, makes
                        // Add throw.
                        files.Add(fd, crc);
                    }

                    fileNodes = doc.SelectNodes("/mu:UpdateManifest/mu:Files/mu:ShadowUpdate/mu:File", namespaceManager);

                    foreach (XmlElement el in fileNodes)
                    {
                        string name = el.GetAttribute("name");
                        string crc = el.GetAttribute("crc");
                        // ShadowUpdate entries are built the same way as DirectUpdate entries, but
                        // with DirectUpdate false.
                        FileDescriptor fd = new FileDescriptor(null, null, name, crc, false);
                        _CheckFilePath(fd);
                        files.Add(fd, crc);
                    }

                    fileNodes = doc.SelectNodes("/mu:UpdateManifest/mu:Files/mu:NotUpdate/mu:File", namespaceManager);

                    foreach (XmlElement el in fileNodes)
                    {
                        string name = el.GetAttribute("name");
                        string crc = el.GetAttribute("crc");
                        // NotUpdate entries are stored and compared in StartProcess exactly like
                        // ShadowUpdate entries.
                        FileDescriptor fd = new FileDescriptor(null, null, name, crc, false);
                        _CheckFilePath(fd);
                        files.Add(fd, crc);
                    }
                }
            }

            return manifestContent;
        }

        /// <summary>
        /// Rejects a manifest name whose resolved path leaves the file's directory. For example,
        /// "..\x.dll" resolves to the parent of AppPath and throws. An empty name resolves to the
        /// directory itself, without the trailing separator, and also throws.
        /// </summary>
        private static void _CheckFilePath(FileDescriptor fd)
        {
            string basePath = Path.GetFullPath(fd.DirectoryName);
            // The trailing separator stops a sibling directory such as "AppX" from passing as a
            // child of "App".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(fd.FullFileName);
            // Compared ignoring case, as Windows paths are.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new DownloaderException("Invalid file name in manifest: " + fd.FileName);
        }

        /// <summary>
        /// Update souboru klienta nebo pluginu vèetnì podadresáøù
        /// </summary>
        private void _LoadFile(string clientAuthor, string clientName, FileDescriptor file)
        {
            // _LoadFile fetches one file from the service and hands the reply to LoadFileAfter
            // subscribers; it writes no file content itself.
            string dir = AppPath;
            if (!file.IsClientFile)
            {
                dir = Path.Combine(dir, "Plugins");
                dir = Path.Combine(dir, file.PluginAuthor);
                dir = Path.Combine(dir, file.PluginName);
            }

            // Only direct-update files are removed before fetching.
            if ((file.DirectUpdate) && (File.Exists(file.FullFileName)))
                File.Delete(file.FullFileName);
            
            IAsyncResult result;

            // Client files and plugin files use different service calls; both request "zip=1".
            if (file.IsClientFile)
            {
                result = CUpdate.BeginLoadClientFile(clientAuthor, clientName, file.FileName, "zip=1", null, null);
            }
            else
            {
                result = CUpdate.BeginLoadPluginFile(clientAuthor, clientName, file.PluginAuthor, file.PluginName,
                                                        file.FileName, "zip=1", null, null);
            }

            // Blocks the calling thread, polling every 50 ms, until the request completes;
            // Canceled is not checked while waiting.
            while (!result.IsCompleted)
            {
                System.Threading.Thread.Sleep(50);
            }

            LoadClientFileDescriptor lcfd;

            // The End call must match the Begin call above, and it rethrows any error from the
            // request.
            if (file.IsClientFile)
            {
                lcfd = CUpdate.EndLoadClientFile(result);
            }
            else
            {
                lcfd = CUpdate.EndLoadPluginFile(result);
            }

            // Informace o tom, že jsem stáhl další soubor
            {
                // Raised only for files actually fetched, after the reply has been received.
                LoadFileAfterEventArgs args = new LoadFileAfterEventArgs(file, lcfd);
                if (_OnLoadFileAfter != null)
                    _OnLoadFileAfter(this, ref args);
            }
        }
    }
}
