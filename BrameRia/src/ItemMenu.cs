using System.Windows.Forms;

namespace BrameRia
{
    /// <summary>
    /// A menu item that carries a caller-set integer ID.
    /// </summary>
    public class ItemMenu: MenuItem
    {
        private int _ID;
        public int ID
        {
            get { return _ID; }
	        set { _ID = value; }
        }
    
    }
}
