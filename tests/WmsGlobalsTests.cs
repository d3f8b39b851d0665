using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Windows.Forms;
using Base;
using WMS;
using Xunit;
using Message = Base.Message;

namespace Tests
{
	/// <summary>
	/// WMS: the WMS document store (Globals.DokladWMSArgs, InsertUpdateDokladWMS, the Rozpr. and
	/// Úkoly tabs of FModul, PrevzetiUkolu), Globals.CatchEx, the FMultiSelect veto and the edit
	/// keys of GridPanel, against the server stand-in.
	/// </summary>
	public class WmsGlobalsTests : WmsKlient
	{
		private TabControl Zalozky { get { return Pole<TabControl>(Program.Modul, "_TabControl"); } }

		/// <summary>the ids listed on a tab of FModul after it is selected</summary>
		private List<int> Seznam(string zalozka)
		{
			GridTabPage tab = Pole<GridTabPage>(Program.Modul, zalozka);
			Zalozky.SelectedIndex = 0;
			Zalozky.SelectedTab = tab;
			return tab.GetValues().Cast<int>().ToList();
		}

		[Fact]
		public void SavedDocumentIsFoundAgainAndInProgressUntilRealized()
		{
			Globals.DokladWMSArgs novy = new Globals.DokladWMSArgs();
			novy.FunkceWMS = 5;
			novy.Podklad = 601;
			novy.Umisteni2 = 405;
			novy.PodkladoveDoklady.AddRelations(new List<SqlInt32> { 601, 602 });
			int doklad = Globals.InsertUpdateDokladWMS(novy);

			// an update sends only what it holds: the rest stays
			Globals.DokladWMSArgs zmena = new Globals.DokladWMSArgs();
			zmena.DokladWMS = doklad;
			zmena.DruhPrepravy = 1;
			int ulozeny;
			Assert.True(Globals.InsertUpdateDokladWMS(zmena, out ulozeny));
			Assert.Equal(doklad, ulozeny);

			Globals.DokladWMSArgs nacteny = new Globals.DokladWMSArgs();
			nacteny.DokladWMS = doklad;
			nacteny.Refresh();
			Assert.Equal(5, nacteny.FunkceWMS);
			Assert.Equal(new[] { "OV-1001", "EXP-02", "S01", "PPL" },
				new[] { nacteny.PodkladRefer, nacteny.Umisteni2Refer, nacteny.SkladRefer, nacteny.DruhPrepravyRefer });
			Assert.Equal(new[] { 601, 602 }, nacteny.PodkladoveDoklady.Select(x => x.Value));
			Assert.Equal("OV-1002", nacteny.PodkladoveDoklady.Reference(602));

			// a relation list holding only 0 clears the relations
			zmena.PodkladoveDoklady.AddRelation(0, "");
			Globals.InsertUpdateDokladWMS(zmena);
			nacteny.Refresh();
			Assert.Empty(nacteny.PodkladoveDoklady);
			Assert.Equal(601, nacteny.Podklad.Value);

			// listed on Rozpr. (not the realized WD-5004) until its function realizes it
			Assert.Equal(new[] { 5001, 5002, doklad }, Seznam("_TabRozprac"));
			FFunction.FunctionInfo fi = new FFunction.FunctionInfo();
			fi.Funkce = 5;
			fi.StdFunkce = WMSFunkce.BaleniZasilkyHlavickove;
			fi.Nazev = "Balení zásilky";
			using (Dialogy d = new Dialogy().Odpovez<FFunction>(f => Dialogy.Tlacitko(f, "Realizovat").PerformClick()))
			{
				FModul.MenuAction(fi, new Hashtable { { FFunction.HT_KEY_DOKLAD_WMS, doklad } });
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
			}
			Assert.Equal(new[] { 5001, 5002 }, Seznam("_TabRozprac"));
		}

		[Fact]
		public void TaskTakenOverOnlyOnce()
		{
			Globals.PrevzetiUkolu(7001);
			// taken already: the server's refusal is shown, the caller stops silently
			using (Dialogy z = new Dialogy().Ok())
			{
				Assert.Throws<FSilentException>(() => Globals.PrevzetiUkolu(7001));
				Assert.Contains("UK-7001 už byl převzat", z.Texty.Single());
			}
		}

