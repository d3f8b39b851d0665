/*
 * Builds a menu from an ini section's "MenuItems" value, turning each escaped line into a
 * TMenuItem tagged with the owner ID.
 */
using System;
using System.Collections.Generic;


namespace BrameRia
{
  public class TMenu
  {
    public List<TMenuItem> Items;
    public TMenu()
    {
      this.Items = new List<TMenuItem>();
    }

    public void NactiSkript(Base.IniSection sekce, int owner)
    {
      string input = sekce.getStringValue("MenuItems", "");
      if (!string.IsNullOrEmpty(input))
      {
        string text = input.Replace("\\n", "\n");
        string[] lines;

        // Trimming outer newlines avoids empty first or last entries, which would fail field
        // parsing.
        lines = text.Trim('\n').Split('\n');
        foreach (string line in lines)
        {
          string[] fields = line.Replace("\\n", "").Split('\t');
          // Each line needs at least seven tab-separated fields; flags are true only when exactly
          // "1".
          TMenuItem tmenuItem = new TMenuItem(this, Convert.ToInt32(fields[0]), fields[6], fields[3], fields[1].Equals("1"), fields[2].Equals("1"), fields[5].Equals("1"));
          tmenuItem.ownerID = owner;
          this.Items.Add(tmenuItem);
        }
      }
    }
  }
}
