using System;

namespace BrameRia
{
    //Trideni sloupce: A, D, X (zakazano), jinak nic
    public enum TypTrideni { ASC, DES, Zakazano, Nic }

    //Datovy typ sloupce: C (semafor), B, D, N, jinak text
    public enum TypColumnData { Semafor, Bool, DateTime, Number, Text }

    //Sloupec browseru; sam se zaradi do browseru, klicovy sloupec i jako KeyColumn
    internal sealed class TBrowserCol
    {
        public TBrowser Owner;
        public bool Systemovy;
        public bool Visible;
        public string Sysname;
        public string Nazev;
        public int Sirka;
        public System.Windows.Forms.HorizontalAlignment Zarovnani;
        public TypColumnData DatovyTyp;
        public TypTrideni Sorting;
        public string SloupecSysNameOfCol_BackgroundColor;
        public string SysNameOfCol_BackgroundColor;

        public TBrowserCol(TBrowser owner, bool isKey, bool visible, bool systemovy, string sysName, string text, int width,
            System.Windows.Forms.HorizontalAlignment align, TypColumnData data, TypTrideni sort, string sloupecBgColSysName, string bgColSysName)
        {
            Owner = owner;
            Visible = visible;
            Systemovy = systemovy;
            Sysname = sysName;
            Nazev = text;
            Sirka = width;
            Zarovnani = align;
            DatovyTyp = data;
            Sorting = sort;
            SloupecSysNameOfCol_BackgroundColor = sloupecBgColSysName;
            SysNameOfCol_BackgroundColor = bgColSysName;
            owner.Columns.Add(this);
            if (isKey)
                owner.KeyColumn = this;
        }

        public int getColumnIndex()
        {
            return Owner.Columns.IndexOf(this);
        }
    }

    //Radek browseru; hodnoty sloupcu oddelene tabulatorem
    internal sealed class TBrowserItem
    {
        private TBrowser _Owner;
        private string[] _Data = new string[0];

        public TBrowserItem(TBrowser owner)
        {
            _Owner = owner;
        }

        public void setData(string tabRow)
        {
            _Data = tabRow.Split('\t');
        }

        // Mimo rozsah (i -1 bez klicoveho sloupce) vraci prazdny retezec
        public string getColumnData(int idx)
        {
            return idx >= 0 && idx < _Data.Length ? _Data[idx] : String.Empty;
        }

        public int getRowIndex()
        {
            return _Owner.Items.IndexOf(this);
        }
    }
}
