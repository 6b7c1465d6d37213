/*
 * The log holds 1500 entries of 8 bytes each, 12000 bytes in total.
 */
namespace Sharp.Domain.Common.Constants.Sharp
{
    public static class Log
    {
        public const int EntrySize = 8;
        public const int Count = 1500;
        public const int Size = EntrySize * Count;
    }
}
