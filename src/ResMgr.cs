namespace Zenvitor.WatermarkRemover
{
    class ResMgr
    {
        private static IResTable table = null;

        public static IResTable Table => table;

        static ResMgr()
        {
            if (Resource.DpiHelper.Scaled)
            {
                table = (App.IsVelreDex ? (IResTable)new LargeZalvitecResTable() : new LargeCustomResTable());
            }
            else
            {
                table = App.IsVelreDex ? (IResTable)new NormalVelreDexResTable() : new NormalCustomResTable();
            }
        }
    }
}
