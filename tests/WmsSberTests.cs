using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Base;
using WMS;
using Xunit;
using Message = Base.Message;

namespace Tests
{
	/// <summary>
	/// WMS: the collecting functions (FSber: issue, loan, transfer, request, basis for transfer, loan
	/// return) and their dialogs, started through FModul.MenuAction against the server stand-in.
	/// </summary>
	public class WmsSberTests : WmsKlient
	{
		private static FFunction.FunctionInfo Funkce(int funkce, WMSFunkce std, string nazev)
		{
			return new FFunction.FunctionInfo { Funkce = funkce, StdFunkce = std, Nazev = nazev };
		}

		/// <summary>the box of the key on the Sběr tab (null = not shown)</summary>
		private static RichBox Pole(Form f, FFunction.WMSTextBoxesEnum key)
		{
			return Dialogy.Prvky(f).OfType<RichBox>().FirstOrDefault(b => b.Key == key);
		}

		/// <summary>typed into the box (or the quantity) and Enter</summary>
		private static void Napis(Form f, TextBox t, string text)
		{
			t.Focus();
			t.Text = text;
			Stiskni(f, Keys.Enter);
		}

		private static TextBox Text(RichBox b)
		{
			return b.Controls.OfType<TextBox>().Single();
		}

		private static TextBox Mnozstvi(Form f)
		{
			return Dialogy.Prvky(f).OfType<TextBox>().Single(t => t.Parent.Controls.OfType<Label>().Any(l => l.Text == "Množství"));
		}

		/// <summary>a code from the scanner (as the scanner emulator sends it)</summary>
		private static void Nacti(Form f, string kod)
		{
			((FBase)f).OnRetrieveMessage("BarCode:" + kod + "\u000bBCT_CODE_128");
			Application.DoEvents();
		}

		/// <summary>
		/// Answers for the dialogs that a step inside a function screen opens (the screen's own
		/// answer runs in a timer tick, so a nested dialog needs a timer of its own; the screen is
		/// marked seen so that this one leaves it alone).
		/// </summary>
		private static Dialogy Uvnitr(Form f)
		{
			Dialogy d = new Dialogy();
			Pole<HashSet<Form>>(d, "_Videne").Add(f);
			return d;
		}

		private static Button Tlacitko(Form f, string text)
		{
			return Dialogy.Tlacitko(f, text);
		}

		private static TabControl Zalozky(Form f)
		{
			return ((FFunction)f).TabControl;
		}

		private static GridTabPage Zalozka(Form f, string nazev)
		{
			return Zalozky(f).TabPages.OfType<GridTabPage>().Single(p => p.Text == nazev);
		}

		/// <summary>the document's items on the server as "goods:quantity"</summary>
		private List<string> Polozky(string doklad)
		{
			WmsServer.Tabulka t = Server.Tabulky["trida_22266"];
			return t.Radky.Where(r => t.Bunka(r, "wms_doklad") == doklad).Select(r => t.Bunka(r, "zbozi") + ":" + t.Bunka(r, "mnozstvi")).ToList();
		}

		private string Stav(string doklad)
		{
			WmsServer.Tabulka d = Server.Tabulky["trida_22265"];
			return d.Bunka(d.Radek(doklad), "stav");
		}

