// Stand-in: the values of these resource strings (hidden function and parameter names of Compare,
// ComparePercent and ComparePercentLoHi) are lost and stay hidden; each constant holds its own member name.
namespace Ion.Sdk.Ubasic.Properties
{
    internal static class ResourcesExt
    {
        public const string ab = nameof(ab);
        public const string ag = nameof(ag);
        public const string ah = nameof(ah);
        public const string ak = nameof(ak);
        public const string bk = nameof(bk);
        public const string f = nameof(f);
        public const string i = nameof(i);
        public const string j = nameof(j);
        public const string ke = nameof(ke);
        public const string l = nameof(l);
        public const string m = nameof(m);
        public const string me = nameof(me);
        public const string r = nameof(r);
    }
}
