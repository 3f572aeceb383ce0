/*
 * Keeps the inherited images but takes the about logo and app icon from ResourceVelredex.
 */
using System.Drawing;

namespace Zenvitor.WatermarkRemover {
    class NormalVelreDexResTable : NormalCustomResTable, IResTable {
        public override Image AboutLogo => Resource.ResourceVelredex.logo128;
        public override Icon AppIcon => Resource.ResourceVelredex.velredex;
    }
}