		[Fact]
		public void VydejZboziUlozPolozkuARealizujDoklad()
		{
			// in-progress WD-5001 (order OV-1001: ZB-001 10, ZB-002 10) opens; Sběr loads its first open line
			int radkuRozdilu = -1;
			using (Dialogy d = new Dialogy().Odpovez<FFunction>(f =>
			{
				Assert.Equal("(OV-1001) Výdej zboží", f.Text);
				Assert.Equal(new[] { "Sběr", "Nasnímané", "Rozdíl" }, Zalozky(f).TabPages.Cast<TabPage>().Select(p => p.Text));
				Assert.Equal("ZB-001", Pole(f, FFunction.WMSTextBoxesEnum.zbozi).TextValue);
				Assert.Equal("A-01-01", Pole(f, FFunction.WMSTextBoxesEnum.umisteni1).TextValue);
				Assert.Equal("10", Mnozstvi(f).Text);
				Napis(f, Mnozstvi(f), "4");
				Tlacitko(f, "OK").PerformClick();
				Zalozky(f).SelectedTab = Zalozka(f, "Rozdíl");
				radkuRozdilu = Zalozka(f, "Rozdíl").PocetRadku;
				// Enter on the line of ZB-002 loads it into Sběr: all of it
				AdvancedDataGrid grid = Zalozka(f, "Rozdíl").Controls.OfType<AdvancedDataGrid>().Single();
				grid.Focus();
				grid.CurrentRowIndex = 1;
				Stiskni(f, Keys.Enter);
				Assert.Same(Zalozky(f).TabPages[0], Zalozky(f).SelectedTab);
				Assert.Equal("ZB-002", Pole(f, FFunction.WMSTextBoxesEnum.zbozi).TextValue);
				Napis(f, Mnozstvi(f), "10");
				Tlacitko(f, "OK").PerformClick();
				// the last open line (6 of ZB-001) comes in; saved, Sběr stays ready for goods
				Assert.Equal("ZB-001", Pole(f, FFunction.WMSTextBoxesEnum.zbozi).TextValue);
				Assert.Equal("6", Mnozstvi(f).Text);
				Tlacitko(f, "OK").PerformClick();
				Assert.Equal("", Pole(f, FFunction.WMSTextBoxesEnum.zbozi).TextValue);
				// nothing remains: realized without a question
				using (Dialogy d2 = Uvnitr(f))
				{
					Tlacitko(f, "Realizovat").PerformClick();
					Assert.Empty(d2.Texty);
				}
			}))
			{
				FModul.MenuAction(Funkce(1, WMSFunkce.VydejZbozi, "Výdej zboží"), null);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
			}
			Assert.Equal(2, radkuRozdilu);
			Assert.Equal(new[] { "301:4", "302:10", "301:6" }, Polozky("5001"));
			Assert.Equal("H", Stav("5001"));
		}

		[Fact]
		public void VydejZboziRadekMezitimVydanyNechaSberPrazdny()
		{
			// the open line is listed, but issued elsewhere before it is loaded: Sběr is built empty
			WmsServer.Obsluha rozdil = Server.Dotazy["wms_rozdil"];
			Server.Dotazy["wms_rozdil"] = beh =>
			{
				WmsServer.Tabulka t = rozdil(beh);
				if (beh["polozka"] != null) t.Radky.Clear();
				return t;
			};
			string zbozi = null;
			using (Dialogy d = new Dialogy().Odpovez<FFunction>(f =>
			{
				zbozi = Pole(f, FFunction.WMSTextBoxesEnum.zbozi).TextValue;
				f.Close();
			}))
			{
				FModul.MenuAction(Funkce(1, WMSFunkce.VydejZbozi, "Výdej zboží"), null);
				Assert.Null(d.Chyba);
			}
			Assert.Equal("", zbozi);
		}

		[Fact]
		public void ZrusenyVyberRozpracovanychSeNeopakuje()
		{
			// two in-progress issues: their list is offered once; cancelled, a new document is begun
			Globals.DokladWMSArgs druhy = new Globals.DokladWMSArgs();
			druhy.FunkceWMS = 1;
			Globals.InsertUpdateDokladWMS(druhy);
			using (Dialogy d = new Dialogy().Stiskni("Storno").Stiskni("Storno").Ok())
			{
				FModul.MenuAction(Funkce(1, WMSFunkce.VydejZbozi, "Výdej zboží"), null);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
				Assert.Equal(new[] { "Rozpracované doklady", "Výběr dokladu", "Chyba" }, d.Texty.Select(t => t.Split('|')[0].Trim()));
			}
		}

		/// <summary>the new in-progress document of the function on the server</summary>
		private string NovyDoklad(string funkce)
		{
			WmsServer.Tabulka d = Server.Tabulky["trida_22265"];
			return d.Radky.Last(r => d.Bunka(r, "funkce") == funkce)[0];
		}

		private string Bunka(string tabulka, string id, string sloupec)
		{
			WmsServer.Tabulka t = Server.Tabulky[tabulka];
			return t.Bunka(t.Radek(id), sloupec);
		}

