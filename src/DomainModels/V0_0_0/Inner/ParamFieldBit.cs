/*
 * Names the bits of the parameter flags: each Mask member selects one bit, and the first four
 * masks take bits zero to three in order.
 */
namespace Sharp.Domain.DomainModels.V0_0_0.Inner
{
    /// <summary>
    /// Bitmask dos campos dos Parâmetros.
    /// </summary>
    public enum ParamFieldBit : int
    {
        SenhaEn = 0b00000000,
        SenhaEnMask = 0b00000001,

        VolumePorKgEn = 0b00000000,
        VolumePorKgEnMask = 0b00000010,

        FlushJuntoEn = 0b00000000,
        FlushJuntoMask = 0b00000100,

        ModoFormulaEn = 0b00000000,
        ModoFormulaMask = 0b00001000,

        Dos8JuntoEn = 0b00001011,
        Dos8JuntoEnMask = 0b00000001,
    }
}
