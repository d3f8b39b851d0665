/*
 * Holds a browser definition loaded from an INI section: its columns, row items, context menu,
 * text parameters and the focused row. CreateFromINI reads two kinds of per-column lists,
 * tab-separated ones (names, captions, widths, per-column colour column) and
 * one-character-per-column ones (alignment, data type, visibility, sorting, system flag). It then
 * splits the Items value into rows and focuses the row whose key column equals ItemID. Focus is
 * tracked as FocusedItemIndex plus ItemID, the key value that WriteToIni saves as "Data" along
 * with column widths and names.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Base;
using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;

namespace BrameRia
{
    //Trida pro ovladani browseru
    internal sealed class TBrowser : TFControlEditable
    {
        public List<TBrowserCol> Columns;
        public List<TBrowserItem> Items;
        public TMenu ContextMenu;
        public TTxtParam TextX;
        /// <summary>
        /// Key column value of the focused row as last set by SetFocusedIndex or setFocusedItem;
        /// WriteToIni saves it as Data.
        /// </summary>
        private string ItemID;
        /// <summary>
        /// When null, getKeyColumnIndex returns -1.
        /// </summary>
        public TBrowserCol KeyColumn = null;
        public bool Doubleclick = false;	//Zda-li se po dvojkliku na radek odesle udalost exit
        /// <summary>
        /// -1 means no row is focused; it is not range-checked against Items.
        /// </summary>
        private int FocusedItemIndex;

        public TBrowser(TermForm F) : base(F, TypFormControl.Browser) {
			this.Columns = new List<TBrowserCol>();
			this.Items = new List<TBrowserItem>();
			this.FocusedItemIndex = -1;
			this.TextX = new TTxtParam("Text");
			this.ContextMenu = new TMenu();
		}

        public int getColumnsCount()
        {
            return Columns.Count;
        }
        /// <summary>
        /// Maps a one-letter sort code; any other letter gives Nic. The value must not be null.
        /// </summary>
        public static TypTrideni getTypTrideni(string value)
        {
            if (value.Equals("A"))
                return TypTrideni.ASC;
            else if (value.Equals("D"))
                return TypTrideni.DES;
            else if (value.Equals("X"))
                return TypTrideni.Zakazano;
            else
                return TypTrideni.Nic;
        }
        /// <summary>
        /// Maps a one-letter data type code; any unknown letter falls back to Text.
        /// </summary>
        public static TypColumnData getColumnData(string value)
        {
            if (value.Equals("C"))
                return TypColumnData.Semafor;
            else if (value.Equals("B"))
                return TypColumnData.Bool;
            else if (value.Equals("D"))
                return TypColumnData.DateTime;
            else if (value.Equals("N"))
                return TypColumnData.Number;
            else
                return TypColumnData.Text;
        }
        /// <summary>
        /// Returns the first column whose Sysname matches exactly, or null when none does.
        /// </summary>
        public TBrowserCol getColumnBySysName(string sysName)
        {
            foreach (TBrowserCol c in this.Columns)
            {
                if (c.Sysname.Equals(sysName))
                    return c;
            }
            return null;
        }
        /// <summary>
        /// The column count is the length of the alignment string, one character per column. The
        /// other single-character lists must be at least that long or Substring throws. Entries
        /// missing from tab-separated lists become empty, or 0 for widths.
        /// </summary>
        public override void CreateFromINI(IniSection sekce)
        {
			string COLUMN_DELIMITER_CHAR = "\t";
            base.CreateFromINI(sekce);
            TextX.CreateFromINI(sekce);
			Doubleclick = sekce.getBooleanFromInteger("DoubleClick", Doubleclick);
			string KeyColumnStr = sekce.getStringValue("KeyColumn", "").Trim();
			// A tab is appended so the last entry is terminated too, e.g. "A\tB" becomes "A\tB\t"
			// and yields "A" then "B".
			string SloupceSysName_Str = sekce.getStringValue("SloupceSysName", "").Trim() + COLUMN_DELIMITER_CHAR;
			string ColumnTextsStr = sekce.getStringValue("SloupceText", "").Trim() + COLUMN_DELIMITER_CHAR;
			string ColumnWidthsStr = sekce.getStringValue("SloupceSirka", "").Trim() + COLUMN_DELIMITER_CHAR;
			string ColumnAlignmentsStr = sekce.getStringValue("SloupceZarovnani", "").Trim();
			string ColumnDataTypesStr = sekce.getStringValue("SloupceDatovyTyp", "").Trim();
			string SortingsStr = sekce.getStringValue("SloupceTrideni", "").Trim();
			string ColumnVisiblesStr = sekce.getStringValue("SloupceVisible", "").Trim();
            string SloupceSystemovyStr = sekce.getStringValue("SloupceSystemovy", "").Trim();
            // This single background-colour column name is shared by every column, unlike the
            // tab-separated per-column list read next.
            string sysNameOfColBgColorStr = sekce.getStringValue("SysNameOfCol_BackgroundColor", "").Trim();
            string columnSysNameOfColBgColorStr = sekce.getStringValue("SloupceSysNameOfCol_BackgroundColor", "").Trim() + COLUMN_DELIMITER_CHAR;

			int findPos = 0;
			string itemIdStr = sekce.getStringValue("ItemID", "");
			ContextMenu.NactiSkript(sekce, ID);
			string columnSysName;
			string columnText;
			int columnWidth;
			string SloupceSysNameOfCol_BackgroundColorStr;
			HorizontalAlignment columnAlignment;
			TypColumnData columnData;
            bool columnVisible;
            TypTrideni trideni;
            bool systemovy;

            TBrowserCol col;
			while (ColumnAlignmentsStr.Length > 0) {
				findPos = SloupceSysName_Str.IndexOf(COLUMN_DELIMITER_CHAR);
				columnSysName = "";
				if (findPos >= 0) {
                    columnSysName = SloupceSysName_Str.Substring(0, findPos);
					SloupceSysName_Str = SloupceSysName_Str.Substring(findPos + 1);
				}
                columnText = "";
                findPos = ColumnTextsStr.IndexOf(COLUMN_DELIMITER_CHAR);
                if (findPos >= 0) {
                    columnText = ColumnTextsStr.Substring(0, findPos);
                    ColumnTextsStr = ColumnTextsStr.Substring(findPos + 1);
                }
                columnWidth = 0;
                findPos = ColumnWidthsStr.IndexOf(COLUMN_DELIMITER_CHAR);
                if (findPos >= 0) {
                    // An empty width stays zero; a non-numeric width throws here and stops the
                    // parse of the whole section.
                    if (findPos > 0)
                        columnWidth = Convert.ToInt32(ColumnWidthsStr.Substring(0, findPos));
                    ColumnWidthsStr = ColumnWidthsStr.Substring(findPos + 1);
                }

                SloupceSysNameOfCol_BackgroundColorStr = "";
                findPos = columnSysNameOfColBgColorStr.IndexOf(COLUMN_DELIMITER_CHAR);
                if (findPos >= 0) {
                    SloupceSysNameOfCol_BackgroundColorStr = columnSysNameOfColBgColorStr.Substring(0, findPos);
                    columnSysNameOfColBgColorStr = columnSysNameOfColBgColorStr.Substring(findPos + 1);
                }

                columnAlignment = TFControl.GetFromShortString(ColumnAlignmentsStr.Substring(0, 1));
                ColumnAlignmentsStr = ColumnAlignmentsStr.Substring(1);
                columnData = getColumnData(ColumnDataTypesStr.Substring(0, 1));
                ColumnDataTypesStr = ColumnDataTypesStr.Substring(1);
				columnVisible = ColumnVisiblesStr.Substring(0, 1).Equals("1");
                ColumnVisiblesStr = ColumnVisiblesStr.Substring(1);
                trideni = getTypTrideni(SortingsStr.Substring(0, 1));
                SortingsStr = SortingsStr.Substring(1);
				systemovy = SloupceSystemovyStr.Substring(0, 1).Equals("1");
                SloupceSystemovyStr = SloupceSystemovyStr.Substring(1);

				// A column is flagged as the key when its Sysname equals KeyColumn.
				col = new TBrowserCol(this, columnSysName.Equals(KeyColumnStr), columnVisible, systemovy, columnSysName, columnText, columnWidth,
									columnAlignment, columnData, trideni, SloupceSysNameOfCol_BackgroundColorStr, sysNameOfColBgColorStr);
            }

			string stritems = sekce.getStringValue("Items", "");
            if (!String.IsNullOrEmpty(stritems)) {

                // The two-character sequence backslash-n preceded by a space marks row breaks,
                // e.g. "1\t2 \\n3\t4" gives rows "1\t2" and "3\t4".
                stritems = stritems.Replace(" \\n", "\n");

                string[] itemsField;
                TBrowserItem item;

                // Trimming drops leading and trailing newlines, so only blank lines in the middle
                // give empty rows.
                itemsField = stritems.Trim('\n').Split('\n');
                foreach (String s in itemsField) {
                    try {
                        // The item is added before setData runs, so a row whose data throws stays
                        // in Items while its error is swallowed.
                        item = this.AddNewItem();
                        item.setData(s);
                        // If several rows match ItemID, the last one ends up focused.
                        if (item.getColumnData(this.getKeyColumnIndex()).Equals(itemIdStr)) {
                            this.setFocusedItem(item);
                        }
					} catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Returns null for any index outside Items.
        /// </summary>
        private TBrowserItem getItem(int rowIndex)
        {
            if (rowIndex >= 0 && rowIndex < Items.Count)
                return Items[rowIndex];
            else
                return null;
        }

        /// <summary>
        /// Trusts FocusedItemIndex to be a valid index when it is not negative.
        /// </summary>
        public TBrowserItem getFocusedItem()
        {
            return FocusedItemIndex >= 0 ? Items[FocusedItemIndex] : null;
        }
        /// <summary>
        /// A negative index clears the focus but keeps the previous ItemID, unlike setFocusedItem,
        /// which clears both.
        /// </summary>
        public void SetFocusedIndex(int index)
        {
            FocusedItemIndex = index;
            if (index >= 0)
            {
                this.ItemID = Items[index].getColumnData(getKeyColumnIndex());
            }
        }
        /// <summary>
        /// A null item clears both fields; otherwise the index comes from the item's own row index.
        /// Returns the new index, or -1.
        /// </summary>
        public int setFocusedItem(TBrowserItem item)
        {
            this.ItemID = "";
            this.FocusedItemIndex = -1;
            if (item != null)
            {
                this.ItemID = item.getColumnData(getKeyColumnIndex());
                this.FocusedItemIndex = item.getRowIndex();
            }
            return this.FocusedItemIndex;
        }
        public int getKeyColumnIndex()
        {
            return KeyColumn != null ? KeyColumn.getColumnIndex() : -1;
        }
        private TBrowserItem AddNewItem()
        {
            TBrowserItem newItem = new TBrowserItem(this);
            this.Items.Add(newItem);
            return newItem;
        }

        public TBrowserCol getColumnAt(int columnIndex)
        {
            if (columnIndex < 0 || columnIndex >= Columns.Count)
                return null;
            else
                return Columns[columnIndex];
        }

        /// <summary>
        /// Data holds the stored ItemID, not a fresh lookup. Widths and Sysnames are written in
        /// Columns order, tab-separated without a trailing tab: widths 80 and 120 with names A and
        /// B give "80\t120" and "A\tB".
        /// </summary>
        public override void WriteToIni(ref IniSection sekce)
        {
            base.WriteToIni(ref sekce);
			sekce.Add("Data", this.ItemID);
			System.Text.StringBuilder sirkyColl = new System.Text.StringBuilder();
			System.Text.StringBuilder poradiStrBuilder = new System.Text.StringBuilder();
			for (int i = 0; i < this.getColumnsCount(); i++){
				if (i != 0) {
                    poradiStrBuilder.Append("\t");
					sirkyColl.Append("\t");
				}
				TBrowserCol col = this.getColumnAt(i);
				sirkyColl.Append(col.Sirka);
				poradiStrBuilder.Append(col.Sysname);
			}
			sekce.Add("SloupceSirka", sirkyColl.ToString());
			sekce.Add("SloupcePoradi", poradiStrBuilder.ToString());
        }

        /// <summary>
        /// Unlike the stored ItemID, this reads the key value from the focused item each time, and
        /// returns "" when no row is focused.
        /// </summary>
        public string getItemID()
        {
            TBrowserItem item = this.getFocusedItem();
            return item == null ? "" : item.getColumnData(this.getKeyColumnIndex());
        }
    }
}
