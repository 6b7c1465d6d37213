/*
 * Byte offsets and sizes of the fields in the 29-byte parameter block. Each offset is the previous
 * offset plus its size, and each _Last value is its field's final byte: ParamsBits 0, Senha 1–4,
 * Capacidade 5–6, single bytes at 7–11, DosVazao as eight 2-byte values at 12–27, and DosPry at
 * 28. Offsets and sizes share one enum, so several names have the same value; compare them as
 * integers, not by name.
 */
namespace Sharp.Domain.DomainModels.V0_0_0.Inner
{
    public interface IParamInfoItem
    {
        string Property { get; }
        int Index { get; }
        int Count { get; }
    }

    public enum ParamField
    {
        ParamsBits,
        ParamsBitsSize = 1,

        _LastParamsBits = ParamsBits + ParamsBitsSize - 1,

        Senha = ParamsBits + ParamsBitsSize,
        SenhaSize = sizeof(int),

        _LastSenha = Senha + SenhaSize - 1,

        Capacidade = Senha + SenhaSize,
        CapacidadeSize = 2,

        _LastCapacidade = Capacidade + CapacidadeSize - 1,

        FiltroSel = Capacidade + CapacidadeSize,
        FiltroSelSize = 1,

        _LastFiltroSel = FiltroSel + FiltroSelSize - 1,

        FiltroCont = FiltroSel + FiltroSelSize,
        FiltroContSize = 1,

        _LastFiltroContinua = FiltroCont + FiltroContSize - 1,

        PreFlush = FiltroCont + FiltroContSize,
        PreFlushSize = 1,

        _LastPreFlush = PreFlush + PreFlushSize - 1,

        PosFlush = PreFlush + PreFlushSize,
        PosFlushSize = 1,

        _LastPosFlush = PosFlush + PosFlushSize - 1,

        Dos8JuntoIdx = PosFlush + PosFlushSize,
        Dos8JuntoSize = 1,

        _LastDos8Junto = Dos8JuntoIdx + Dos8JuntoSize - 1,

        DosVazao = Dos8JuntoIdx + Dos8JuntoSize,
        DosVazaoSize = 2,
        DosVazaoCount = 8,

        _LastDosVazao = DosVazao + DosVazaoSize * DosVazaoCount - 1,
        DosPry = DosVazao + DosVazaoSize * DosVazaoCount,
        DosPrySize = sizeof(byte),

        _LastDosPry = DosPry + DosPrySize - 1,
    }
}
