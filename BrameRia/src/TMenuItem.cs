/*
 * Holds one context menu entry. OrangeGrid adds an entry only when Visible is set, copying ID,
 * Nazev, Enabled and Checked into it, and the ID becomes the exit code sent when the entry is
 * clicked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Base;

namespace BrameRia
{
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
