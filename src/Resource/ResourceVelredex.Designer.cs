namespace Zenvitor.WatermarkRemover.Resource {
    /// <summary>
    ///   The VelreDex brand's logo and icon, from ResourceVelredex.resx.
    /// </summary>
    internal class ResourceVelredex {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Zenvitor.WatermarkRemover.Resource.ResourceVelredex", typeof(ResourceVelredex).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static System.Drawing.Bitmap logo128 => (System.Drawing.Bitmap)ResourceManager.GetObject("logo128");
        
        internal static System.Drawing.Bitmap logo256 => (System.Drawing.Bitmap)ResourceManager.GetObject("logo256");
        
        internal static System.Drawing.Icon velredex => (System.Drawing.Icon)ResourceManager.GetObject("velredex");
    }
}
