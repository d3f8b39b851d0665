// Part of the ERP server stand-in (WmsServer): ServiceGate.ProcessXml, the messages that
// XmlCommunicator writes (RUN, BROWSE, QUERYSELECT, RETRIEVE, NEW, INSERTUPDATE, DELETE, PRINT), each
// answered as XmlCommunicator's XmlResult, BrowseResponse, NInstance and MyXmlReader read it, or
// with STATE="FAIL" and the text in DETAIL@errorMessage. The records of class c are the rows of
// table trida_<c> (column 0 SUBJECTID), their relations the rows of vztahy; PRINT adds a row to tisky.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace WmsServer
{
    public partial class Server
    {
        private const string RelaceNeni = "ERROR: ServerToClientData is null. Session is not defined on server.";

        private static readonly Regex _Select = new Regex(@"^\s*select\s+(?<s>\*|\w+(\s*,\s*\w+)*)\s+from\s+(?<t>\w+)" +
            @"(\s+where\s+(?<c>\w+)\s*=\s*(?:'(?<v>(?:[^']|'')*)'|(?<v>[-\w.]+))(\s+and\s+(?<c>\w+)\s*=\s*(?:'(?<v>(?:[^']|'')*)'|(?<v>[-\w.]+)))*)?\s*$",
            RegexOptions.IgnoreCase);

        private string ProcessXml(string token, string xml)
        {
            XmlDocument d = new XmlDocument();
            XmlElement koren = d.CreateElement("RESULT");
            try
            {
                if (!_Relace.ContainsKey(token ?? ""))
                    throw new ChybaServeru(RelaceNeni);
                XmlDocument dotaz = new XmlDocument();
                dotaz.XmlResolver = null;
                dotaz.LoadXml(xml);
                XmlElement p = dotaz.DocumentElement;
                // RUNRESULT: XmlResult then takes only RESULTEDRECORDS as the resulting records.
                koren = d.CreateElement(p.Name == "RUN" ? "RUNRESULT" : p.Name + "RESULT");
                koren.SetAttribute("STATE", "SUCCESS");
                if (Deti(p, "FILTER").Count > 0)
                    throw new ChybaServeru("Filtr (FILTER) tento server nezpracuje.");
                switch (p.Name)
                {
                    case "RUN": Run(p, koren); break;
                    case "BROWSE": Browse(p, koren); break;
                    case "QUERYSELECT": return QuerySelect(p.GetAttribute("RESULTTYPE"), p.GetAttribute("SELECT"));
                    case "RETRIEVE":
                        if (Deti(p, "RECORD").Count == 0)
                            throw new ChybaServeru("RETRIEVE bez záznamu.");
                        foreach (XmlElement r in Deti(p, "RECORD"))
                            Retrieve(r, koren);
                        break;
                    case "NEW": New(p, koren); break;
                    case "INSERTUPDATE": InsertUpdate(p, koren); break;
                    case "DELETE": Delete(p, koren); break;
                    case "PRINT": Print(p, koren); break;
                    default: throw new ChybaServeru("Zprávu " + p.Name + " tento server nezná.");
                }
            }
            catch (Exception ex)
            {
                koren.RemoveAll();
                koren.SetAttribute("STATE", "FAIL");
                XmlElement detail = Pridej(koren, "DETAIL");
                detail.SetAttribute("LEVEL", ex is ChybaServeru ? "APPLICATION" : "SYSTEM");
                detail.SetAttribute("errorMessage", ex.Message);
            }
            d.AppendChild(koren);
            return d.OuterXml;
        }

        /// <summary>
        /// RUN: the handler of Funkce under FUNCTIONNAME, else under FUNCTIONID (Funkce.cs); its
        /// table goes to OUTPUTPARAMS, the ids it names to RESULTEDRECORDS.
        /// </summary>
        private void Run(XmlElement p, XmlElement koren)
        {
            string klic = p.GetAttribute("FUNCTIONNAME");
            if (klic == "")
                klic = p.GetAttribute("FUNCTIONID");
            Obsluha f;
            if (!Funkce.TryGetValue(klic, out f))
                throw new ChybaServeru("Funkce " + klic + " na serveru není.");
            Beh beh = new Beh(this, p);
            Tabulka t = f(beh);
            if (beh.Vysledne.Count > 0)
            {
                XmlElement vysledne = Pridej(koren, "RESULTEDRECORDS");
                foreach (string id in beh.Vysledne)
                    Pridej(vysledne, "RECORD").SetAttribute("SUBJECTID", id);
            }
            if (t != null)
                Datastore(Pridej(koren, "OUTPUTPARAMS"), t, false);
        }

        /// <summary>
        /// BROWSE: the view of prehledy.tsv (slozka, typ, cislo) names its table; rowFilter items
        /// (compareCondition Equal, likeCondition StartsWith) pick rows, bounds cut them.
        /// </summary>
        private void Browse(XmlElement p, XmlElement koren)
        {
            XmlElement id = p["browseId"];
            if (id == null)
                throw new ChybaServeru("BROWSE bez browseId tento server nezpracuje.");
            if (p["sortOrder"] != null)
                throw new ChybaServeru("Řazení přehledu (sortOrder) tento server neumí.");
            Tabulka prehledy = Najdi("prehledy");
            Tabulka def = prehledy.Vyber("prehledy", new Dictionary<string, string> {
                { "slozka", p.GetAttribute("folderId") }, { "typ", id.GetAttribute("type") }, { "cislo", id.GetAttribute("number") } }, true);
            if (def.Radky.Count == 0)
                throw new ChybaServeru("Přehled " + id.GetAttribute("type") + " " + id.GetAttribute("number") + " ve složce " + p.GetAttribute("folderId") + " na serveru není.");
            string[] d = def.Radky[0];
            Tabulka t = Najdi(def.Bunka(d, "tabulka"));

            List<Predicate<string[]>> filtr = new List<Predicate<string[]>>();
            foreach (XmlElement item in p.SelectNodes("rowFilter/items/item"))
            {
                string sloupec = ((XmlElement)item.SelectSingleNode("column")).GetAttribute("name");
                int i = t.Index(sloupec);
                if (i < 0)
                    throw new ChybaServeru("Přehled nemá sloupec " + sloupec + ".");
                XmlElement c = (XmlElement)item.SelectSingleNode("compareCondition|likeCondition");
                string op = c.Name + " " + c.GetAttribute("operator");
                string v = c.SelectSingleNode("valueToCompare|value").InnerText;
                if (op == "compareCondition Equal")
                    filtr.Add(r => string.Equals(r[i] ?? "", v, StringComparison.OrdinalIgnoreCase));
                else if (op == "likeCondition StartsWith")
                    filtr.Add(r => (r[i] ?? "").StartsWith(v, StringComparison.OrdinalIgnoreCase));
                else
                    throw new ChybaServeru("Podmínku " + op + " tento server nezná.");
            }
            List<string[]> vse = t.Radky.FindAll(r => filtr.TrueForAll(f => f(r)));
            // bounds: 1-based, inclusive; upper 0 (user default) or -1 (unbounded) gives every row
            XmlElement bounds = p["bounds"];
            int od = bounds == null ? 1 : Math.Max(1, int.Parse(bounds.GetAttribute("lower")));
            int po = bounds == null ? 0 : int.Parse(bounds.GetAttribute("upper"));
            if (po <= 0 || po > vse.Count)
                po = vse.Count;
            Tabulka vyber = t.Prazdna(t.Nazev);
            for (int i = od - 1; i < po; i++)
                vyber.Radky.Add(vse[i]);

            XmlElement b = Pridej(koren, "browse");
            b.SetAttribute("id", def.Bunka(d, "cislo"));
            b.SetAttribute("folderId", def.Bunka(d, "slozka"));
            b.SetAttribute("classId", def.Bunka(d, "trida") ?? "");
            b.SetAttribute("name", def.Bunka(d, "nazev") ?? "");
            if (p.GetAttribute("includeTotalRowCount") == "true")
            {
                XmlElement ri = Pridej(b, "rowsInfo");
                ri.SetAttribute("totalIndexCount", vse.Count.ToString());
                XmlElement range = Pridej(Pridej(Pridej(ri, "rowInfoIncidence"), "ranges"), "range");
                range.SetAttribute("lowerBound", od.ToString());
                range.SetAttribute("upperBound", po.ToString());
            }
            if (p.GetAttribute("includeColumnInfo") == "true")
            {
                XmlElement ci = Pridej(b, "columnsInfo");
                foreach (string s in t.Sloupce)
                {
                    XmlElement c = Pridej(ci, "column");
                    c.SetAttribute("name", XmlConvert.EncodeLocalName(s));
                    c.SetAttribute("headerText", s);
                    c.SetAttribute("visible", "true");
                }
            }
            Datastore(Pridej(b, "data"), vyber, true);
        }

        /// <summary>
        /// QUERYSELECT: SELECT * or columns FROM a table [WHERE column = value [AND ...]], answered
        /// as DataSet.WriteXml with its schema, table Table1 (what MyXmlReader reads).
        /// </summary>
        private string QuerySelect(string typ, string select)
        {
            if (typ != "DATASET")
                throw new ChybaServeru("QUERYSELECT s RESULTTYPE " + typ + " tento server neumí.");
            Match m = _Select.Match(select);
            if (!m.Success)
                throw new ChybaServeru("Dotaz \"" + select + "\" tento server neumí (jen SELECT sloupce FROM tabulka [WHERE sloupec = hodnota [AND ...]]).");
            List<KeyValuePair<string, string>> podminky = new List<KeyValuePair<string, string>>();
            for (int k = 0; k < m.Groups["c"].Captures.Count; k++)
                podminky.Add(new KeyValuePair<string, string>(m.Groups["c"].Captures[k].Value, m.Groups["v"].Captures[k].Value.Replace("''", "'")));
            Tabulka t = Najdi(m.Groups["t"].Value).Vyber("Table1", podminky, true);

            List<int> sloupce = new List<int>();
            foreach (string s in m.Groups["s"].Value.Split(','))
            {
                if (s.Trim() == "*")
                    for (int i = 0; i < t.Sloupce.Count; i++)
                        sloupce.Add(i);
                else if (t.Index(s.Trim()) < 0)
                    throw new ChybaServeru("Tabulka " + m.Groups["t"].Value + " nemá sloupec " + s.Trim() + ".");
                else
                    sloupce.Add(t.Index(s.Trim()));
            }
            DataTable dt = new DataTable("Table1");
            foreach (int i in sloupce)
                dt.Columns.Add(t.Sloupce[i], Typ(t.Typy[i])).ExtendedProperties["AllowDBNullFromDB"] = "True";
            foreach (string[] r in t.Radky)
            {
                DataRow dr = dt.NewRow();
                for (int k = 0; k < sloupce.Count; k++)
                    if (r[sloupce[k]] != null)
                        dr[k] = Convert.ChangeType(r[sloupce[k]], dt.Columns[k].DataType, CultureInfo.InvariantCulture);
                dt.Rows.Add(dr);
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            StringWriter sw = new StringWriter();
            ds.WriteXml(sw, XmlWriteMode.WriteSchema);
            return sw.ToString();
        }

        private void Retrieve(XmlElement zaznam, XmlElement koren)
        {
            string trida = zaznam.GetAttribute("CLASSID"), id = zaznam.GetAttribute("SUBJECTID");
            Tabulka t = Trida(trida, false);
            string[] r = t.Radek(id);
            if (r == null)
                throw new ChybaServeru("Záznam " + id + " třídy " + trida + " na serveru není.");
            XmlElement z = Pridej(koren, "RECORD");
            z.SetAttribute("CLASSID", trida);
            for (int i = 0; i < t.Sloupce.Count; i++)
                if (r[i] != null)
                    z.SetAttribute(i == 0 ? "SUBJECTID" : t.Sloupce[i], r[i]);

            Tabulka vztahy = Najdi("vztahy");
            Dictionary<string, XmlElement> skupiny = new Dictionary<string, XmlElement>();
            foreach (string[] v in vztahy.Vyber("vztahy", new Dictionary<string, string> { { "trida", trida }, { "subjekt", id } }, true).Radky)
            {
                string relid = vztahy.Bunka(v, "relid"), relname = vztahy.Bunka(v, "relname"), orientace = vztahy.Bunka(v, "orientace");
                string klic = relid + "|" + relname + "|" + orientace;
                XmlElement rel;
                if (!skupiny.TryGetValue(klic, out rel))
                {
                    rel = skupiny[klic] = Pridej(z, "RELATION");
                    if (relid != null) rel.SetAttribute("RELID", relid);
                    if (relname != null) rel.SetAttribute("RELNAME", relname);
                    if (orientace != null) rel.SetAttribute("ORIENTATION", orientace);
                }
                XmlElement c = Pridej(rel, "RECORD");
                foreach (string[] a in new[] { new[] { "CLASSID", vztahy.Bunka(v, "trida2") }, new[] { "SUBJECTID", vztahy.Bunka(v, "subjekt2") },
                    new[] { "REFERENCE", ReferenceSubjektu(vztahy.Bunka(v, "trida2"), vztahy.Bunka(v, "subjekt2")) } })
                    if (a[1] != null) c.SetAttribute(a[0], a[1]);
            }
        }

        /// <summary>
        /// NEW: the empty record of the class, SUBJECTID 0, with every field the class keeps.
        /// </summary>
        private void New(XmlElement p, XmlElement koren)
        {
            Tabulka t = Trida(p.GetAttribute("CLASSID"), true);
            XmlElement z = Pridej(koren, "RECORD");
            z.SetAttribute("CLASSID", p.GetAttribute("CLASSID"));
            if (p.GetAttribute("FOLDERID") != "")
                z.SetAttribute("FOLDERID", p.GetAttribute("FOLDERID"));
            z.SetAttribute("SUBJECTID", "0");
            for (int i = 1; i < t.Sloupce.Count; i++)
                if (!z.HasAttribute(t.Sloupce[i]) && t.Sloupce[i] != "FOLDERID")
                    z.SetAttribute(t.Sloupce[i], "");
        }

        /// <summary>
        /// INSERTUPDATE: each RECORD, its fields as attributes (NInstance) or ATTRIBUTE children
        /// (Record; FOLDERID names its folder, not a field); without SUBJECTID (or 0) it gets the
        /// next id of its class. A RELATION replaces the record's relations of that kind.
        /// </summary>
        private void InsertUpdate(XmlElement p, XmlElement koren)
        {
            XmlElement vysledne = Pridej(koren, "RESULTEDRECORDS");
            foreach (XmlElement zaznam in Deti(p, "RECORD"))
            {
                string trida = zaznam.GetAttribute("CLASSID"), id = zaznam.GetAttribute("SUBJECTID");
                if (Deti(zaznam, "SLAVES").Count > 0 || zaznam.HasAttribute("keyAttributes"))
                    throw new ChybaServeru("Položky (SLAVES) ani keyAttributes tento server neukládá.");
                Tabulka t = Trida(trida, true);
                Dictionary<string, string> pole = Atributy(zaznam);
                pole.Remove("CLASSID");
                pole.Remove("SUBJECTID");
                pole.Remove("FOLDERID");
                foreach (XmlElement a in Deti(zaznam, "ATTRIBUTE"))
                    pole[a.GetAttribute("name")] = a.InnerText;
                foreach (string nazev in pole.Keys)
                    if (t.Index(nazev) < 0)
                        t.PridejSloupec(nazev, "string");
                string[] r = id == "" || id == "0" ? t.PridejRadek(new Dictionary<string, string>()) : t.Radek(id);
                if (r == null)
                    throw new ChybaServeru("Záznam " + id + " třídy " + trida + " na serveru není.");
                foreach (KeyValuePair<string, string> h in pole)
                    r[t.Index(h.Key)] = h.Value == "" ? null : h.Value;
                foreach (XmlElement relace in Deti(zaznam, "RELATION"))
                    UlozRelaci(trida, r[0], relace);
                PoZapisu(trida, r[0]);
                XmlElement v = Pridej(vysledne, "RECORD");
                v.SetAttribute("CLASSID", trida);
                v.SetAttribute("SUBJECTID", r[0]);
            }
        }

        private void UlozRelaci(string trida, string id, XmlElement relace)
        {
            if (relace.GetAttribute("action") != "" && relace.GetAttribute("action") != "replace")
                throw new ChybaServeru("Akci vztahu " + relace.GetAttribute("action") + " tento server nezná.");
            Tabulka vztahy = Najdi("vztahy");
            Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
                { "trida", trida }, { "subjekt", id }, { "relid", relace.GetAttribute("RELID") },
                { "relname", relace.GetAttribute("RELNAME") }, { "orientace", relace.GetAttribute("ORIENTATION") } };
            List<string[]> stare = vztahy.Vyber("", h, true).Radky;
            vztahy.Radky.RemoveAll(stare.Contains);
            foreach (XmlElement z in Deti(relace, "RECORD"))
            {
                h["trida2"] = z.GetAttribute("CLASSID");
                h["subjekt2"] = z.GetAttribute("SUBJECTID");
                vztahy.PridejRadek(h);
            }
        }

        private void Delete(XmlElement p, XmlElement koren)
        {
            XmlElement vysledne = Pridej(koren, "RESULTEDRECORDS");
            foreach (XmlElement zaznam in Deti(p, "RECORD"))
            {
                string trida = zaznam.GetAttribute("CLASSID"), id = zaznam.GetAttribute("SUBJECTID");
                if (Trida(trida, false).Radky.RemoveAll(r => r[0] == id) == 0)
                    throw new ChybaServeru("Záznam " + id + " třídy " + trida + " na serveru není.");
                Tabulka vztahy = Najdi("vztahy");
                vztahy.Radky.RemoveAll(r => vztahy.Bunka(r, "trida") == trida && vztahy.Bunka(r, "subjekt") == id);
                XmlElement v = Pridej(vysledne, "RECORD");
                v.SetAttribute("CLASSID", trida);
                v.SetAttribute("SUBJECTID", id);
            }
        }

        /// <summary>
        /// PRINT: each record must be held; the job (the PRINT attributes with the record's CLASSID
        /// and SUBJECTID) becomes a row of tisky.
        /// </summary>
        private void Print(XmlElement p, XmlElement koren)
        {
            List<XmlElement> zaznamy = new List<XmlElement>();
            foreach (XmlElement r in Deti(p, "RECORDS"))
                zaznamy.AddRange(Deti(r, "RECORD"));
            if (zaznamy.Count == 0)
                throw new ChybaServeru("Tisk bez záznamů.");
            foreach (XmlElement z in zaznamy)
                if (Trida(z.GetAttribute("CLASSID"), false).Radek(z.GetAttribute("SUBJECTID")) == null)
                    throw new ChybaServeru("Záznam " + z.GetAttribute("SUBJECTID") + " třídy " + z.GetAttribute("CLASSID") + " na serveru není.");
            XmlElement vysledne = Pridej(koren, "RESULTEDRECORDS");
            foreach (XmlElement z in zaznamy)
            {
                Dictionary<string, string> h = Atributy(p);
                foreach (KeyValuePair<string, string> a in Atributy(z))
                    h[a.Key] = a.Value;
                h.Remove("id");
                Najdi("tisky").PridejRadek(h);
                Pridej(vysledne, "RECORD").SetAttribute("SUBJECTID", z.GetAttribute("SUBJECTID"));
            }
        }

        /// <summary>
        /// The records of class trida (table trida_<trida>), made empty when vytvor is set.
        /// </summary>
        private Tabulka Trida(string trida, bool vytvor)
        {
            int c;
            if (!int.TryParse(trida, out c) || c <= 0)
                throw new ChybaServeru("Neplatná třída " + trida + ".");
            Tabulka t;
            if (!Tabulky.TryGetValue("trida_" + c, out t))
            {
                if (!vytvor)
                    throw new ChybaServeru("Třída " + c + " na serveru není.");
                t = Tabulky["trida_" + c] = new Tabulka("trida_" + c);
                t.PridejSloupec("SUBJECTID", "int");
            }
            return t;
        }

        /// <summary>
        /// A Datastore as XmlCommunicator reads it: values as child elements (OUTPUTPARAMS) or as attributes
        /// (browse data); a null cell is left out.
        /// </summary>
        private static void Datastore(XmlElement rodic, Tabulka t, bool atributy)
        {
            XmlElement ds = Pridej(rodic, "Datastore");
            ds.SetAttribute("TableName", t.Nazev);
            XmlElement sloupce = Pridej(Pridej(ds, "Definition"), "Columns");
            for (int i = 0; i < t.Sloupce.Count; i++)
            {
                XmlElement c = Pridej(sloupce, "Column");
                c.SetAttribute("Name", XmlConvert.EncodeLocalName(t.Sloupce[i]));
                c.SetAttribute("DataType", t.Typy[i]);
            }
            XmlElement radky = Pridej(ds, "DataRows");
            foreach (string[] r in t.Radky)
            {
                XmlElement dr = Pridej(radky, "DataRow");
                for (int i = 0; i < t.Sloupce.Count; i++)
                {
                    if (r[i] == null)
                        continue;
                    if (atributy)
                        dr.SetAttribute(XmlConvert.EncodeLocalName(t.Sloupce[i]), r[i]);
                    else
                        Pridej(dr, XmlConvert.EncodeLocalName(t.Sloupce[i])).InnerText = r[i];
                }
            }
        }

        private static Type Typ(string typ)
        {
            switch (typ)
            {
                case "int": return typeof(int);
                case "long": return typeof(long);
                case "decimal": return typeof(decimal);
                case "double": return typeof(double);
                case "boolean": return typeof(bool);
                case "dateTime": return typeof(DateTime);
                default: return typeof(string);
            }
        }

        private static Dictionary<string, string> Atributy(XmlElement e)
        {
            Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (XmlAttribute a in e.Attributes)
                h[a.Name] = a.Value;
            return h;
        }

        private static List<XmlElement> Deti(XmlElement e, string nazev)
        {
            List<XmlElement> deti = new List<XmlElement>();
            foreach (XmlNode n in e.ChildNodes)
                if (n is XmlElement && n.Name == nazev)
                    deti.Add((XmlElement)n);
            return deti;
        }
    }
}
