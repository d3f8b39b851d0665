/*
 * Starts the application: it ends itself if another copy of the executable is running, loads the
 * configuration, turns off automatic input-panel deployment when the on-screen keyboard is not
 * wanted, sets up tracing and runs the main form. While the form runs the taskbar is hidden, and
 * when the form closes a handler locks the input panel and shows the taskbar again. However the
 * form ends, the process is then exited and killed.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using BarCodeScanner;
using Base;
using Base.Trace;
using Microsoft.Win32;
using TestProcess.API;

namespace BrameRia
{
    static class Program
    {
        /// <summary>
        /// Shared trace used by other forms for scoped logging; it is created in Main after the
        /// configuration is loaded, so it is null before that.
        /// </summary>
        internal static Base.Trace.Trace Trace;

        private static EventHandler frmClosed;

        /// <summary>
        /// Vypne automatické zobrazování SIP.
        /// </summary>
        private static void UpravRegSIP()
        {
            RegistryKey CU = Registry.CurrentUser;
            // Opens the current-user ControlPanel\SIP key for writing, creating it when absent,
            // and sets TurnOffAutoDeploy to 1 before closing both keys.
            RegistryKey SIP = CU.OpenSubKey("ControlPanel\\SIP", true);
            //---Pokud registroví klíč neexistuje, vytvoříme ho
            if (SIP == null)
            {
                SIP = CU.CreateSubKey("ControlPanel\\SIP");
            }
            SIP.SetValue("TurnOffAutoDeploy", 1);            
            
            //---Uzavřít klíče
            SIP.Close();
            CU.Close();
        }

        private static string PrectiRegSIP()
        {
            RegistryKey CU = Registry.CurrentUser;
            RegistryKey SIP = CU.OpenSubKey("ControlPanel\\SIP", true);
            //---Pokud registroví klíč neexistuje, nic nevracíme
            if (SIP == null)
            {
                CU.Close();
                return null;
            }
            // Yields the stored value as text, "1" when the key exists but the value does not, and
            // null when the key itself is missing.
            string sipValue = SIP.GetValue("TurnOffAutoDeploy", 1).ToString();
            //---Uzavřít klíče
            SIP.Close();
            CU.Close();
            return sipValue;
        }

        private static List<string> PrectiRegNET()
        {
            List<string> seznamVerziFW = new List<string>();
            RegistryKey LM = Registry.LocalMachine;
            RegistryKey FW = LM.OpenSubKey("\\Software\\Microsoft\\.NETCompactFramework", false);
            if (FW == null)
            {
                seznamVerziFW.Add("0");
                LM.Close();
                return seznamVerziFW;
            }
            foreach (string verze in FW.GetValueNames())
            {
                seznamVerziFW.Add(verze.Substring(0, verze.IndexOf(".")));
            }
            //---Uzavřít klíče
            LM.Close();
            return seznamVerziFW;
        }

        /// <summary>
        /// Po zavření zvířáka , že se vrátí SIP do původní podoby.
        /// </summary>
        private static void frmClosedFnc(object sender, EventArgs e)
        {
            MobileDevice.SIP.LockSIP();
            MobileDevice.ShowHideTaskBar(true);
        }
        
        /// <summary>
        /// Spusti formulář.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            Base.Trace.Trace.RozdelitTrace = true;
            try
            {
                ProcessInfo[] prcInf = ProcessCE.GetProcesses();
                Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();

                // Every process whose file name matches this executable's module name is counted,
                // this one included, so a count above 1 means another copy is running and this
                // process kills itself.
                int instanceCounter = 0;
                //Pokud se mi v procesech najde jestě někdo a to dvakrát, přeruším běh
                foreach (ProcessInfo runProc in prcInf)
                {
                    string name =  System.IO.Path.GetFileName(runProc.FullPath);
                    if (thisExe.ManifestModule.Name == name)
                    {
                        instanceCounter++;
                    }                    
                }
                if (instanceCounter > 1)
                {
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }

                // A second start check; when it fails the attempt is logged and the application
                // exits before the configuration is loaded.
                if (Form1._KontrolaSpusteni() == false)
                {
                    Auditlog.AddToAuditlog("Pokus o spuštění již běžící aplikace.");
                    Application.Exit();
                    return;
                }
            
                // The configuration is loaded before AutoKeyboard and Logovani are read below.
                cIni.LoadConfigFile();
                if (cIni.AutoKeyboard == false)
                {
                    PrectiRegSIP();
                    UpravRegSIP();
                }

                Trace = new Base.Trace.Trace("TormeTo", false);
                Trace.EnabledTrace = cIni.Logovani;
                using (TraceScope trcScope = Trace.CreateScope("Main", "Program"))
                {

                    try
                    {
                        trcScope.WriteInfo("MAC;" + TCPPort.GetMACAddress());
                        Form1 MojeForm = new Form1();
                        frmClosed = new EventHandler(frmClosedFnc);
                        MojeForm.Closed += frmClosed;                        
                        // Platform is recorded before Application.Run, because ServisMenu reads
                        // Form1.platforma when it builds and sizes itself.
                        Form1.platforma = Environment.OSVersion.Platform;
                        MobileDevice.ShowHideTaskBar(false);
                        FastButton.IsWinMobile = MobileDevice.IsWinMobile;
                        Application.Run(MojeForm);
                         
                    }
                    catch (ShutDownException se)
                    {
                       trcScope.WriteCaughtException(se);

                    }
                    catch (Exception ex)
                    {
                       trcScope.WriteCaughtException(ex);
                    }
                    finally
                    {
                        // Runs after any outcome, a logged exception or a normal close, so the
                        // process ends even if other threads are still alive.
                        Application.Exit();
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                    }
                }
            }
            catch(Exception ex)
            {
                // Failures before the trace exists, such as listing processes or loading the
                // configuration, can only be reported in a message box.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
