// Part of the ERP server stand-in (WmsServer): the RUN functions it knows, and the place to add more.
// Funkce maps a FUNCTIONNAME or FUNCTIONID to its handler; Dotazy maps the code of a named query
// (RUN FUNCTIONID=22680 code=<name>) to a handler that computes its table. A code with no handler
// in Dotazy is answered from the table <code>.tsv of the data folder (PojmenovanyDotaz). A handler
// reads the request from its Beh, returns the table for OUTPUTPARAMS (or null), may name ids for
// RESULTEDRECORDS in beh.Vysledne, and throws ChybaServeru for a FAIL answer with that text.
using System;
using System.Collections.Generic;
using System.Xml;

namespace WmsServer
{
    public delegate Tabulka Obsluha(Beh beh);

    /// <summary>
    /// One RUN: its parameters (its attributes but CLASSID, FOLDERID, FUNCTIONID and FUNCTIONNAME,
    /// then the cells of its USERDATA rows, by name in any case) and its records.
    /// </summary>
    public class Beh
    {
        public readonly Server Server;
        public readonly XmlElement Pozadavek;
        public readonly Dictionary<string, string> Parametry = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// CLASSID and SUBJECTID of each RECORD of the RUN.
        /// </summary>
        public readonly List<KeyValuePair<string, string>> Zaznamy = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Ids that the answer names in RESULTEDRECORDS.
        /// </summary>
        public readonly List<string> Vysledne = new List<string>();

        public Beh(Server server, XmlElement pozadavek)
        {
            Server = server;
            Pozadavek = pozadavek;
            foreach (XmlAttribute a in pozadavek.Attributes)
                if (Array.IndexOf(new[] { "CLASSID", "FOLDERID", "FUNCTIONID", "FUNCTIONNAME" }, a.Name) < 0)
                    Parametry[a.Name] = a.Value;
            foreach (XmlElement radek in pozadavek.SelectNodes("USERDATA/Datastores/Datastore/DataRows/DataRow"))
                foreach (XmlNode bunka in radek.ChildNodes)
                    if (bunka is XmlElement)
                        Parametry[XmlConvert.DecodeName(bunka.Name)] = bunka.InnerText;
            foreach (XmlElement z in pozadavek.SelectNodes("RECORD"))
                Zaznamy.Add(new KeyValuePair<string, string>(z.GetAttribute("CLASSID"), z.GetAttribute("SUBJECTID")));
        }

        /// <summary>
        /// The parameter of this name, or null.
        /// </summary>
        public string this[string nazev]
        {
            get { string v; return Parametry.TryGetValue(nazev, out v) ? v : null; }
        }
    }

    public partial class Server
    {
        public readonly Dictionary<string, Obsluha> Funkce = new Dictionary<string, Obsluha>();
        public readonly Dictionary<string, Obsluha> Dotazy = new Dictionary<string, Obsluha>(StringComparer.OrdinalIgnoreCase);

        private void Registruj()
        {
            Funkce["22680"] = PojmenovanyDotaz;
            // auditlog by e-mail (FModul, Info tab): kept in odeslane_emaily, not sent
            Funkce["23094"] = Zapis("odeslane_emaily");
            RegistrujFunkceWms();
            RegistrujSber();
            RegistrujDokladyWms();
        }

        /// <summary>
        /// RUN 22680 code=name: the rows of table name in which each parameter that names a column
        /// and is not empty equals that column; other parameters are ignored.
        /// </summary>
        private Tabulka PojmenovanyDotaz(Beh beh)
        {
            string code = beh["code"];
            if (string.IsNullOrEmpty(code))
                throw new ChybaServeru("Dotaz bez parametru code.");
            Obsluha f;
            if (Dotazy.TryGetValue(code, out f))
                return f(beh);
            Dictionary<string, string> p = new Dictionary<string, string>(beh.Parametry, StringComparer.OrdinalIgnoreCase);
            p.Remove("code");
            return Najdi(code).Vyber(code, p, false);
        }

        /// <summary>
        /// A handler that adds the RUN as a row of the table: each column but the id (column 0)
        /// takes the parameter of its name, which must be given; the new id is the resulting record.
        /// </summary>
        public Obsluha Zapis(string tabulka)
        {
            return beh =>
            {
                Tabulka t = Najdi(tabulka);
                for (int i = 1; i < t.Sloupce.Count; i++)
                    if (string.IsNullOrEmpty(beh[t.Sloupce[i]]))
                        throw new ChybaServeru("Chybí parametr " + t.Sloupce[i] + ".");
                beh.Vysledne.Add(t.PridejRadek(beh.Parametry)[0]);
                return null;
            };
        }
    }
}
