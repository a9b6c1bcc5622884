namespace HRActualizacionesTool.Properties
{
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("HRActualizacionesTool.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap hnet_com_image => (global::System.Drawing.Bitmap)ResourceManager.GetObject("hnet_com_image");
    }
}
