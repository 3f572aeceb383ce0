namespace Zenvitor.WatermarkRemover.Controls
{
    /// <summary>
    /// Names of the LangEx keys that BurstOperationCtrl reads through nameof.
    /// </summary>
    static class Lang
    {
        public const string WaterMaskSelector = nameof(WaterMaskSelector);
        public const string WaterMaskBurst = nameof(WaterMaskBurst);
        public const string AddBurst = nameof(AddBurst);
        public const string Preview = nameof(Preview);
        public const string ApplyAll = nameof(ApplyAll);
    }
}
