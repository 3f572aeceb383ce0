/*
 * Picks one IResTable once, in the static constructor, from DPI scaling and App.IsVelreDex, and
 * shares it through Table for the whole process.
 */
namespace Zenvitor.WatermarkRemover
{
    class ResMgr
    {
        private static IResTable table = null;

        public static IResTable Table => table;

        static ResMgr()
        {
            if (DpiHelper.Scaled)
            {
                table = App.IsVelreDex ? new LargeZalvitecResTable() : new LargeCustomResTable();
            }
            else
            {
                table = App.IsVelreDex ? new NormalVelreDexResTable() : new NormalCustomResTable();
            }
        }
    }
}
