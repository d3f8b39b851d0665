using System;
using System.Linq;
using System.Windows.Forms;
using Base;
using WMS;
using Xunit;

namespace Tests
{
	/// <summary>
	/// WMS: the function screens on FFunction and FInfo (position check, start of picking, document
	/// info, task takeover, shipment packing and hand-over), started as the module window starts them
	/// (FModul.MenuAction or a hotkey) against the server stand-in.
	/// </summary>
	public class WmsFunkceTests : WmsKlient
	{
		private static FFunction.FunctionInfo Funkce(int funkce)
		{
			// Null entries are skipped, because ModulFIs keeps a null for a menu row without a
			// function. Single fails if a number matches twice.
			return Cache.ModulFIs.Single(f => f != null && f.Funkce == funkce);
		}

		/// <summary>typed into the box and Enter (WM_CHAR, as the keyboard gives it)</summary>
		private static void Napis(TextBox t, string text)
		{
			t.Focus();
			t.Text = text;
			// 0x102 is WM_CHAR and 13 is CR. Sending it straight to WindowTarget runs the box's
			// own Enter handling.
			System.Windows.Forms.Message m = System.Windows.Forms.Message.Create(t.Handle, 0x102, (IntPtr)13, IntPtr.Zero);
			t.WindowTarget.OnMessage(ref m);
			Application.DoEvents();
		}

		/// <summary>a code from the scanner (as the scanner emulator sends it)</summary>
		private static void Nacti(Form f, string kod)
		{
			((FBase)f).OnRetrieveMessage("BarCode:" + kod + "\u000bBCT_CODE_128");
			Application.DoEvents();
		}

		private static TabControl Zalozky(Form f)
		{
			return ((FFunction)f).TabControl;
		}

		private static int Radku(Form f, int zalozka)
		{
			// Selecting the tab is a side effect that stays after the count is read.
			Zalozky(f).SelectedIndex = zalozka;
			return ((GridTabPage)Zalozky(f).SelectedTab).PocetRadku;
		}

		private static TextBox Mnozstvi(Form f)
		{
			// The quantity box is found by its sibling label "Množství". Single throws if the
			// label is missing or appears twice.
			return Dialogy.Prvky(f).OfType<TextBox>().Single(t => t.Parent.Controls.OfType<Label>().Any(l => l.Text == "Množství"));
		}

		/// <summary>the input box of an info function</summary>
		private static TextBox Vstup(Form f)
		{
			// The info input is the only TextBox docked at the top.
			return Dialogy.Prvky(f).OfType<TextBox>().Single(t => t.Dock == DockStyle.Top);
		}

		private WmsServer.Tabulka Tabulka(string nazev)
		{
			return Server.Tabulky[nazev];
		}

		private string Bunka(string tabulka, string id, string sloupec)
		{
			WmsServer.Tabulka t = Tabulka(tabulka);
			return t.Bunka(t.Radek(id), sloupec);
		}

		/// <summary>columns of the newest WMS document</summary>
		private string[] PosledniDoklad(params string[] sloupce)
		{
			WmsServer.Tabulka t = Tabulka("trida_22265");
			// The newest document is the last row of trida_22265.
			return sloupce.Select(s => t.Bunka(t.Radky.Last(), s)).ToArray();
		}

		private int PocetDokladu { get { return Tabulka("trida_22265").Radky.Count; } }

		[Fact]
		public void KontrolaPoziceNasnimaZboziARealizujeSRozdilem()
		{
			// Both start at -1, so they fail the asserts if the callback never ran.
			int nasnimano = -1, rozdilu = -1;
			using (Dialogy d = new Dialogy().Odpovez<FFunction>(f =>
			{
				// the position makes the document, then the goods follow
				Nacti(f, "A-01-01");
				Assert.Equal("(A-01-01) Kontrola pozice", f.Text);
				Nacti(f, "8590000000011");
				Napis(Mnozstvi(f), "100");
				Dialogy.Tlacitko(f, "OK").PerformClick();
				Nacti(f, "ZB-002");
				Napis(Mnozstvi(f), "40");
				Dialogy.Tlacitko(f, "OK").PerformClick();
				// Tab 1 counts scanned rows and tab 3 counts differences: two goods, one of them
				// short.
				nasnimano = Radku(f, 1);
				rozdilu = Radku(f, 3);
				// 40 of 50 Matice M6 counted: realizing asks first
				Dialogy.Tlacitko(f, "Realizovat").PerformClick();
			}).Ano())
			{
				FModul.MenuAction(Funkce(4), null);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
				// Texty[1] is the second dialog shown, the question before realizing.
				Assert.Contains("není shodný", d.Texty[1]);
			}
			Assert.Equal(2, nasnimano);
			Assert.Equal(1, rozdilu);
			Assert.Equal(new[] { "401", "H" }, PosledniDoklad("umisteni1", "stav"));
			WmsServer.Tabulka p = Tabulka("trida_22266");
			string doklad = Tabulka("trida_22265").Radky.Last()[0];
			// Items of this document only, as zbozi:mnozstvi in the order they were scanned.
			Assert.Equal(new[] { "301:100", "302:40" }, p.Radky.Where(r => p.Bunka(r, "wms_doklad") == doklad).Select(r => p.Bunka(r, "zbozi") + ":" + p.Bunka(r, "mnozstvi")));
		}

