namespace CL.CyvaVio.Win.Properties
{
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("CL.CyvaVio.Win.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap up_arrow => (global::System.Drawing.Bitmap)ResourceManager.GetObject("up_arrow");

        internal static global::System.Drawing.Bitmap down_arrow => (global::System.Drawing.Bitmap)ResourceManager.GetObject("down_arrow");
    }
}
