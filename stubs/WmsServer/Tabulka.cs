// Part of the ERP server stand-in (WmsServer): one table of its data, read from a file <name>.tsv
// in its data folder. The file is UTF-8 text, one row a line, cells split by a tab; the first line
// names the columns as "name" or "name:type" (type as XmlCommunicator reads it: int, long, decimal,
// double, boolean, dateTime or string, the default). An empty cell is null. Column 0 is the row's id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WmsServer
{
    /// <summary>
    /// A request the server cannot meet; its text goes back to the client in a FAIL answer.
    /// </summary>
    public class ChybaServeru : Exception
    {
        public ChybaServeru(string text) : base(text) { }
    }

    public class Tabulka
    {
        public readonly string Nazev;
        public readonly List<string> Sloupce = new List<string>();
        public readonly List<string> Typy = new List<string>();
        public readonly List<string[]> Radky = new List<string[]>();

        public Tabulka(string nazev)
        {
            Nazev = nazev;
        }

        public static Tabulka Nacti(string soubor)
        {
            string[] radky = File.ReadAllLines(soubor, Encoding.UTF8);
            Tabulka t = new Tabulka(Path.GetFileNameWithoutExtension(soubor));
            foreach (string hlavicka in radky[0].Split('\t'))
            {
                string[] s = hlavicka.Split(':');
                t.PridejSloupec(s[0].Trim(), s.Length > 1 ? s[1].Trim() : "string");
            }
            for (int i = 1; i < radky.Length; i++)
            {
                if (radky[i].Trim().Length == 0)
                    continue;
                string[] bunky = radky[i].Split('\t');
                string[] r = new string[t.Sloupce.Count];
                for (int j = 0; j < r.Length && j < bunky.Length; j++)
                    r[j] = bunky[j].Length == 0 ? null : bunky[j];
                t.Radky.Add(r);
            }
            return t;
        }

        /// <summary>
        /// Index of a column by its name in any case, -1 if there is none.
        /// </summary>
        public int Index(string sloupec)
        {
            return Sloupce.FindIndex(s => string.Equals(s, sloupec, StringComparison.OrdinalIgnoreCase));
        }

        public void PridejSloupec(string nazev, string typ)
        {
            Sloupce.Add(nazev);
            Typy.Add(typ);
            for (int i = 0; i < Radky.Count; i++)
            {
                string[] r = Radky[i];
                Array.Resize(ref r, Sloupce.Count);
                Radky[i] = r;
            }
        }

        public string Bunka(string[] radek, string sloupec)
        {
            int i = Index(sloupec);
            return i < 0 ? null : radek[i];
        }

        /// <summary>
        /// The row whose id (column 0) is id, or null.
        /// </summary>
        public string[] Radek(string id)
        {
            return Radky.Find(r => r[0] == id);
        }

        public string DalsiId()
        {
            int max = 0, v;
            foreach (string[] r in Radky)
                if (int.TryParse(r[0], out v) && v > max)
                    max = v;
            return (max + 1).ToString();
        }

        /// <summary>
        /// Adds a row whose cells are the values named by its columns (names in any case); with no
        /// value for column 0 the row gets the next free id.
        /// </summary>
        public string[] PridejRadek(IDictionary<string, string> hodnoty)
        {
            string[] r = new string[Sloupce.Count];
            foreach (KeyValuePair<string, string> h in hodnoty)
            {
                int i = Index(h.Key);
                if (i >= 0 && !string.IsNullOrEmpty(h.Value))
                    r[i] = h.Value;
            }
            if (r[0] == null)
                r[0] = DalsiId();
            Radky.Add(r);
            return r;
        }

        /// <summary>
        /// The rows in which each column named by a condition equals its value (text compared in
        /// any case, null as empty). Loosely (named queries) a condition naming no column or with
        /// an empty value is skipped; with presne set the first is refused and the second kept.
        /// </summary>
        public Tabulka Vyber(string nazev, IEnumerable<KeyValuePair<string, string>> podminky, bool presne)
        {
            List<KeyValuePair<int, string>> p = new List<KeyValuePair<int, string>>();
            foreach (KeyValuePair<string, string> podminka in podminky)
            {
                int i = Index(podminka.Key);
                if (i < 0 && presne)
                    throw new ChybaServeru("Tabulka " + Nazev + " nemá sloupec " + podminka.Key + ".");
                if (i >= 0 && (presne || !string.IsNullOrEmpty(podminka.Value)))
                    p.Add(new KeyValuePair<int, string>(i, podminka.Value ?? ""));
            }
            Tabulka v = Prazdna(nazev);
            foreach (string[] r in Radky)
                if (p.TrueForAll(x => string.Equals(r[x.Key] ?? "", x.Value, StringComparison.OrdinalIgnoreCase)))
                    v.Radky.Add(r);
            return v;
        }

        /// <summary>
        /// A table with these columns and no rows.
        /// </summary>
        public Tabulka Prazdna(string nazev)
        {
            Tabulka v = new Tabulka(nazev);
            v.Sloupce.AddRange(Sloupce);
            v.Typy.AddRange(Typy);
            return v;
        }
    }
}
