/*
 * Describes where each parameter sits in the raw params block. ParamInfoItem covers whole-byte
 * fields: Index is the first byte, Size the bytes per element and Count the number of elements.
 * ParamInfoItemBit covers one flag held in the bits of Mask at byte Index. ParamInfo holds the
 * fixed table that ParamsUtils walks in both directions, so a change here changes both encoding
 * and decoding.
 */
using System;
using System.Runtime.CompilerServices;

namespace Sharp.Domain.DomainModels.V0_0_0.Inner
{
    class ParamInfoItem : IParamInfoItem
    {
        public ParamInfoItem(string property, int index, int size, int count = 1)
        {
            this.Property = property;
            this.Index = index;
            this.Size = size;
            this.Count = count;
        }

        public string Property { get; }
        public int Index { get; }
        public int Size { get; }
        public int Count { get; }
    }

    class ParamInfoItemBit : IParamInfoItem
    {
        public ParamInfoItemBit(string property, int index, int mask, int count = 1)
        {
            this.Property = property;
            this.Index = index;
            this.Mask = mask;
            this.Count = count;
        }

        public string Property { get; }
        public int Index { get; }
        public int Mask { get; }
        public int Count { get; }
    }

    public class ParamInfo
    {
        
        public IParamInfoItem[] Items { get; }
        public ParamInfo()
        {
            // Byte 0 packs four flags at masks 1, 2, 4 and 8; Vazao has 8 two-byte elements at
            // bytes 12 through 27, so Prioridade follows at 28.
            Items = new IParamInfoItem[] {new ParamInfoItemBit("SenhaEnable", 0,        1),
                                          new ParamInfoItemBit("VolumePorKg", 0,        2),
                                          new ParamInfoItemBit("FlushJunto", 0,         4),
                                          new ParamInfoItemBit("Modo",       0,         8),
                                          new ParamInfoItem("Senha",         1,  4),
                                          new ParamInfoItem("Capacidade",    5,  2),
                                          new ParamInfoItem("FiltroSel",     7,  1),
                                          new ParamInfoItem("FiltroCont",    8,  1),
                                          new ParamInfoItem("FlushTAntes",   9,  1),
                                          new ParamInfoItem("FlushTDepois",  10, 1),
                                          new ParamInfoItemBit("Dos8Junto",  11, 1),
                                          new ParamInfoItem("Vazao",         12, 2, 8),
                                          new ParamInfoItem("Prioridade",    28, 1)
        };
        }
    }
}
