using System.Collections.Generic;

namespace Sharp.Domain.Models
{
    /// <summary>
    /// Contrato do Domínio que representa um CPU.
    /// </summary>
    public interface ICpu
    {
        Cadastro Cadastro { get; set; }
        List<Formula> Formulas { get; set; }
        /// <summary>
        /// Info and Params are get-only, so callers change their contents rather than replace them.
        /// </summary>
        CpuInfo Info { get; }
        IParams Params { get; }
        Relatorio Relatorio { get; set; }
    }
}
