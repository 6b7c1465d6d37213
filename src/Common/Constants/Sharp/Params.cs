/*
 * The parameter block is 29 bytes, the sum 16 + 12 + 1.
 */
namespace Sharp.Domain.Common.Constants.Sharp
{
    public static class Params
    {
        public const int Size = 16 + 12 + 1;
    }
}
