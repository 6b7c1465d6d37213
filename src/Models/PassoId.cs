/*
 * Identifies a step kind in one byte, numbered zero to four, with Indefinido as the zero default;
 * each member carries a Display name.
 */
namespace Sharp.Domain.Models
{
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Enumeração para identificar ID de uma Fase.
    /// </summary>
    public enum PassoId : byte
    {
        [Display(Name = "Indefinido")]
        Indefinido = 0,

        [Display(Name = "Etapa")]
        Etapa = 1,

        [Display(Name = "Dosagem")]
        Dosagem = 2,

        [Display(Name = "Tempo")]
        Tempo = 3,

        [Display(Name = "Aguardar Sinal")]
        AguardaEntrada = 4,
    }
}
