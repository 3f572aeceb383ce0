namespace Zenvitor.WatermarkRemover.Properties {
    /// <summary>
    ///   The program's own icon, from Resources.resx.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Zenvitor.WatermarkRemover.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Icon wmremover => (System.Drawing.Icon)ResourceManager.GetObject("wmremover");
    }
}
