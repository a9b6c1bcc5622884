namespace CL.CyvaVio.Data.Properties
{
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("CL.CyvaVio.Data.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static string TablaExiste => ResourceManager.GetString("TablaExiste");
    }
}