		[Fact]
		public void ZahajeniVychystaniZalozDokladANabidneJehoFunkci()
		{
			// OV-1004, issue position EXP-02 (EXP-01 is taken by WD-5001); the new document opens in Výdej zboží
			using (Dialogy d = new Dialogy().Vyber(3).Vyber(0).Odpovez<FFunction>(f =>
			{
				// Vyber answers are used in the order the lists appear, so the third offer is
				// chosen first, then the first position.
				Assert.Contains("OV-1004", Dialogy.Text(f));
				Dialogy.Tlacitko(f, "OK").PerformClick();
			}).Ano().Odpovez<FFunction>(f => Assert.Equal("(OV-1004) Výdej zboží", f.Text)))
			{
				FModul.MenuAction(Funkce(2), null);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
				Assert.Contains("Přejete si spustit funkci Výdej zboží?", d.Texty[3]);
			}
			// The new document has function 1, template 604, second position 405 and state R.
			Assert.Equal(new[] { "1", "604", "405", "R" }, PosledniDoklad("funkce", "podklad", "umisteni2", "stav"));
		}

		[Fact]
		public void InfoDokladUkazeNactenyDokladAJehoPolozky()
		{
			string info = null;
			int polozek = -1;
			using (Dialogy d = new Dialogy().Odpovez<FFunction>(f =>
			{
				Napis(Vstup(f), "ov-1001");
				info = Dialogy.Text(f);
				polozek = Radku(f, 1);
			}))
			{
				FModul.MenuAction(Funkce(3), null);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
			}
			Assert.Contains("Objednávka Alfa s.r.o.", info);
			Assert.Contains("OV-1001", info);
			Assert.Equal(2, polozek);
		}

		[Fact]
		public void PrevzetiUkoluZeZkratkyBezFormulare()
		{
			int dokladu = PocetDokladu;
			using (Dialogy d = new Dialogy().Vyber(0))
			{
				// Ctrl+F2 must take over the task and add exactly one document.
				Stiskni(Program.Modul, Keys.Control | Keys.F2);
				Assert.Null(d.Chyba);
				// only the task list: no form of the function
				Assert.Contains("Seznam úkolů", Assert.Single(d.Texty));
			}
			Assert.Equal(dokladu + 1, PocetDokladu);
			Assert.Equal(new[] { "7001", "R" }, PosledniDoklad("ukol", "stav"));
		}

		[Fact]
		public void BaleniZasilkyNovaZasilkaSeStitkemARealizace()
		{
			int zasilek = -1;
			using (Dialogy d = new Dialogy().Odpovez<FFunction>(f =>
			{
				// in-progress WD-5002 (template OV-1002, PPL: the label asks the weight)
				Dialogy.Tlacitko(f, "Nová zásilka").PerformClick();
				// Tab 2 lists the shipments. The new one is expected to be the only row.
				zasilek = Radku(f, 2);
				Dialogy.Tlacitko(f, "Realizovat").PerformClick();
			}).Odpovez<WmsInputForm>(f =>
			{
				// The weight typed for the label is stored unchanged as "4.5".
				Dialogy.Prvky(f).OfType<TextBox>().First().Text = "4.5";
				Dialogy.Tlacitko(f, "OK").PerformClick();
			}).Ok())
			{
				FModul.MenuAction(Funkce(5), null);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
				Assert.Contains("Proběhl tisk štítku zásilky.", d.Texty[2]);
			}
			Assert.Equal(1, zasilek);
			string zasilka = Tabulka("trida_22351").Radky.Last()[0];
			Assert.Equal("4.5", Bunka("trida_22351", zasilka, "hmotnost"));
			WmsServer.Tabulka tisky = Tabulka("tisky");
			// The print record ties class 22351 and the new shipment to report 51 on printer
			// Zebra01.
			Assert.Equal(new[] { "22351", zasilka, "51", "Zebra01" }, new[] { "CLASSID", "SUBJECTID", "reportId", "printerName" }.Select(s => tisky.Bunka(tisky.Radky.Last(), s)));
			Assert.Equal("H", Bunka("trida_22265", "5002", "stav"));
		}

