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
        // Settings store literal backslash-n pairs; these become real line breaks.
        string str = input.Replace("\\n", "\n");
        string[] strArray1;

        strArray1 = str.Trim('\n').Split('\n');
        foreach (string str2 in strArray1)
        {
          string[] strArray2 = str2.Replace("\\n", "").Split('\t');
          // Lines need seven tab fields and an integer first field, else this throws; a flag is
          // set only by exactly "1".
          TMenuItem tmenuItem = new TMenuItem(this, Convert.ToInt32(strArray2[0]), strArray2[6], strArray2[3], strArray2[1].Equals("1"), strArray2[2].Equals("1"), strArray2[5].Equals("1"));
          tmenuItem.ownerID = owner;
          this.Items.Add(tmenuItem);
        }
      }
    }
  }
}
