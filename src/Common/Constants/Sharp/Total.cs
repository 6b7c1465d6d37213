/*
 * Sizes of the totals block: eight 4-byte doser totals, then 2-byte execution and cancel counts
 * for each formula, then one 4-byte overall total. CalcSize(n) = 32 + (n + 1) × 4, so 40 formulas
 * give 196 bytes, the same as TotalSize.
 */
namespace Sharp.Domain.Common.Constants.Sharp
{
    public static class Total
    {
        public const int DoserSize = 4;
        public const int DosersCount = 8;
        public const int DosersTotalSize = DoserSize * DosersCount;
        public const int FormulaCount = 40;
        public const int FormulaExecsSize = 2;
        public const int FormulaCancelsSize = 2;
        public const int FormulaTotalSize = 4;
        public const int TotalSize = 4 * 9 + FormulaCount * (FormulaExecsSize + FormulaCancelsSize);
        public static int CalcSize(int formulaCount) =>
                    DosersTotalSize +
                    (formulaCount + 1) * 4;
    }
}
