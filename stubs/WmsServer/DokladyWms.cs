// Part of the ERP server stand-in (WmsServer): the WMS document store. A WMS document is a record
// of class 22265 (table trida_22265, kept by INSERTUPDATE/RETRIEVE of Zpravy.cs); its column stav
// holds its state: R in progress (set when it is stored without one), H realized, S cancelled.
// Computed from the stored documents and the data tables: the named queries rozpracovano_view
// (the in-progress documents), klik_rozpracovano (a document's function from create_menu),
// wms_ukoly (tasks not yet taken over), vydejove_pozice (issue positions of vydejove_pozice, with
// kontrola=A only those that no in-progress document targets), vyber_skladu2 (warehouses but the
// current one), podklad (source documents of podklad: trida -1 any class, vzor = only those of the
// template's customer and transport type); RUN PrevzetiUkolu makes a task a WMS document of its
// function. A stored document or shipment (class 22351) gets its reference, state and the
// references of the subjects it names.
using System;
using System.Collections.Generic;

namespace WmsServer
{
    public partial class Server
    {
        public const string TridaDokladWms = "22265";
        public const string TridaZasilka = "22351";

        /// <summary>
        /// For each id column of a WMS document: its reference column and the tables that may name
        /// the subject (id in column 0, a column reference).
        /// </summary>
        private static readonly string[][] _ReferenceDokladu = {
            new[] { "sklad", "sklad_refer", "select_skladu" },
            new[] { "sklad2", "sklad2_refer", "select_skladu" },
            new[] { "umisteni1", "umisteni1_refer", "pozice", "vydejove_pozice" },
            new[] { "umisteni2", "umisteni2_refer", "pozice", "vydejove_pozice" },
            new[] { "podklad", "podklad_refer", "podklad", "trida_" + TridaDokladWms },
            new[] { "zdroj", "zdroj_refer", "zbozi" },
            new[] { "druh_prepravy", "druh_prepravy_refer", "druh_prepravy" },
            new[] { "expedice", "expedice_podklad", "wms_expedice" },
            new[] { "utvar", "utvar_refer", "utvar" },
            new[] { "nakladovy_okruh", "nakladovy_okruh_refer", "nakladovy_okruh" },
            new[] { "zakazka", "zakazka_refer", "zakazka" },
        };

        private void RegistrujDokladyWms()
        {
            Dotazy["rozpracovano_view"] = Rozpracovano;
            Dotazy["klik_rozpracovano"] = KlikRozpracovano;
            Dotazy["wms_ukoly"] = Ukoly;
            Dotazy["vydejove_pozice"] = VydejovePozice;
            Dotazy["vyber_skladu2"] = Sklady2;
            Dotazy["podklad"] = Podklady;
            Funkce["PrevzetiUkolu"] = PrevzetiUkolu;
        }

        /// <summary>
        /// Sets the state of a stored WMS document (R, H or S).
        /// </summary>
        public void NastavStavDokladuWms(string doklad, string stav)
        {
            Tabulka d = Trida(TridaDokladWms, false);
            if (d.Radek(doklad) == null)
                throw new ChybaServeru("Doklad WMS " + doklad + " na serveru není.");
            Zapis(d, doklad, "stav", stav);
        }

        /// <summary>
        /// After INSERTUPDATE stores record id of class trida (Zpravy.cs).
        /// </summary>
        private void PoZapisu(string trida, string id)
        {
            if (trida == TridaDokladWms)
                ZapsanDoklad(Trida(trida, false), id);
            else if (trida == TridaZasilka)
                ZapsanaZasilka(Trida(trida, false), id);
        }