		[Fact]
		public void ZapujckaSVyrobnimiCislyNactenymiAGenerovanymi()
		{
			// loan list ZP-3001 (-214): ZB-004 2 (serial numbers), ZB-002 5
			using (Dialogy d = new Dialogy().Vyber(0).Odpovez<FFunction>(f =>
			{
				Assert.Equal("(ZP-3001) Zápůjčka", f.Text);
				Assert.Equal("ZB-004", Pole(f, FFunction.WMSTextBoxesEnum.zbozi).TextValue);
				Assert.Equal("2", Mnozstvi(f).Text);
				using (Dialogy d2 = Uvnitr(f).Odpovez<FCreateVC>(vc =>
				{
					Nacti(vc, "VC-0001");
					using (Dialogy d3 = Uvnitr(vc).Ok())
						Tlacitko(vc, "Generuj").PerformClick();
					Assert.Equal(new[] { "VC-0002", "VC-0001" }, Dialogy.Prvky(vc).OfType<AdvancedDataGrid>().Single()
						.DView.Cast<System.Data.DataRowView>().Select(r => r["serial_number"].ToString()));
					Tlacitko(vc, "OK").PerformClick();
				}))
				{
					Tlacitko(f, "OK").PerformClick();
					Assert.Null(d2.Chyba);
					Assert.Empty(d2.Neocekavane);
				}
				// the next open line comes in
				Assert.Equal("ZB-002", Pole(f, FFunction.WMSTextBoxesEnum.zbozi).TextValue);
			}))
			{
				FModul.MenuAction(Funkce(11, WMSFunkce.Zapujcka, "Zápůjčka"), null);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
			}
			string doklad = NovyDoklad("11");
			Assert.Equal("611", Bunka("trida_22265", doklad, "podklad"));
			WmsServer.Tabulka p = Server.Tabulky["trida_22266"];
			string[] polozka = p.Radky.Single(r => p.Bunka(r, "wms_doklad") == doklad);
			Assert.Equal(new[] { "VC-0001", "VC-0002" }, p.Bunka(polozka, "vyrobni_cislo").Split('\n').Select(v => v.Trim()).OrderBy(v => v));
		}

		[Fact]
		public void MeziskladovyPrevodNactenimZbozi()
		{
			using (Dialogy d = new Dialogy().Vyber(0).Odpovez<FFunction>(f =>
			{
				// scanned EAN of ZB-001: its position (A-01-01) comes in, then the quantity
				Nacti(f, "8590000000011");
				Assert.Equal("ZB-001", Pole(f, FFunction.WMSTextBoxesEnum.zbozi).TextValue);
				Assert.True(Pole(f, FFunction.WMSTextBoxesEnum.umisteni1).Validated);
				Assert.Equal("A-01-01", Pole(f, FFunction.WMSTextBoxesEnum.umisteni1).TextValue);
				Napis(f, Mnozstvi(f), "3");
				Tlacitko(f, "OK").PerformClick();
				Assert.Null(Pole(f, FFunction.WMSTextBoxesEnum.umisteni1));
			}))
			{
				FModul.MenuAction(Funkce(12, WMSFunkce.MeziskladovyPrevod, "Meziskladový převod"), null);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
			}
			string doklad = NovyDoklad("12");
			Assert.Equal("20", Bunka("trida_22265", doklad, "sklad2"));
			Assert.Equal(new[] { "301:3" }, Polozky(doklad));
		}

		[Fact]
		public void PoptavkaKontrolujeStavVyrobnichCisel()
		{
			// kontrola_stavu_vc 1: a number not in stock (VC-0003) is refused, a duplicate too
			using (Dialogy d = new Dialogy().Odpovez<FFunction>(f =>
			{
				Assert.Null(Pole(f, FFunction.WMSTextBoxesEnum.umisteni1));
				Napis(f, Text(Pole(f, FFunction.WMSTextBoxesEnum.zbozi)), "ZB-004");
				Assert.Null(Pole(f, FFunction.WMSTextBoxesEnum.vyrobni_cislo));
				Napis(f, Mnozstvi(f), "2");
				List<string> chyby = new List<string>();
				using (Dialogy d2 = Uvnitr(f).Odpovez<FCreateVC>(vc =>
				{
					using (Dialogy d3 = Uvnitr(vc))
					{
						Nacti(vc, "VC-0003");
						Nacti(vc, "VC-0001");
						Nacti(vc, "vc-0001");
						chyby.AddRange(d3.Neocekavane);
					}
					Nacti(vc, "VC-0002");
					Tlacitko(vc, "OK").PerformClick();
				}))
					Tlacitko(f, "OK").PerformClick();
				Assert.Equal(2, chyby.Count);
				Assert.Contains("VC-0003 není stavem", chyby[0]);
				Assert.Contains("vc-0001 již v seznamu existuje", chyby[1]);
			}))
			{
				FModul.MenuAction(Funkce(14, WMSFunkce.VytvoreniPoptavky, "Vytvoření poptávky"), null);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
			}
			Assert.Equal(new[] { "304:2" }, Polozky(NovyDoklad("14")));
		}

