/*
 * Overrides the base resource table's about-box logo and application icon with images from the
 * resource class.
 */
using System.Drawing;
using Zenvitor.WatermarkRemover.Resource;

namespace Zenvitor.WatermarkRemover
{
    class LargeZalvitecResTable : LargeCustomResTable, IResTable
    {
        public override Image AboutLogo => ResourceVelredex.logo256;

        public override Icon AppIcon => ResourceVelredex.velredex;
    }
}
