/*
 * Fixed board sizes: a 16-column, 2-line display and 8 dosers.
 */
namespace Sharp.Domain.Common.Constants.Sharp
{
    public static class Board
    {
        public const int DisplayColumns = 16;
        public const int DisplayLines = 2;

        public const int DosersCount = 8;
    }
}