		[Fact]
		public void PodkladProPresunMaJenPozici()
		{
			using (Dialogy d = new Dialogy().Odpovez<FFunction>(f =>
			{
				Assert.Equal(new[] { FFunction.WMSTextBoxesEnum.umisteni1 }, Dialogy.Prvky(f).OfType<RichBox>().Select(b => b.Key).ToArray());
				Napis(f, Text(Pole(f, FFunction.WMSTextBoxesEnum.umisteni1)), "a-01-02");
				Assert.True(Pole(f, FFunction.WMSTextBoxesEnum.umisteni1).Validated);
				Assert.Equal(402, Pole(f, FFunction.WMSTextBoxesEnum.umisteni1).Subject);
				using (Dialogy d2 = Uvnitr(f))
				{
					Napis(f, Text(Pole(f, FFunction.WMSTextBoxesEnum.umisteni1)), "X-99");
					Assert.Contains("X-99 nebyl(a) nalezen(a)", d2.Neocekavane.Single());
				}
				Assert.False(Pole(f, FFunction.WMSTextBoxesEnum.umisteni1).Validated);
			}))
			{
				FModul.MenuAction(Funkce(13, WMSFunkce.PodkladProPresun, "Podklad pro přesun"), null);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
			}
		}

		[Fact]
		public void VraceniZapujckyNejvyseCoZbyva()
		{
			// loan WD-5005 lent ZB-002 3: returning 5 is refused, 2 saved; realizing with 1 still out
			// asks (no keeps the function open); closing keeps the document
			List<string> chyby = null;
			using (Dialogy d = new Dialogy().Vyber(0).Odpovez<FFunction>(f =>
			{
				try
				{
				Assert.Null(Pole(f, FFunction.WMSTextBoxesEnum.umisteni1));
				Napis(f, Text(Pole(f, FFunction.WMSTextBoxesEnum.zbozi)), "ZB-002");
				Napis(f, Mnozstvi(f), "5");
				using (Dialogy d2 = Uvnitr(f))
				{
					Tlacitko(f, "OK").PerformClick();
					chyby = d2.Neocekavane;
				}
				Napis(f, Mnozstvi(f), "2");
				Tlacitko(f, "OK").PerformClick();
				using (Dialogy d2 = Uvnitr(f).Ne())
				{
					Tlacitko(f, "Realizovat").PerformClick();
					Assert.Contains("Nalezen rozdíl", d2.Texty.Single());
				}
				Assert.True(f.Visible);
				}
				finally
				{
					// closing asks whether to cancel the document: no
					using (Dialogy d2 = Uvnitr(f).Ne())
						f.Close();
				}
			}))
			{
				FModul.MenuAction(Funkce(15, WMSFunkce.VraceniZapujcky, "Vrácení zápůjčky"), null);
				Assert.Null(d.Chyba);
				Assert.Empty(d.Neocekavane);
			}
			Assert.Contains("Množství 5 je větší než zbývající množství 3.", chyby.Single());
			string doklad = NovyDoklad("15");
			Assert.Equal("5005", Bunka("trida_22265", doklad, "podklad"));
			Assert.Equal(new[] { "302:2" }, Polozky(doklad));
			Assert.Equal("R", Stav(doklad));
			WmsServer.Tabulka p = Server.Tabulky["trida_22266"];
			Assert.Equal("R", p.Bunka(p.Radky.Last(), "typ"));
		}

		[Fact]
		public void PartNumberSpatnyOdmitnutSpravnyPrijat()
		{
			string chyba = null;
			bool ok;
			using (Dialogy d = new Dialogy().Odpovez<FBase>(f =>
			{
				Nacti(f, "PN-999");
				chyba = Dialogy.Text(f);
				Assert.NotEqual(DialogResult.Yes, f.DialogResult);
				Nacti(f, "pn-301-b");
			}))
			{
				ok = (bool)typeof(FCreateVC).Assembly.GetType("WMS.FValidPartNumber").GetMethod("SelectPartNumber").Invoke(null, new object[] { 301, "Šroub M6x20" });
				Assert.Null(d.Chyba);
			}
			Assert.Contains("Part Number PN-999 nebyl nalezen.", chyba);
			Assert.True(ok);
		}

		[Fact]
		public void ZrusenaMaskaNicNegeneruje()
		{
			using (Dialogy d = new Dialogy().Odpovez<FCreateVC>(vc =>
			{
				Nacti(vc, "VC-0001");
				using (Dialogy d2 = Uvnitr(vc).Odpovez<FMaskSelectVC>(m =>
				{
					Tlacitko(m, Message.GetMessage("Zrušit")).PerformClick();
				}))
					Tlacitko(vc, "Generuj").PerformClick();
				Assert.Equal(1, Dialogy.Prvky(vc).OfType<AdvancedDataGrid>().Single().DView.Count);
				Tlacitko(vc, Message.GetMessage("Zrušit")).PerformClick();
			}))
			using (FCreateVC f = new FCreateVC())
				Assert.Throws<FSilentException>(() => f.InitDialog(3, "", new Globals.Rozpad(), FFunction.KontrolaStavuVC.BezKontroly));
		}
	}
}
