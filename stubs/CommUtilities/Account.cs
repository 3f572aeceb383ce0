// Stand-in for the sign-in and activation service behind the program's Account: nobody is signed in, so the account is never activated and has no token.
namespace Zenvitor.WatermarkRemover
{
    public static class Account
    {
        public static bool IsActived => false;

        public static string Token => "";

        public static void Initialize() { }

        public static void InitLimites() { }
    }
}
