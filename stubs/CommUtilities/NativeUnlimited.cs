// Stand-in for the maker's bundle licence check (Zenvitor.CommUtilities.Native.Unlimited): it always refuses, so the program never counts as launched by the bundle.
namespace Zenvitor.CommUtilities.Native.Unlimited
{
    public static class NativeUnlimited
    {
        public static void AuthorizeCheck() { }

        public static bool LaunchedByUnlimited => false;

        public static string AuthorizedAppLanguage => null;

        public static string AuthorizedAppType => null;
    }
}
