/*
 * CalcSize adds the formula, Cadastro, log, params and totals block sizes. For 40 formulas and
 * 1500 log entries this gives 29345 bytes.
 */
using Sharp.Domain.Common.Constants.Sharp;

namespace Sharp.Domain.Common.Constants.Sharp
{
    public static class Cpu
    {

        public static int CalcSize(int formulaCount, int logCount) =>
            (Formula.Size * formulaCount +
                    Cadastro.Size +
                    Log.EntrySize * logCount +
                    Params.Size +
                    Total.CalcSize(formulaCount));
    }
}