		[Fact]
		public void CatchExQuietForSilentTextForFunctionException()
		{
			// no task to take over: F22031 shows only the FFunctionException text; its closing
			// FSilentException shows nothing, so no form appears either
			Server.Tabulky["wms_ukoly"].Radky.Clear();
			FFunction.FunctionInfo fi = new FFunction.FunctionInfo();
			fi.Funkce = 6;
			fi.StdFunkce = WMSFunkce.PrevzetiUkolu;
			fi.Nazev = "Převzetí úkolu";
			using (Dialogy d = new Dialogy().Ok())
			{
				FModul.MenuAction(fi, null);
				Assert.Contains("Nebyl nalezen žádný úkol k převzetí.", d.Texty.Single());
			}

			// any other error: the given text, and into the audit log
			using (Dialogy d = new Dialogy().Ok())
			{
				Globals.CatchEx(new OverflowException(), null, "Rozpoznaný suffix výrobního čísla je příliš dlouhý.");
				Assert.Contains("Rozpoznaný suffix výrobního čísla je příliš dlouhý.", d.Texty.Single());
			}
			Assert.Contains("OverflowException", Auditlog.GetAuditlog());
		}

		[Fact]
		public void MultiSelectVetoKeepsRowsOfferFollowsUserData()
		{
			FFunction.FunctionInfo fi = new FFunction.FunctionInfo();
			fi.Funkce = 5;
			fi.Nazev = "Balení zásilky";
			FMultiSelect.FCreateConfig cfg = new FMultiSelect.FCreateConfig(fi, FFunction.PAR_PODKLAD);
			cfg.ConfigXmlRun.UserDataParams.AddParameter(FFunction.PAR_TRIDA, -1);
			cfg.ConfigXmlRun.UserDataParams.AddParameter("vzor", 0);
			List<int> pocty = new List<int>();
			ArrayList vybrane;
			using (FMultiSelect ms = new FMultiSelect(cfg))
			{
				// as F22032: one row at a time; the first added becomes the template of the offer
				ms.OnItemSelectBefore += delegate(FMultiSelect s, ref FMultiSelect.ItemMovedArgs e) { if (e.Count > 1) e.MoveItem = false; };
				ms.OnItemSelectAfter += delegate(FMultiSelect s, ref FMultiSelect.ItemMovedArgs e)
				{
					e.Config.ConfigXmlRun.UserDataParams.AddParameter("vzor", (int)e.RowToMove[0]);
					s.ProcessData(false);
				};
				using (Dialogy d = new Dialogy().Odpovez<FMultiSelect>(f =>
				{
					AdvancedDataGrid nabidka = Pole<AdvancedDataGrid>(f, "_GridNabidka");
					pocty.Add(f.PocetRadku);
					nabidka.Select(0);
					nabidka.Select(1);
					Dialogy.Tlacitko(f, "Přidat").PerformClick();
					pocty.Add(f.PocetRadku);
					nabidka.UnSelect(1);
					Dialogy.Tlacitko(f, "Přidat").PerformClick();
					pocty.Add(f.PocetRadku);
					Dialogy.Tlacitko(f, "OK").PerformClick();
				}))
				{
					vybrane = ms.GetDocuments();
					Assert.Null(d.Chyba);
				}
			}
			// all 6 source documents of S01; vetoed: still 6; OV-1001 chosen: only OV-1002 is alike
			Assert.Equal(new[] { 6, 6, 1 }, pocty);
			Assert.Equal(new object[] { 601 }, vybrane.Cast<object>());

			using (FMultiSelect ms = new FMultiSelect(cfg))
			using (new Dialogy().Stiskni(Message.GetMessage("Zrušit")))
				Assert.Throws<FSilentException>(() => ms.GetDocuments());
		}

		[Fact]
		public void GridPanelEditWrapsAroundRows()
		{
			// editable columns b, c of three rows: Down past the last row goes to the first, Up
			// past the first to the last
			System.Data.DataTable t = new System.Data.DataTable();
			foreach (string s in new[] { "id", "a", "b", "c" })
				t.Columns.Add(s);
			for (int i = 1; i <= 3; i++)
				t.Rows.Add(i, "a", "b", "c");
			using (Form f = new Form())
			{
				GridPanel p = new GridPanel(t);
				p.Dock = DockStyle.Fill;
				f.Controls.Add(p);
				p.EditedColumns(new[] { 1, 2 });
				p.AddEdit();
				f.Show();
				Application.DoEvents();
				TextBox edit = Pole<TextBox>(p, "_TbEdit");
				Action<int, int, Keys> stiskni = (radek, sloupec, klavesa) =>
				{
					p.Grid.CurrentCell = new DataGridCell(radek, sloupec);
					typeof(Control).GetMethod("OnKeyDown", Vse).Invoke(edit, new object[] { new KeyEventArgs(klavesa) });
				};
				stiskni(2, 1, Keys.Down);
				Assert.Equal(new DataGridCell(0, 1), p.Grid.CurrentCell);
				stiskni(0, 2, Keys.Up);
				Assert.Equal(new DataGridCell(2, 2), p.Grid.CurrentCell);
			}
		}
	}
}
