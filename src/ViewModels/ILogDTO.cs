namespace Sharp.Domain.ViewModels
{
    using System;

    /// <summary>Interface para Dto de Log.</summary>
    public interface ILogDTO
    {
        /// <summary>Uma propriedade read only que representa a Data do log.</summary>
        DateTime Date { get; }

        /// <summary>Uma propriedade read only que representa a descrição do log</summary>
        string Description { get; }
    }
}
