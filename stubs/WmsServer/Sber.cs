// Part of the ERP server stand-in (WmsServer): the items that the collecting functions (FSber) save
// into a WMS document, and what remains of the document's source documents. An item is a record
// of class 22266 (table trida_22266: wms_doklad, typ, zbozi, mnozstvi and the entry fields). The
// lines of a source document are the rows of polozky_podkladu (podklad, zbozi, mnozstvi, ...); a
// source document that is a WMS document (a loan being returned) has its items as lines.
// Named queries: wms_rozdil and <standard function>_2 (Rozdíl tab): the open lines of the
// document's source documents (podklad and the relations podkladove_doklady) with vydano / zbyva
// after the items of every WMS document on them that is not cancelled (S), but bez_polozky;
// zbozi / polozka filter; <standard function>_1 (Nasnímané tab): the items of the document
// (FunkceWms.cs); polozka_wms: one item; je_vydano and je_vydano_vracenka: 1 when nothing remains,
// else 0; zapujcky: realized loans (function 22020).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace WmsServer
{
    public partial class Server
    {
        private static readonly string[] _FunkceSberu = { "22002", "22007", "22020", "22023", "22027", "22030" };

        private void RegistrujSber()
        {
            Dotazy["wms_rozdil"] = Rozdil;
            Dotazy["polozka_wms"] = PolozkaWms;
            Dotazy["je_vydano"] = JeVydano;
            Dotazy["je_vydano_vracenka"] = JeVydano;
            Dotazy["zapujcky"] = Zapujcky;
            foreach (string f in _FunkceSberu)
            {
                Dotazy[f + "_1"] = beh => PolozkyDokladu(beh["wms_doklad"]);
                Dotazy[f + "_2"] = Rozdil;
            }
        }

        private Tabulka Polozky()
        {
            return Trida(TridaPolozkaWms, true);
        }

        private static decimal Mnozstvi(string s)
        {
            decimal d;
            return decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? d : 0m;
        }

        /// <summary>
        /// One item (polozka) with all its stored fields.
        /// </summary>
        private Tabulka PolozkaWms(Beh beh)
        {
            Tabulka p = Polozky();
            Tabulka v = p.Prazdna("polozka_wms");
            string[] r = p.Radek(beh["polozka"]);
            if (r != null)
                v.Radky.Add(r);
            return v;
        }

        /// <summary>
        /// Source documents of a WMS document: its podklad and its relations podkladove_doklady.
        /// </summary>
        private List<string> PodkladyDokladu(string doklad)
        {
            List<string> podklady = new List<string>();
            Tabulka d = Trida(TridaDokladWms, false);
            string[] r = d.Radek(doklad);
            if (r == null)
                throw new ChybaServeru("Doklad WMS " + doklad + " na serveru není.");
            if (d.Bunka(r, "podklad") != null)
                podklady.Add(d.Bunka(r, "podklad"));
            Tabulka vztahy = Najdi("vztahy");
            foreach (string[] v in vztahy.Radky)
                if (vztahy.Bunka(v, "trida") == TridaDokladWms && vztahy.Bunka(v, "subjekt") == doklad
                    && vztahy.Bunka(v, "relname") == "podkladove_doklady" && !podklady.Contains(vztahy.Bunka(v, "subjekt2")))
                    podklady.Add(vztahy.Bunka(v, "subjekt2"));
            return podklady;
        }

        /// <summary>
        /// The open lines of the document's source documents: each line's quantity less what the
        /// items of its goods cover, lines taken in order; the items of every WMS document not
        /// cancelled (S) that has one of these source documents count.
        /// </summary>
        private Tabulka Rozdil(Beh beh)
        {
            string doklad = beh["wms_doklad"];
            Tabulka v = new Tabulka(beh["code"]);
            foreach (string s in new[] { "polozka:int", "podklad:int", "zbozi:int", "zbozi_refer", "nazev", "mnozstvi:decimal",
                "vydano:decimal", "zbyva:decimal", "mj", "umisteni1:int", "umisteni1_refer" })
                v.PridejSloupec(s.Split(':')[0], s.Contains(":") ? s.Split(':')[1] : "string");
            if (string.IsNullOrEmpty(doklad))
                return v;

            Tabulka p = Polozky();
            Tabulka d = Trida(TridaDokladWms, false);
            List<string> podklady = PodkladyDokladu(doklad), doklady = new List<string>();
            foreach (string[] r in d.Radky)
                if (d.Bunka(r, "stav") != "S" && PodkladyDokladu(r[0]).Exists(podklady.Contains))
                    doklady.Add(r[0]);
            Dictionary<string, decimal> vydano = new Dictionary<string, decimal>();
            foreach (string[] r in p.Radky)
                if (doklady.Contains(p.Bunka(r, "wms_doklad")) && r[0] != beh["bez_polozky"] && p.Bunka(r, "zbozi") != null)
                {
                    decimal m;
                    vydano.TryGetValue(p.Bunka(r, "zbozi"), out m);
                    vydano[p.Bunka(r, "zbozi")] = m + Mnozstvi(p.Bunka(r, "mnozstvi"));
                }

            Tabulka radky = Najdi("polozky_podkladu");
            Tabulka zbozi = Najdi("zbozi");
            foreach (string podklad in podklady)
            {
                List<string[]> linky = radky.Radky.FindAll(r => radky.Bunka(r, "podklad") == podklad);
                Tabulka zdroj = radky;
                if (linky.Count == 0 && d.Radek(podklad) != null)
                {
                    zdroj = p;
                    linky = p.Radky.FindAll(r => p.Bunka(r, "wms_doklad") == podklad);
                }
                foreach (string[] l in linky)
                {
                    string z = zdroj.Bunka(l, "zbozi");
                    decimal mnozstvi = Mnozstvi(zdroj.Bunka(l, "mnozstvi")), pokryto;
                    vydano.TryGetValue(z ?? "", out pokryto);
                    pokryto = Math.Min(pokryto, mnozstvi);
                    if (z != null)
                        vydano[z] = (vydano.ContainsKey(z) ? vydano[z] : 0m) - pokryto;
                    string[] zr = zbozi.Radek(z);
                    if (mnozstvi - pokryto <= 0
                        || (beh["zbozi"] != null && beh["zbozi"] != z) || (beh["polozka"] != null && beh["polozka"] != l[0]))
                        continue;
                    string pozice = zdroj.Bunka(l, "umisteni1");
                    v.Radky.Add(new[] { l[0], podklad, z, zr == null ? null : zbozi.Bunka(zr, "reference"),
                        zr == null ? null : zbozi.Bunka(zr, "nazev"), Cislo(mnozstvi), Cislo(pokryto), Cislo(mnozstvi - pokryto),
                        zr == null ? null : zbozi.Bunka(zr, "mj"), pozice, ReferenceV("pozice", pozice) });
                }
            }
            return v;
        }

        private Tabulka JeVydano(Beh beh)
        {
            Tabulka v = new Tabulka(beh["code"]);
            v.PridejSloupec("je_vydano", "int");
            v.Radky.Add(new[] { Rozdil(beh).Radky.Count == 0 ? "1" : "0" });
            return v;
        }

        /// <summary>
        /// Realized loans: WMS documents in state H of a function whose standard function is 22020.
        /// </summary>
        private Tabulka Zapujcky(Beh beh)
        {
            Tabulka v = new Tabulka("zapujcky");
            foreach (string s in new[] { "id:int", "reference", "podklad_refer", "sklad:int" })
                v.PridejSloupec(s.Split(':')[0], s.Contains(":") ? s.Split(':')[1] : "string");
            Tabulka d = Trida(TridaDokladWms, false);
            Tabulka m = Najdi("create_menu");
            foreach (string[] r in d.Radky)
            {
                string[] f = FunkceMenu(d.Bunka(r, "funkce"));
                if (d.Bunka(r, "stav") == "H" && f != null && m.Bunka(f, "standardni_funkce") == "22020")
                    v.Radky.Add(new[] { r[0], d.Bunka(r, "REFERENCE"), d.Bunka(r, "podklad_refer"), d.Bunka(r, "sklad") });
            }
            return v;
        }
    }
}