		[Fact]
		public void PredaniZasilekBezDruhuPrepravyNerealizuje()
		{
			using (Dialogy d = new Dialogy().Vyber(0).Odpovez<FFunction>(f =>
			{
				Nacti(f, "Z-3001");
				Assert.Equal(1, Radku(f, 1));
				Dialogy.Tlacitko(f, "Realizovat").PerformClick();
				// A failed realize keeps the form open.
				Assert.True(f.Visible);
				Zalozky(f).SelectedIndex = 0;
				Dialogy.Tlacitko(f, "Nastavení Druhu přepravy").PerformClick();
				Assert.Equal("Předání zásilek: PPL", f.Text);
				Dialogy.Tlacitko(f, "Realizovat").PerformClick();
			}).Ok().Vyber(0))
			{
				Stiskni(Program.Modul, Keys.Control | Keys.F3);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
				Assert.Contains("Druh přepravy musí být zadán.", d.Texty[2]);
			}
			// After the transport type is set, realizing stores druh_prepravy 1 and state H.
			Assert.Equal(new[] { "8001", "1", "H" }, PosledniDoklad("expedice", "druh_prepravy", "stav"));
			Assert.Equal("30", Bunka("trida_22351", "3001", "stav_zasilky"));
		}

		[Fact]
		public void ZrusenyVyberDokladuFunkciNeotevre()
		{
			int dokladu = PocetDokladu;
			using (Dialogy d = new Dialogy().Stiskni("Storno").Ok())
			{
				FModul.MenuAction(Funkce(2), null);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
				Assert.Contains("Nebyl nalezen žádný doklad ke zpracování.", d.Texty[1]);
			}
			// Cancelling the list must not create a document.
			Assert.Equal(dokladu, PocetDokladu);
		}

		[Fact]
		public void NeznamyKodVymazeInformace()
		{
			string info = null;
			using (Dialogy d = new Dialogy().Odpovez<FFunction>(f =>
			{
				Napis(Vstup(f), "OV-1001");
				// A second, unknown code clears the info the first code filled in.
				Napis(Vstup(f), "XX-1");
				info = Dialogy.Text(f);
			}).Ok())
			{
				FModul.MenuAction(Funkce(3), null);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
				Assert.Contains("Ke kódu XX-1 nebyl nalezen žádný záznam.", d.Texty[1]);
			}
			Assert.DoesNotContain("Objednávka Alfa", info);
		}

		[Fact]
		public void ZrusenyVyberExpediceDokladNezalozi()
		{
			int dokladu = PocetDokladu;
			// a screen opened anyway is closed keeping its document, so the test ends
			using (Dialogy d = new Dialogy().Stiskni("Storno").Odpovez<Form>(f =>
			{
				// The function form is closed rather than confirmed, so the Ne answer below keeps
				// its document.
				if (f is FFunction) f.Close();
				else Dialogy.Tlacitko(f, "OK").PerformClick();
			}).Ne())
			{
				FModul.MenuAction(Funkce(7), null);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
				Assert.Contains("Nepodařilo se dohledat expedici k předání.", d.Texty[1]);
			}
			Assert.Equal(dokladu, PocetDokladu);
		}

		[Fact]
		public void ZavreniRozpracovanehoDokladuNabidneStorno()
		{
			// Esc and NE: asked once, the document stays in progress
			using (Dialogy d = new Dialogy().Odpovez<FFunction>(f => Stiskni(f, Keys.Escape)).Ne())
			{
				FModul.MenuAction(Funkce(5), null);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
			}
			// Answering NE leaves the document in progress (R). Only the later Ano cancels it (S).
			Assert.Equal("R", Bunka("trida_22265", "5002", "stav"));
			using (Dialogy d = new Dialogy().Odpovez<FFunction>(f => f.Close()).Ano())
			{
				FModul.MenuAction(Funkce(5), null);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
				Assert.Contains("Stornovat rozpracovaný doklad funkce Balení zásilky?", d.Texty[1]);
			}
			Assert.Equal("S", Bunka("trida_22265", "5002", "stav"));
		}
	}
}
