/*
 * The highest version number the app reports as supported, as major, minor and patch.
 */
namespace Sharp.Domain.Common.Constants.Sharp
{
    public static class LastVersion
    { 
        public const int Major = 0;
        public const int Minor = 5;
        public const int Patch = 14;
    }
}
