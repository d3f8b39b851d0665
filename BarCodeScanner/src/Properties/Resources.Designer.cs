namespace BarCodeScanner.Properties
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
                    resourceMan = new System.Resources.ResourceManager("BarCodeScanner.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap viewNotAvailable
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("viewNotAvailable"); }
        }
    }
}
