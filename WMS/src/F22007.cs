/*
 * Cuts the inherited F22027 form down to the umisteni1 box: CreatePageControls creates only that
 * box without the base layout, and ShowTextBox always shows it after LoadDefaults, while other
 * keys go on to F22027.
 */
using System.Collections;
using System.Windows.Forms;
using Base;

namespace WMS
{
    internal class F22007 :  F22027 
    {
        #region Constructors
        public F22007(FFunction.FunctionInfo fi, Hashtable ht)
            : base(fi, ht)
        {
        }
        #endregion Constructors

        #region Methods
        protected override void ShowTextBox(FormTabPage sender, ref FormTabPage.ShowTextBoxEventArgs e)
        {
            if (e.Key == FFunction.WMSTextBoxesEnum.umisteni1)
            {
                LoadDefaults(sender, e.Key, ref e.EditMode);
                e.ShowBox = true;
            }
            else
                base.ShowTextBox(sender, ref e);
        }
        #endregion Methods
        protected override void CreatePageControls(FormTabPage tabpage)
        {
            tabpage.CreateWMSBox(FFunction.WMSTextBoxesEnum.umisteni1);
        }
    }
}
