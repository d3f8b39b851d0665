/*
 * Exercises the logged-on WMS module window through its private controls, keys and dialogs. The
 * WmsKlient constructor gives each test its own copy of the server data, a running server and a
 * shown FModul in Program.Modul, and Dispose removes them again. So every test starts on the Menu
 * tab with warehouse S01 and module Expedice, and changes to Cache, server tables or files stay
 * inside that test, except files written beside the program. Dialogs a step opens are answered by
 * a Dialogy created before the step, in queue order, and their texts are then asserted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Base;
using WMS;
using WMSDownloader;
using Xunit;
using Message = Base.Message;

namespace Tests
{
    /// <summary>
    /// WMS: the start of WMS (logon, update) and the module window FModul with its tabs, against
    /// the server stand-in.
    /// </summary>
    public class WmsModulTests : WmsKlient
    {
        /// <summary>
        /// Read by reflection on every use, so it always reaches the tab control of the current
        /// Program.Modul; setting SelectedIndex runs FModul's tab change handling, which can itself
        /// open dialogs such as the update offer.
        /// </summary>
        private TabControl Zalozky { get { return Pole<TabControl>(Program.Modul, "_TabControl"); } }

        private List<Button> Menu
        {
            // Buttons of the private menu panel in control order; Cast<Button> throws
            // InvalidCastException if the panel holds a control of another type.
            get { return Pole<ControlPanel>(Program.Modul, "_PanelMenu").Controls.Cast<Button>().ToList(); }
        }

        private static Button Tlacitko(string text)
        {
            // Searches FModul's whole control tree and takes the first button whose text matches
            // exactly; unlike Dialogy.Tlacitko it does not skip hidden buttons, and First throws
            // when there is no match.
            return Dialogy.Prvky(Program.Modul).OfType<Button>().First(b => b.Text == text);
        }

        /// <summary>the grid of a GridTabPage of FModul, after its tab was selected</summary>
        private AdvancedDataGrid Prehled(string zalozka, int index)
        {
            // The caller gives both the field name and the index, and they must name the same tab;
            // DoEvents lets the tab change fill the grid before its private _Grid field is read.
            Zalozky.SelectedIndex = index;
            Application.DoEvents();
            return Pole<AdvancedDataGrid>(Pole<GridTabPage>(Program.Modul, zalozka), "_Grid");
        }

        private static List<string> Sloupec(AdvancedDataGrid grid, string sloupec)
        {
            // Rows follow the DataView's order, and ToString turns DBNull into an empty string.
            return grid.DView.Cast<DataRowView>().Select(r => r[sloupec].ToString()).ToList();
        }

        [Fact]
        public void LogonFillsCacheAndTitle()
        {
            // The title joins the module and warehouse names that the logon stored.
            Assert.Equal("Modul Expedice, Sklad S01", Program.Modul.Text);
            Assert.Equal(new[] { "Menu", "Rozpr.", "Úkoly", "Zprávy", "Možnosti", "Info" },
                Zalozky.TabPages.Cast<TabPage>().Select(t => t.Text));
        }

        [Fact]
        public void MenuFromCreateMenu()
        {
            // hidden (Převzetí úkolu, Předání zásilek) and without a function (Obecná funkce): no button
            Assert.Equal(new[] { "Výdej zboží (F1)", "Zahájení vychystávání (F2)", "Info doklad", "Kontrola pozice (1)",
                "Balení zásilky (CTRL+F4)", "Zahájení kooperace", "Příjem zboží (2)" }, Menu.Select(b => b.Text));
        }

        [Fact]
        public void ButtonAndHotkeyStartTheFunction()
        {
            // Příjem zboží (22001) has no class here: MenuAction's own notice.
            using (Dialogy d = new Dialogy().Ok())
            {
                // The digit in brackets on the button is its hotkey; the notice must match
                // exactly, including the double space.
                Menu.Single(b => b.Text == "Příjem zboží (2)").PerformClick();
                Assert.Equal(new[] { "Info | Funkce Příjem zboží,  číslo 9, není zatím zcela implementována." }, d.Texty);
            }
            using (Dialogy d = new Dialogy().Ok())
            {
                // Keys.D2 goes through Stiskni as WM_KEYDOWN on the focused control and must reach
                // the same function as the button.
                Stiskni(Program.Modul, Keys.D2);
                Assert.Single(d.Texty);
                Assert.Contains("Příjem zboží", d.Texty[0]);
            }
        }

        [Fact]
        public void ShiftArrowsSwitchTabs()
        {
            // Shift+Left on the first tab wraps to the last one, index 5 (Info).
            Stiskni(Program.Modul, Keys.Shift | Keys.Left);
            Assert.Equal(5, Zalozky.SelectedIndex);
            // on Info the tab strip has the focus: one tab on, not two
            Stiskni(Program.Modul, Keys.Shift | Keys.Right);
            Assert.Equal(0, Zalozky.SelectedIndex);
            // Menu to Rozpr.; nothing is asserted here, the step only moves the focus into the
            // Rozpr. grid for the next key.
            Stiskni(Program.Modul, Keys.Shift | Keys.Right);
            // from the grid of Rozpr.
            Stiskni(Program.Modul, Keys.Shift | Keys.Right);
            Assert.Equal(2, Zalozky.SelectedIndex);
        }

        [Fact]
        public void InProgressDocumentStartsOnEnter()
        {
            // Index 1 is the Rozpr. tab; its list holds only documents still in progress.
            AdvancedDataGrid grid = Prehled("_TabRozprac", 1);
            Assert.Equal(new[] { "WD-5001", "WD-5002" }, Sloupec(grid, "reference"));

            // the document's function, asked first, opens with it (closed keeping it)
            grid.CurrentRowIndex = 1;
            int doklad = 0;
            // Answers are used in order: Ano to the question that is Texty[0], then the action for
            // the FFunction form, then Ne to the dialog that follows once the form is closed.
            using (Dialogy d = new Dialogy().Ano().Odpovez<FFunction>(f =>
            {
                // The document id is read from the form's private arguments while it is open; the
                // assertion after the using checks that the selected row, index 1, was passed on.
                doklad = Pole<Globals.DokladWMSArgs>(f, "DokladWMSArgs").DokladWMS;
                f.Close();
            }).Ne())
            {
                Stiskni(Program.Modul, Keys.Enter);
                Assert.Empty(d.Neocekavane);
                Assert.Contains("Přejete si spustit funkci Balení zásilky?", d.Texty[0]);
            }
            Assert.Equal(5002, doklad);
        }

        [Fact]
        public void TaskIsTakenOverOnEnter()
        {
            AdvancedDataGrid grid = Prehled("_TabUkoly", 2);
            Assert.Equal(new[] { "UK-7001" }, Sloupec(grid, "reference"));

            // With no answers queued, any dialog would still be recorded in Texty before it is
            // closed, so an empty list shows that taking over the task asked nothing.
            using (Dialogy d = new Dialogy())
            {
                Stiskni(Program.Modul, Keys.Enter);
                Assert.Empty(d.Texty);
            }
            WmsServer.Tabulka doklady = Server.Tabulky["trida_22265"];
            // The server row for task 7001 must now have state R and user 101, and the task must
            // have gone from the Úkoly grid.
            string[] doklad = doklady.Radky.Single(r => doklady.Bunka(r, "ukol") == "7001");
            Assert.Equal("R", doklady.Bunka(doklad, "stav"));
            Assert.Equal("101", doklady.Bunka(doklad, "uzivatel"));
            Assert.Equal(0, grid.DView.Count);
        }

        [Fact]
        public void DeliveredMessageShowsAgainOnDoubleClick()
        {
            // Index 3 is Zprávy; its grid is a direct field of FModul, not a GridTabPage.
            Zalozky.SelectedIndex = 3;
            Application.DoEvents();
            AdvancedDataGrid grid = Pole<AdvancedDataGrid>(Program.Modul, "_GridZpravy");
            Assert.Equal(new[] { "Zásilka Z-3001 čeká na balení.", "Na pozici A-01-01 chybí zboží." }, Sloupec(grid, "wms_zprava"));

            using (Dialogy d = new Dialogy().Ok())
            {
                // The second message is shown again with its sender, and the single OK answer
                // closes it.
                Dvojklik(grid, 1);
                Assert.Single(d.Texty);
                Assert.Contains("Vedoucí skladu", d.Texty[0]);
                Assert.Contains("Na pozici A-01-01 chybí zboží.", d.Texty[0]);
            }
        }

        [Fact]
        public void OptionsChangeWarehouseAndModule()
        {
            Zalozky.SelectedIndex = 4;
            // Vyber(1) picks the second row of the FSelect list; the expected result is warehouse
            // 20 (S02), a new title and a return to the Menu tab.
            using (Dialogy d = new Dialogy().Vyber(1))
                Tlacitko("Změna skladu").PerformClick();
            Assert.Equal(20, Cache.Sklad);
            Assert.Equal("Modul Expedice, Sklad S02", Program.Modul.Text);
            Assert.Equal(0, Zalozky.SelectedIndex);

            Zalozky.SelectedIndex = 4;
            // Changing the module rebuilds the menu, so the first button now belongs to the Příjem
            // module.
            using (Dialogy d = new Dialogy().Vyber(1))
                Tlacitko("Změna modulu").PerformClick();
            Assert.Equal(2, Cache.Modul);
            Assert.Equal("Modul Příjem, Sklad S02", Program.Modul.Text);
            Assert.Equal("Zápůjčka (F1)", Menu[0].Text);

            // a user with no warehouse: the message, nothing changes
            Cache.UserId = 999;
            Zalozky.SelectedIndex = 4;
            using (Dialogy d = new Dialogy().Ok())
            {
                Tlacitko("Změna skladu").PerformClick();
                Assert.Equal(new[] { "Info | Uživatel nemá přiřazen žádný sklad." }, d.Texty);
            }
            Assert.Equal(20, Cache.Sklad);
        }

        [Fact]
        public void EscOnTheGridOfAListCancelsIt()
        {
            Zalozky.SelectedIndex = 4;
            DialogResult vysledek = DialogResult.None;
            using (new Dialogy().Odpovez<FSelect>(f =>
            {
                // The answer runs from the dialog's own message loop, so the grid's focus and the
                // key can be checked while FSelect is open; DialogResult is read before the dialog
                // closes.
                Assert.True(Pole<AdvancedDataGrid>(f, "_Grid").Focused);
                Stiskni(f, Keys.Escape);
                vysledek = f.DialogResult;
            }))
                Tlacitko("Změna skladu").PerformClick();
            Assert.Equal(DialogResult.Cancel, vysledek);
            Assert.Equal("Modul Expedice, Sklad S01", Program.Modul.Text);
        }

        [Fact]
        public void DownOnTheGridOfAListHighlightsTheNewRow()
        {
            Zalozky.SelectedIndex = 4;
            bool vybrany = false;
            using (new Dialogy().Odpovez<FSelect>(f =>
            {
                AdvancedDataGrid grid = Pole<AdvancedDataGrid>(f, "_Grid");
                // Down must move both the current row and the highlight, leaving row 0 unselected.
                Stiskni(f, Keys.Down);
                vybrany = grid.CurrentRowIndex == 1 && grid.IsSelected(1) && !grid.IsSelected(0);
                // Closed here because the answer neither confirms nor cancels the list.
                f.Close();
            }))
                Tlacitko("Změna skladu").PerformClick();
            Assert.True(vybrany);
        }

        [Fact]
        public void InfoShowsProgramUserServerAndVersions()
        {
            Zalozky.SelectedIndex = 5;
            Application.DoEvents();
            // The Info text holds tab-separated lines ending in CRLF; the URL carries the port the
            // base class picked.
            string info = Pole<TextBox>(Program.Modul, "_TextBox").Text;
            Assert.Contains("Název:\tWMS\r\n", info);
            Assert.Contains("Uživatel:\tJan Skladník\r\n", info);
            Assert.Contains("URL:\thttp://localhost:" + Port + "/", info);
            Assert.Contains("Profil:\ttest\r\n", info);
            Assert.Contains("LCS:\t10.1.2\r\n", info);
            Assert.Contains("WMS.exe\r\n", info);
            Assert.Contains("Base.dll\r\n", info);
        }

        [Fact]
        public void AuditlogIsShownAndSent()
        {
            // no file yet: an empty log is shown
            File.Delete(Path.GetDirectoryName(typeof(Auditlog).Assembly.Location) + "\\auditlog.txt");
            Zalozky.SelectedIndex = 5;
            using (Dialogy d = new Dialogy().Ok())
            {
                Tlacitko("Zobraz auditlog").PerformClick();
                Assert.Empty(d.Neocekavane);
                Assert.Single(d.Texty);
            }
            Auditlog.AddToAuditlog("zkouška auditlogu WMS");
            // Two OK answers: one for the button, one for Ctrl+F1, which must show the same log.
            using (Dialogy d = new Dialogy().Ok().Ok())
            {
                Tlacitko("Zobraz auditlog").PerformClick();
                Stiskni(Program.Modul, Keys.Control | Keys.F1);
                Assert.Equal(2, d.Texty.Count);
                Assert.All(d.Texty, t => Assert.Contains("zkouška auditlogu WMS", t));
            }

            using (Dialogy d = new Dialogy().Ok())
            {
                // Sending stores a mail row in the server table odeslane_emaily; its body must
                // hold the user and the log entry.
                Tlacitko("Odešli auditlog").PerformClick();
                Assert.Equal(new[] { "Info | Auditlog byl úspěšně odeslán." }, d.Texty);
            }
            WmsServer.Tabulka maily = Server.Tabulky["odeslane_emaily"];
            string body = maily.Bunka(maily.Radky.Single(), "body");
            Assert.Contains("Uživatel:\tJan Skladník", body);
            Assert.Contains("zkouška auditlogu WMS", body);
        }

        [Fact]
        public void TabChangeOffersUpdateWhichIsInstalledAfterLogoff()
        {
            string slozka = Downloader.AppPath;
            string[] soubory = { "wms_verze.txt", "wms_napoveda.txt", Downloader._CurrentManifestFileName };
            // Writes the manifest back into this test's data copy, since the base constructor
            // deleted it; the next tab change then finds version 3.5.2.
            File.WriteAllText(Path.Combine(Data, "aktualizace", "WMS_35", "UpdateManifest.xml"),
                "<UpdateManifest xmlns=\"" + Downloader._ManifestXsdSchemaUrl + "\"><Files>" +
                "<DirectUpdate><File name=\"wms_verze.txt\" crc=\"3.5.2\"/></DirectUpdate>" +
                "<ShadowUpdate><File name=\"wms_napoveda.txt\" crc=\"1\"/></ShadowUpdate></Files></UpdateManifest>");
            try
            {
                // Ne declines the update, so FLogin.Instalovat stays false.
                using (Dialogy d = new Dialogy().Ne())
                {
                    Zalozky.SelectedIndex = 4;
                    Assert.Contains("Nová verze aplikace je připravena k instalaci.", d.Texty.Single());
                }
                Assert.False(FLogin.Instalovat);

                // The first Ano accepts the update and the second confirms the logoff that
                // follows; the window is then hidden and installation waits for FLogin.Instaluj.
                using (Dialogy d = new Dialogy().Ano().Ano())
                {
                    Zalozky.SelectedIndex = 5;
                    Assert.Contains("Odhlásit uživatele Jan Skladník?", d.Texty[1]);
                }
                Assert.False(Program.Modul.Visible);
                Assert.True(FLogin.Instalovat);

                FLogin.Instaluj();
                Assert.Equal("WMS 3.5.2", File.ReadAllText(Path.Combine(slozka, "wms_verze.txt")).Trim());
                // a shadow file only beside a file the program has: this one is new
                Assert.Equal("F1 nápověda, Esc zpět.", File.ReadAllText(Path.Combine(slozka, "wms_napoveda.txt")).Trim());
                // After installing, checking for updates again reports none.
                Assert.False(FLogin.UpdateCheck(Cache.Config_UrlWs));
            }
            finally
            {
                // These files lie in the program folder, not in the per-test data copy, so they
                // are removed here even when an assertion fails.
                foreach (string soubor in soubory)
                    File.Delete(Path.Combine(slozka, soubor));
            }
        }

        [Fact]
        public void ClosingAsksToLogOff()
        {
            // Ne to the logoff question keeps the window open.
            using (Dialogy d = new Dialogy().Ne())
                Program.Modul.Close();
            Assert.True(Program.Modul.Visible);

            using (Dialogy d = new Dialogy().Ano())
            {
                Program.Modul.Close();
                Assert.Contains("Odhlásit uživatele Jan Skladník?", d.Texty.Single());
            }
            Assert.False(Program.Modul.Visible);
        }

        [Fact]
        public void WrongPasswordOrNoServerKeepsLogon()
        {
            List<string> zpravy = new List<string>();
            // A wrong password leaves the logon open, and the server's error text reaches zpravy.
            Assert.NotEqual(DialogResult.OK, Prihlas("skladnik", "spatne", zpravy));
            Assert.Contains("ERROR: Chybné heslo", zpravy.Single());

            zpravy.Clear();
            // Port 1 on localhost is expected to refuse the connection, so loading the profiles
            // and the logon each report one connection error.
            Cache.Config_UrlWs = "http://localhost:1/";
            Assert.NotEqual(DialogResult.OK, Prihlas("skladnik", "heslo", zpravy));
            // the profiles at load, then the logon
            Assert.Equal(2, zpravy.Count);
            Assert.All(zpravy, z => Assert.Contains("Chyba připojení k webové službě", z));
        }

        [Fact]
        public void RowWithoutFunctionAndUnknownHotkeyStartNothing()
        {
            // the row without a function keeps its place in the menu's functions, empty
            Assert.Contains(null, Cache.ModulFIs);
            using (Dialogy d = new Dialogy())
            {
                // Neither key is bound to a function here; the assertions expect no dialog and no
                // tab change.
                Stiskni(Program.Modul, Keys.D9);
                Stiskni(Program.Modul, Keys.F5);
                Assert.Empty(d.Texty);
            }
            Assert.Equal(0, Zalozky.SelectedIndex);
        }

        [Fact]
        public void FailedServerCallIsShownAndWindowKept()
        {
            Auditlog.AddToAuditlog("zkouška auditlogu WMS");
            // Removing the table makes sending fail on the server; the error must come back as a
            // Chyba dialog while the window stays open.
            Server.Tabulky.Remove("odeslane_emaily");
            Zalozky.SelectedIndex = 5;
            using (Dialogy d = new Dialogy().Ok())
            {
                Tlacitko("Odešli auditlog").PerformClick();
                Assert.Equal(new[] { "Chyba | Tabulka odeslane_emaily na serveru není.\r\n" }, d.Texty);
            }
            Assert.True(Program.Modul.Visible);
        }
    }
}
