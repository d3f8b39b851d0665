// Part of the ERP server stand-in (WmsServer): what the WMS function screens F22008, F22012,
// F22021, F22032 and F22035 ask, computed from the stored WMS documents (trida_22265), their items
// (trida_22266), shipments (trida_22351) and the data tables podklad, polozky_podkladu,
// stav_pozice, druh_prepravy, wms_expedice. Tabs of a function are the named queries <standard function>_<tab index>.
// RUN RealizaceDokladuWMS / StornoDokladuWMS end an in-progress document (state H / S),
// ZahajeniVychystani / ZahajeniKooperace make a WMS document of the follow-up function from a
// source document, 22933 prints a shipment label (a row of tisky).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace WmsServer
{
    public partial class Server
    {
        public const string TridaPolozkaWms = "22266";

        /// <summary>
        /// What the shipment tabs (22032_2, 22035_1) show, the same whatever fields the shipments gained.
        /// </summary>
        private static readonly string[] _SloupceZasilek = { "SUBJECTID:int", "REFERENCE", "NAME", "stav_zasilky", "sklad:int",
            "hmotnost:decimal", "expedice:int", "druh_prepravy:int" };

        private void RegistrujFunkceWms()
        {
            Funkce["RealizaceDokladuWMS"] = beh => UkonciDoklad(beh, "H");
            Funkce["StornoDokladuWMS"] = beh => UkonciDoklad(beh, "S");
            Funkce["ZahajeniVychystani"] = beh => Zahajeni(beh, true);
            Funkce["ZahajeniKooperace"] = beh => Zahajeni(beh, false);
            Funkce["22933"] = TiskStitku;

            Dotazy["doklad_barcode"] = beh => Podklad(beh, "reference", beh["doklad_refer"]);
            Dotazy["trida_podkladu"] = beh => Podklad(beh, "id", beh["podklad"]);
            Dotazy["sklad_podkladu"] = SkladPodkladu;
            Dotazy["navazana_pozice"] = NavazanaPozice;
            Dotazy["22012_headerstart"] = HeaderStart;
            // info o dokladu (výběr načteného kódu, záložky Info a Položky)
            Dotazy["22021"] = beh => Filtr(Najdi("podklad"), beh);
            foreach (string f in new[] { "22012", "22013", "22021" })
            {
                Dotazy[f + "_0"] = beh => Podklad(beh, "id", beh["podklad"]);
                Dotazy[f + "_1"] = beh => Najdi("polozky_podkladu").Vyber("polozky", new Dictionary<string, string> { { "podklad", beh["podklad"] ?? "" } }, true);
            }
            // kontrola pozice: nasnímané, stav na pozici, rozdíl
            Dotazy["22008_0"] = beh => PolozkyDokladu(beh["wms_doklad"]);
            Dotazy["22008_1"] = beh => StavPozice(beh["wms_doklad"]);
            Dotazy["22008_2"] = beh => RozdilPozice(beh["wms_doklad"]);
            Dotazy["kontrola_zbozi_pozice"] = beh =>
            {
                Tabulka t = new Tabulka("kontrola_zbozi_pozice");
                t.PridejSloupec("rozdilu", "int");
                t.Radky.Add(new[] { RozdilPozice(beh["wms_doklad"]).Radky.Count.ToString() });
                return t;
            };
            // balení a předání zásilek
            Dotazy["22032_0"] = InfoDokladu;
            Dotazy["22032_1"] = beh =>
            {
                Tabulka p = Najdi("podklad"), t = p.Prazdna("podklady");
                foreach (string id in PodkladyDokladu(beh["wms_doklad"]))
                    if (p.Radek(id) != null)
                        t.Radky.Add(p.Radek(id));
                return t;
            };
            Dotazy["22032_2"] = beh => Vazby(beh["wms_doklad"], "podrizena_baleni", "trida_" + TridaZasilka, _SloupceZasilek);
            Dotazy["22035_0"] = InfoDokladu;
            Dotazy["22035_1"] = beh => Vazby(beh["wms_doklad"], "podrizena_baleni", "trida_" + TridaZasilka, _SloupceZasilek);
            Dotazy["wms_zasilka_info"] = ZasilkaInfo;
            Dotazy["wms_expedice_druh_prepravy"] = beh => Sloupce(Najdi("wms_expedice"), beh["cislo_subjektu"], "druh_prepravy");
            Dotazy["zasilka_druh_prepravy"] = beh => Sloupce(Trida(TridaZasilka, false), beh["cislo_subjektu"], "druh_prepravy");
            Dotazy["zasilky_pro_expedici"] = ZasilkyProExpedici;
        }

        /// <summary>
        /// The rows of podklad whose column equals the value (none for an empty value).
        /// </summary>
        private Tabulka Podklad(Beh beh, string sloupec, string hodnota)
        {
            return Najdi("podklad").Vyber(beh["code"], new Dictionary<string, string> { { sloupec, hodnota ?? "" } }, true);
        }

        /// <summary>
        /// A table of the row id (column 0) of t with the named columns.
        /// </summary>
        private static Tabulka Sloupce(Tabulka t, string id, params string[] sloupce)
        {
            Tabulka v = new Tabulka(t.Nazev);
            v.PridejSloupec("id", "int");
            foreach (string s in sloupce)
                v.PridejSloupec(s, s == "nazev" || s.EndsWith("refer") ? "string" : "int");
            string[] r = id == null ? null : t.Radek(id);
            if (r != null)
            {
                List<string> bunky = new List<string> { r[0] };
                foreach (string s in sloupce)
                    bunky.Add(t.Bunka(r, s));
                v.Radky.Add(bunky.ToArray());
            }
            return v;
        }

        private string[] DokladWms(string id)
        {
            string[] r = id == null ? null : Trida(TridaDokladWms, true).Radek(id);
            if (r == null)
                throw new ChybaServeru("Doklad WMS " + id + " na serveru není.");
            return r;
        }

        /// <summary>
        /// RUN over a WMS document (RECORD): an in-progress one gets the state stav.
        /// </summary>
        private Tabulka UkonciDoklad(Beh beh, string stav)
        {
            if (beh.Zaznamy.Count == 0)
                throw new ChybaServeru("Chybí doklad WMS.");
            Tabulka d = Trida(TridaDokladWms, true);
            string[] r = DokladWms(beh.Zaznamy[0].Value);
            if (d.Bunka(r, "stav") != "R")
                throw new ChybaServeru("Doklad WMS " + d.Bunka(r, "REFERENCE") + " už není rozpracovaný.");
            NastavStavDokladuWms(r[0], stav);
            // předané zásilky expedice už se k předání nenabízejí
            if (stav == "H" && d.Bunka(r, "expedice") != null)
            {
                Tabulka z = Trida(TridaZasilka, true);
                foreach (string[] zasilka in Vazby(r[0], "podrizena_baleni", "trida_" + TridaZasilka, _SloupceZasilek).Radky)
                    Zapis(z, zasilka[0], "stav_zasilky", "30");
            }
            beh.Vysledne.Add(r[0]);
            return null;
        }

        /// <summary>
        /// RUN ZahajeniVychystani/ZahajeniKooperace, RECORD = source document: a new in-progress
        /// WMS document of the function funkce_pro_presun for the operator (picking: to the issue
        /// position umisteni_2), with the chosen goods and location groups.
        /// </summary>
        private Tabulka Zahajeni(Beh beh, bool vychystani)
        {
            if (beh.Zaznamy.Count == 0)
                throw new ChybaServeru("Chybí podkladový doklad.");
            Tabulka p = Najdi("podklad");
            string[] podklad = p.Radek(beh.Zaznamy[0].Value);
            if (podklad == null)
                throw new ChybaServeru("Doklad " + beh.Zaznamy[0].Value + " na serveru není.");
            if (string.IsNullOrEmpty(beh["funkce_pro_presun"]) || beh["funkce_pro_presun"] == "0")
                throw new ChybaServeru("Funkce pro přesun není nastavena.");
            if (vychystani && string.IsNullOrEmpty(beh["umisteni_2"]))
                throw new ChybaServeru("Výdejová pozice musí být zadána.");
            if (string.IsNullOrEmpty(beh["operator"]))
                throw new ChybaServeru("Chybí parametr operator.");
            Tabulka d = Trida(TridaDokladWms, true);
            Dictionary<string, string> h = new Dictionary<string, string> {
                { "funkce", beh["funkce_pro_presun"] }, { "sklad", p.Bunka(podklad, "sklad") },
                { "uzivatel", beh["operator"] }, { "podklad", podklad[0] }, { "umisteni2", vychystani ? beh["umisteni_2"] : null },
                { "prepravni_zarizeni", beh["prepravni_zarizeni"] }, { "skupina_zbozi", beh["skupina_zbozi"] },
                { "skupina_umisteni", beh["skupina_umisteni"] } };
            foreach (string sloupec in h.Keys)
                if (d.Index(sloupec) < 0)
                    d.PridejSloupec(sloupec, "string");
            string[] doklad = d.PridejRadek(h);
            ZapsanDoklad(d, doklad[0]);
            beh.Vysledne.Add(doklad[0]);
            return null;
        }

        /// <summary>
        /// 22012_headerstart (wms_doklad): the function of the WMS document as wms_funkce.
        /// </summary>
        private Tabulka HeaderStart(Beh beh)
        {
            Tabulka d = Trida(TridaDokladWms, true);
            string[] r = DokladWms(beh["wms_doklad"]);
            Tabulka t = new Tabulka("22012_headerstart");
            t.PridejSloupec("wms_doklad", "int");
            t.PridejSloupec("wms_funkce", "int");
            t.Radky.Add(new[] { r[0], d.Bunka(r, "funkce") });
            return t;
        }

        /// <summary>
        /// navazana_pozice (podklad): the issue positions of the in-progress WMS documents of the
        /// source document.
        /// </summary>
        private Tabulka NavazanaPozice(Beh beh)
        {
            Tabulka t = new Tabulka("navazana_pozice");
            t.PridejSloupec("cislo_subjektu", "int");
            t.PridejSloupec("reference", "string");
            Tabulka d = Trida(TridaDokladWms, true);
            foreach (string[] r in Rozpracovane())
            {
                string pozice = d.Bunka(r, "umisteni2");
                if (pozice != null && d.Bunka(r, "podklad") == beh["podklad"] && t.Radek(pozice) == null)
                    t.Radky.Add(new[] { pozice, d.Bunka(r, "umisteni2_refer") });
            }
            return t;
        }

        /// <summary>
        /// sklad_podkladu (podklad): the warehouse of the source document and its reference.
        /// </summary>
        private Tabulka SkladPodkladu(Beh beh)
        {
            Tabulka t = Sloupce(Najdi("podklad"), beh["podklad"], "sklad", "sklad_refer");
            foreach (string[] r in t.Radky)
                r[2] = ReferenceV("select_skladu", r[1]);
            return t;
        }

        /// <summary>
        /// The items of a WMS document (class 22266 with its wms_doklad).
        /// </summary>
        private Tabulka PolozkyDokladu(string doklad)
        {
            Tabulka p = Trida(TridaPolozkaWms, true);
            Tabulka t = new Tabulka("polozky_wms");
            foreach (string s in new[] { "polozka:int", "zbozi_refer", "mnozstvi:decimal", "umisteni1_refer", "vyrobni_cislo" })
                t.PridejSloupec(s.Split(':')[0], s.Contains(":") ? s.Split(':')[1] : "string");
            foreach (string[] r in p.Radky)
                if (doklad != null && p.Bunka(r, "wms_doklad") == doklad)
                    t.Radky.Add(new[] { r[0], p.Bunka(r, "zbozi_refer") ?? ReferenceV("zbozi", p.Bunka(r, "zbozi")), p.Bunka(r, "mnozstvi"),
                        p.Bunka(r, "umisteni1_refer"), p.Bunka(r, "vyrobni_cislo") });
            return t;
        }

        /// <summary>
        /// The stock of the WMS document's position (umisteni1) by goods.
        /// </summary>
        private Tabulka StavPozice(string doklad)
        {
            Tabulka d = Trida(TridaDokladWms, true);
            Tabulka s = Najdi("stav_pozice");
            Tabulka t = s.Prazdna("stav_pozice");
            string pozice = d.Bunka(DokladWms(doklad), "umisteni1");
            foreach (string[] r in s.Radky)
                if (pozice != null && s.Bunka(r, "umisteni") == pozice)
                    t.Radky.Add(r);
            return t;
        }

        /// <summary>
        /// The goods of the position whose stock differs from the quantity scanned by the document:
        /// stock, scanned and the difference.
        /// </summary>
        private Tabulka RozdilPozice(string doklad)
        {
            Tabulka stav = StavPozice(doklad);
            Tabulka p = Trida(TridaPolozkaWms, true);
            Dictionary<string, decimal[]> zbozi = new Dictionary<string, decimal[]>();
            foreach (string[] r in stav.Radky)
                Pricti(zbozi, stav.Bunka(r, "zbozi"), 0, stav.Bunka(r, "mnozstvi"));
            foreach (string[] r in p.Radky)
                if (p.Bunka(r, "wms_doklad") == doklad)
                    Pricti(zbozi, p.Bunka(r, "zbozi"), 1, p.Bunka(r, "mnozstvi"));
            Tabulka t = new Tabulka("rozdil");
            foreach (string s in new[] { "zbozi:int", "zbozi_refer", "stav:decimal", "nasnimano:decimal", "rozdil:decimal" })
                t.PridejSloupec(s.Split(':')[0], s.Contains(":") ? s.Split(':')[1] : "string");
            foreach (KeyValuePair<string, decimal[]> z in zbozi)
                if (z.Value[0] != z.Value[1])
                    t.Radky.Add(new[] { z.Key, ReferenceV("zbozi", z.Key), Cislo(z.Value[0]), Cislo(z.Value[1]), Cislo(z.Value[1] - z.Value[0]) });
            return t;
        }

        private static void Pricti(Dictionary<string, decimal[]> zbozi, string id, int sloupec, string mnozstvi)
        {
            if (id == null)
                return;
            if (!zbozi.ContainsKey(id))
                zbozi[id] = new decimal[2];
            zbozi[id][sloupec] += Mnozstvi(mnozstvi);
        }

        private static string Cislo(decimal d)
        {
            return d.ToString("0.####", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Info tab of a WMS document: its reference, state and the references it names.
        /// </summary>
        private Tabulka InfoDokladu(Beh beh)
        {
            Tabulka d = Trida(TridaDokladWms, true);
            string[] r = DokladWms(beh["wms_doklad"]);
            Tabulka t = new Tabulka("info");
            string[] sloupce = { "REFERENCE", "stav", "podklad_refer", "expedice_podklad", "druh_prepravy_refer", "sklad_refer" };
            t.PridejSloupec("wms_doklad", "int");
            List<string> bunky = new List<string> { r[0] };
            foreach (string s in sloupce)
            {
                t.PridejSloupec(s, "string");
                bunky.Add(d.Bunka(r, s));
            }
            t.Radky.Add(bunky.ToArray());
            return t;
        }

        /// <summary>
        /// The rows of the table that a WMS document names by the relation relname, in the columns
        /// "name" or "name:type".
        /// </summary>
        private Tabulka Vazby(string doklad, string relname, string tabulka, params string[] sloupce)
        {
            DokladWms(doklad);
            Tabulka v = Najdi("vztahy");
            Tabulka t = Najdi(tabulka);
            Tabulka vysledek = NovaTabulka(relname, sloupce);
            foreach (string[] r in v.Radky)
                if (v.Bunka(r, "trida") == TridaDokladWms && v.Bunka(r, "subjekt") == doklad && v.Bunka(r, "relname") == relname
                    && t.Radek(v.Bunka(r, "subjekt2")) != null)
                    vysledek.Radky.Add(vysledek.Sloupce.ConvertAll(s => t.Bunka(t.Radek(v.Bunka(r, "subjekt2")), s)).ToArray());
            return vysledek;
        }

        /// <summary>
        /// The transport type of a shipment: its own, else that of its template source document.
        /// </summary>
        private string DruhPrepravyZasilky(Tabulka z, string[] r)
        {
            Tabulka p = Najdi("podklad");
            string[] vzor = p.Radek(z.Bunka(r, "vzor") ?? "");
            return z.Bunka(r, "druh_prepravy") ?? (vzor == null ? null : p.Bunka(vzor, "druh_prepravy"));
        }

        /// <summary>
        /// wms_zasilka_info (zasilka): its state, what its transport type asks when a label is
        /// printed and the label template.
        /// </summary>
        private Tabulka ZasilkaInfo(Beh beh)
        {
            Tabulka z = Trida(TridaZasilka, true);
            Tabulka druhy = Najdi("druh_prepravy");
            string[] otazky = { "wms_dotaz_na_hmotnost", "wms_dotaz_na_hloubku", "wms_dotaz_na_sirku", "wms_dotaz_na_vysku", "wms_dotaz_na_cislo" };
            Tabulka t = new Tabulka("wms_zasilka_info");
            t.PridejSloupec("zasilka", "int");
            t.PridejSloupec("stav_zasilky", "string");
            foreach (string o in otazky)
                t.PridejSloupec(o, "string");
            t.PridejSloupec("sablona", "int");
            string[] r = beh["zasilka"] == null ? null : z.Radek(beh["zasilka"]);
            if (r == null)
                return t;
            string[] druh = druhy.Radek(DruhPrepravyZasilky(z, r) ?? "");
            List<string> bunky = new List<string> { r[0], z.Bunka(r, "stav_zasilky") };
            foreach (string o in otazky)
                bunky.Add(druh == null ? "N" : druhy.Bunka(druh, o));
            bunky.Add(druh == null ? "0" : druhy.Bunka(druh, "sablona") ?? "0");
            t.Radky.Add(bunky.ToArray());
            return t;
        }

        /// <summary>
        /// RUN 22933, RECORD = shipment: its label with the template sablona on the printer tiskarna
        /// becomes a row of tisky; the entered dimensions (USERDATA attributes) are stored on it.
        /// </summary>
        private Tabulka TiskStitku(Beh beh)
        {
            if (beh.Zaznamy.Count == 0)
                throw new ChybaServeru("Tisk štítku bez zásilky.");
            Tabulka z = Trida(TridaZasilka, false);
            string[] r = z.Radek(beh.Zaznamy[0].Value);
            if (r == null)
                throw new ChybaServeru("Zásilka " + beh.Zaznamy[0].Value + " na serveru není.");
            if (string.IsNullOrEmpty(beh["sablona"]) || beh["sablona"] == "0")
                throw new ChybaServeru("Zásilka " + z.Bunka(r, "REFERENCE") + " nemá šablonu štítku.");
            if (string.IsNullOrEmpty(beh["tiskarna"]))
                throw new ChybaServeru("Není zadána tiskárna.");
            foreach (string a in new[] { "hmotnost", "hloubka", "sirka", "vyska", "nazev_subjektu" })
                if (!string.IsNullOrEmpty(beh[a]))
                    Zapis(z, r[0], a, beh[a]);
            Najdi("tisky").PridejRadek(new Dictionary<string, string> {
                { "CLASSID", TridaZasilka }, { "SUBJECTID", r[0] }, { "reportId", beh["sablona"] },
                { "printerName", beh["tiskarna"] }, { "copies", beh["pocet_kopie"] } });
            beh.Vysledne.Add(r[0]);
            return null;
        }

        /// <summary>
        /// zasilky_pro_expedici (expedice, reference): open shipments of the dispatch with that
        /// reference (id, reference, name).
        /// </summary>
        private Tabulka ZasilkyProExpedici(Beh beh)
        {
            Tabulka z = Trida(TridaZasilka, true);
            Tabulka t = new Tabulka("zasilky_pro_expedici");
            foreach (string s in new[] { "id:int", "reference", "nazev", "expedice:int" })
                t.PridejSloupec(s.Split(':')[0], s.Contains(":") ? s.Split(':')[1] : "string");
            foreach (string[] r in z.Radky)
                if (z.Bunka(r, "stav_zasilky") != "30")
                    t.Radky.Add(new[] { r[0], z.Bunka(r, "REFERENCE"), z.Bunka(r, "NAME"), z.Bunka(r, "expedice") });
            return Filtr(t, beh);
        }
    }
}
