namespace BrameRia.Properties
{
    /// <summary>
    /// Resources of Properties/Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new System.Resources.ResourceManager("BrameRia.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap krizek
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("krizek"); }
        }

        internal static System.Drawing.Icon c3
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("c3"); }
        }
    }
}