        /// <summary>
        /// After a WMS document is stored: state R and a reference when it has none, and the
        /// references of the subjects it names as the data tables give them.
        /// </summary>
        private void ZapsanDoklad(Tabulka d, string id)
        {
            if (d.Bunka(d.Radek(id), "stav") == null)
                Zapis(d, id, "stav", "R");
            if (d.Bunka(d.Radek(id), "REFERENCE") == null)
                Zapis(d, id, "REFERENCE", "WD-" + id);
            foreach (string[] x in _ReferenceDokladu)
            {
                for (int i = 2; i < x.Length; i++)
                {
                    string reference = ReferenceV(x[i], d.Bunka(d.Radek(id), x[0]));
                    if (reference != null)
                    {
                        Zapis(d, id, x[1], reference);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// After a shipment is stored: an open state (10) and a reference when it has none.
        /// </summary>
        private void ZapsanaZasilka(Tabulka z, string id)
        {
            if (z.Bunka(z.Radek(id), "stav_zasilky") == null)
                Zapis(z, id, "stav_zasilky", "10");
            if (z.Bunka(z.Radek(id), "REFERENCE") == null)
                Zapis(z, id, "REFERENCE", "Z-" + id);
        }

        /// <summary>
        /// The reference of a related subject: of a record of its class, else of a source document.
        /// </summary>
        private string ReferenceSubjektu(string trida, string id)
        {
            Tabulka t;
            if (!string.IsNullOrEmpty(trida) && Tabulky.TryGetValue("trida_" + trida, out t) && t.Radek(id) != null)
                return t.Bunka(t.Radek(id), "REFERENCE");
            return ReferenceV("podklad", id);
        }

        /// <summary>
        /// The reference of row id in the table, or null when either is missing.
        /// </summary>
        private string ReferenceV(string tabulka, string id)
        {
            Tabulka t;
            if (id == null || !Tabulky.TryGetValue(tabulka, out t))
                return null;
            string[] r = t.Radek(id);
            return r == null ? null : t.Bunka(r, "reference");
        }

        /// <summary>
        /// Sets a cell of row id, adding the column when the table has none.
        /// </summary>
        private static void Zapis(Tabulka t, string id, string sloupec, string hodnota)
        {
            if (t.Index(sloupec) < 0)
                t.PridejSloupec(sloupec, "string");
            t.Radek(id)[t.Index(sloupec)] = hodnota;
        }

        /// <summary>
        /// The rows of a computed table in which each parameter naming a column equals it (as the
        /// named query of a table file).
        /// </summary>
        private static Tabulka Filtr(Tabulka t, Beh beh)
        {
            Dictionary<string, string> p = new Dictionary<string, string>(beh.Parametry, StringComparer.OrdinalIgnoreCase);
            p.Remove("code");
            return t.Vyber(t.Nazev, p, false);
        }

        /// <summary>
        /// An empty table of the columns "name" or "name:type".
        /// </summary>
        private static Tabulka NovaTabulka(string nazev, params string[] sloupce)
        {
            Tabulka t = new Tabulka(nazev);
            foreach (string s in sloupce)
                t.PridejSloupec(s.Split(':')[0], s.Contains(":") ? s.Split(':')[1] : "string");
            return t;
        }

        private List<string[]> Rozpracovane()
        {
            Tabulka d;
            if (!Tabulky.TryGetValue("trida_" + TridaDokladWms, out d))
                return new List<string[]>();
            return d.Radky.FindAll(r => d.Bunka(r, "stav") == "R");
        }

        /// <summary>
        /// The row of create_menu for a function number, or null.
        /// </summary>
        private string[] FunkceMenu(string funkce)
        {
            Tabulka m = Najdi("create_menu");
            return funkce == null ? null : m.Radky.Find(r => m.Bunka(r, "funkce") == funkce);
        }

        private Tabulka Rozpracovano(Beh beh)
        {
            Tabulka v = NovaTabulka("rozpracovano_view", "wms_doklad:int", "reference", "funkce_nazev", "podklad_refer", "funkce:int",
                "standardni_funkce:int", "sklad:int", "userid:int", "umisteni1:int", "podklad:int");
            Tabulka d = Najdi("trida_" + TridaDokladWms);
            Tabulka m = Najdi("create_menu");
            foreach (string[] r in Rozpracovane())
            {
                string[] f = FunkceMenu(d.Bunka(r, "funkce"));
                v.Radky.Add(new[] { r[0], d.Bunka(r, "REFERENCE"), f == null ? null : m.Bunka(f, "funkce_nazev"),
                    d.Bunka(r, "podklad_refer"), d.Bunka(r, "funkce"), f == null ? null : m.Bunka(f, "standardni_funkce"),
                    d.Bunka(r, "sklad"), d.Bunka(r, "uzivatel"), d.Bunka(r, "umisteni1"), d.Bunka(r, "podklad") });
            }
            return Filtr(v, beh);
        }

        /// <summary>
        /// The function of a stored WMS document: funkce, standardni_funkce, funkce_nazev (none if
        /// create_menu does not name it).
        /// </summary>
        private Tabulka KlikRozpracovano(Beh beh)
        {
            Tabulka m = Najdi("create_menu");
            Tabulka v = NovaTabulka("klik_rozpracovano", "wms_doklad:int", "funkce:int", "standardni_funkce:int", "funkce_nazev");
            Tabulka d = Trida(TridaDokladWms, false);
            string[] r = d.Radek(beh["wms_doklad"]);
            if (r == null)
                throw new ChybaServeru("Doklad WMS " + beh["wms_doklad"] + " na serveru není.");
            string[] f = FunkceMenu(d.Bunka(r, "funkce"));
            if (f != null)
                v.Radky.Add(new[] { r[0], m.Bunka(f, "funkce"), m.Bunka(f, "standardni_funkce"), m.Bunka(f, "funkce_nazev") });
            return v;
        }

        /// <summary>
        /// The tasks of wms_ukoly that no WMS document was made from.
        /// </summary>
        private Tabulka NeprevzateUkoly()
        {
            Tabulka u = Najdi("wms_ukoly");
            Tabulka v = u.Prazdna("wms_ukoly");
            Tabulka d;
            Tabulky.TryGetValue("trida_" + TridaDokladWms, out d);
            foreach (string[] r in u.Radky)
                if (d == null || !d.Radky.Exists(x => d.Bunka(x, "ukol") == r[0]))
                    v.Radky.Add(r);
            return v;
        }

        private Tabulka Ukoly(Beh beh)
        {
            return Filtr(NeprevzateUkoly(), beh);
        }

        /// <summary>
        /// RUN PrevzetiUkolu, RECORD = the task, operator, sklad: a new in-progress WMS document of
        /// the task's function, source document and warehouse for the operator.
        /// </summary>
        private Tabulka PrevzetiUkolu(Beh beh)
        {
            if (beh.Zaznamy.Count == 0)
                throw new ChybaServeru("Převzetí úkolu bez úkolu.");
            string ukol = beh.Zaznamy[0].Value;
            Tabulka u = Najdi("wms_ukoly");
            string[] r = u.Radek(ukol);
            if (r == null)
                throw new ChybaServeru("Úkol " + ukol + " na serveru není.");
            if (NeprevzateUkoly().Radek(ukol) == null)
                throw new ChybaServeru("Úkol " + u.Bunka(r, "reference") + " už byl převzat.");
            if (string.IsNullOrEmpty(beh["operator"]))
                throw new ChybaServeru("Chybí parametr operator.");
            Tabulka d = Trida(TridaDokladWms, true);
            Dictionary<string, string> h = new Dictionary<string, string> {
                { "funkce", u.Bunka(r, "funkce") }, { "sklad", u.Bunka(r, "sklad") ?? beh["sklad"] },
                { "podklad", u.Bunka(r, "podklad") }, { "uzivatel", beh["operator"] }, { "ukol", ukol } };
            foreach (string sloupec in h.Keys)
                if (d.Index(sloupec) < 0)
                    d.PridejSloupec(sloupec, "string");
            string doklad = d.PridejRadek(h)[0];
            ZapsanDoklad(d, doklad);
            beh.Vysledne.Add(doklad);
            return null;
        }

        /// <summary>
        /// Issue positions of the warehouse; with kontrola=A without those that an in-progress
        /// document already targets (umisteni2).
        /// </summary>
        private Tabulka VydejovePozice(Beh beh)
        {
            Tabulka p = Najdi("vydejove_pozice");
            Tabulka v = p.Prazdna("vydejove_pozice");
            List<string> obsazene = new List<string>();
            if (beh["kontrola"] == "A")
            {
                Tabulka d = Najdi("trida_" + TridaDokladWms);
                foreach (string[] r in Rozpracovane())
                    obsazene.Add(d.Bunka(r, "umisteni2"));
            }
            foreach (string[] r in p.Radky)
                if (!obsazene.Contains(r[0]))
                    v.Radky.Add(r);
            return Filtr(v, beh);
        }

        /// <summary>
        /// The warehouses of select_skladu, each once, but the current one (sklad).
        /// </summary>
        private Tabulka Sklady2(Beh beh)
        {
            Tabulka s = Najdi("select_skladu");
            Tabulka v = NovaTabulka("vyber_skladu2", "id:int", "reference", "nazev");
            foreach (string[] r in s.Radky)
                if (r[0] != beh["sklad"] && v.Radek(r[0]) == null)
                    v.Radky.Add(new[] { r[0], s.Bunka(r, "reference"), s.Bunka(r, "nazev") });
            return v;
        }

        /// <summary>
        /// Source documents of podklad: of class trida (-1 or none: any), and with vzor (a template
        /// document, 0: none) only those of the template's customer and transport type.
        /// </summary>
        private Tabulka Podklady(Beh beh)
        {
            Tabulka p = Najdi("podklad");
            Dictionary<string, string> podminky = new Dictionary<string, string>(beh.Parametry, StringComparer.OrdinalIgnoreCase);
            podminky.Remove("code");
            if (podminky.ContainsKey("trida") && podminky["trida"] == "-1")
                podminky.Remove("trida");
            string vzor;
            if (podminky.TryGetValue("vzor", out vzor) && vzor != "0")
            {
                string[] r = p.Radek(vzor);
                if (r == null)
                    throw new ChybaServeru("Vzorový doklad " + vzor + " na serveru není.");
                podminky["odberatel"] = p.Bunka(r, "odberatel");
                podminky["druh_prepravy"] = p.Bunka(r, "druh_prepravy");
            }
            podminky.Remove("vzor");
            return p.Vyber("podklad", podminky, false);
        }
    }
}
