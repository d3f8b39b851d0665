using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Base;

namespace BrameRia
{
    //Nacita a uklada polozky menu vcetne jejich klikani
    public class TMenu
    {
        public System.Collections.Generic.List<TMenuItem> Items;
        public TTxtParam TextX;

        public TMenu() {
            Items = new List<TMenuItem>();
        }

        /// <summary>
        /// Items are read from polozka_1 upward and stop at the first number that is missing or has
        /// an empty ObjID, so a gap ends the list.
        /// </summary>
        public void NactiSkript(IniSection sekceDef, int OwnerID) {

            Scriptik.GenSc gen = new Scriptik.GenSc(sekceDef);
            IniString sSkripty = gen.Parsuj();
            IniSection items = null;
            if (null != (items = sSkripty["kontextove_menu"])) {
                for (int i = 1; items["polozka_" + i] != null && !String.IsNullOrEmpty(items["polozka_" + i].getStringValue("ObjID", "")); i++) {
                    // A missing or non-numeric ID makes Convert.ToInt32 throw, and the items
                    // before it are kept.
                    TMenuItem item = new TMenuItem(this, Convert.ToInt32(items["polozka_" + i].getStringValue("ID", "")), 
                        items["polozka_" + i].getStringValue("SysName", ""), items["polozka_" + i].getStringValue("Nazev", ""),
                        Utils.ToBoolean(items["polozka_" + i].getStringValue("Povoleno", "")), Utils.ToBoolean(items["polozka_" + i].getStringValue("Checked", "")),
                        Utils.ToBoolean(items["polozka_" + i].getStringValue("Viditelne", ""))) ;
                    this.Items.Add(item); 
                    // TextX is never assigned in this class, so this line needs it set from
                    // outside first; each item also overwrites the values of the one before it.
                    TextX.CreateFromINI(items["polozka_" + i]);
                }
            }
        }
    }

    //Polozka menu
    public class TMenuItem {
        public int ID;
        public int ownerID;
        public string SysName;
        public string Nazev;
        public bool Checked;
        public bool Visible;
        public bool Enabled;

        private TMenu parentMenu;

        public TMenuItem(TMenu owner, int id, string sysname, string nazev, bool enabled, bool check, bool visible) {
            this.parentMenu = owner;
            this.ID = id;
            this.Nazev = nazev;
            this.SysName = sysname;
            this.Enabled = enabled;
            this.Visible = visible;
            this.Checked = check;
        }
    }
}
