/*
 * Converts between IParams and the fixed-size params byte block, driven by the ParamInfo table.
 * Unbuild reads each listed property by name and writes it at its offset; Build decodes the same
 * offsets into a reset ParamsDM and returns its Model. Two-byte values are stored low byte first,
 * strings take four one-byte characters, and flags are shifted into the bits of their mask, so
 * both methods must use the same table for a round trip.
 */
using Sharp.Domain.DomainModels.V0_0_0.Inner;
using Sharp.Domain.Models;
using Sharp.Infra.Common;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sharp.Domain.DomainModels.V0_0_0
{
    public class ParamsUtils
    {
        public static byte[] Unbuild(IParams parameters)
        {
            var result = new byte[Common.Constants.Sharp.Params.Size];
            var paramInfo = new ParamInfo();
            foreach (var item in paramInfo.Items)
            {
                var value = ObjectPropertyPath.GetValue(parameters, item.Property);
                // The exact type is checked, so any item that is not a ParamInfoItem goes to the
                // flag branch.
                if (item.GetType() == typeof(ParamInfoItem))
                {
                    ParamInfoItem paramInfoItem = item as ParamInfoItem;
                    for (int j = 0; j < paramInfoItem.Count; j++)
                    {
                        // Element j starts Size bytes further on: Vazao element 3 sits at 12 + 3 *
                        // 2 = 18 and 19.
                        int index = paramInfoItem.Index + j * paramInfoItem.Size;
                        var value2 = value;

                        // For array properties, each element is read by index; scalars reuse the
                        // value read above.
                        if ((item.Count > 1) && (value is IEnumerable))
                            value2 = ObjectPropertyPath.GetValue(parameters, paramInfoItem.Property, j);

                        switch (Type.GetTypeCode(value2.GetType()))
                        {
                            case TypeCode.Byte:
                                result[index] = (byte)value2;
                                break;
                            case TypeCode.UInt16:
                                // Low byte first: 1500 becomes 220 at index and 5 at index + 1.
                                result[index] = (byte)((ushort)value2 & 0xFF);
                                result[index+1] = (byte)((ushort)value2 / 256);
                                break;
                            case TypeCode.String:
                                var s = (string)value2;
                                result[index] = (byte)s[0];
                                result[index + 1] = (byte)s[1];
                                result[index + 2] = (byte)s[2];
                                result[index + 3] = (byte)s[3];
                                break;
                            default:
                                throw new NotImplementedException("Size ainda não implementado");
                        }
                    }
                }
                else  //Bool
                {
                    ParamInfoItemBit paramInfoItem = item as ParamInfoItemBit;
                    int mask = paramInfoItem.Mask;
                    byte bv = (byte)(((bool)value) ? 1 : 0);
                    // Shifts the 0 or 1 value left to the lowest set bit of the mask: mask 8 takes
                    // three shifts, so true becomes 8. The OR below keeps flags already set in the
                    // same byte.
                    while ((mask & 1) == 0)
                    {
                        mask >>= 1;
                        bv <<= 1;
                    }
                    bv = (byte)(bv & paramInfoItem.Mask);
                    result[paramInfoItem.Index] |= bv;
                }
            }
            return result;
        }

        public static IParams Build(byte[] arr)
        {
            var dm = new ParamsDM();
            // Reset gives each property a starting value and a Vazao array before any bytes are
            // decoded into them.
            dm.Reset();

            var paramInfo = new ParamInfo();
            foreach (var item in paramInfo.Items)
            {
                if (item.GetType() == typeof(ParamInfoItem))
                {
                    ParamInfoItem paramInfoItem = item as ParamInfoItem;
                    for (int j = 0; j < item.Count; j++)
                    {
                        int index = paramInfoItem.Index + j * paramInfoItem.Size;
                        // The current value at index 0 picks the decoding case, so the type comes
                        // from the ParamsDM property, not from the table.
                        var value = ObjectPropertyPath.GetValue(dm, item.Property, 0);

                        switch (Type.GetTypeCode(value.GetType()))
                        {
                            case TypeCode.Byte:
                                ObjectPropertyPath.SetValue(dm, paramInfoItem.Property, arr[index], j);
                                break;
                            case TypeCode.UInt16:
                                // Inverse of Unbuild: 220 + 5 * 256 = 1500.
                                ushort v = (ushort)(arr[index] + arr[index + 1] * 256);
                                ObjectPropertyPath.SetValue(dm, paramInfoItem.Property, v, j);
                                break;
                            case TypeCode.String:
                                string s = $"{(char)arr[index]}{(char)arr[index + 1]}{(char)arr[index + 2]}{(char)arr[index + 3]}";
                                ObjectPropertyPath.SetValue(dm, paramInfoItem.Property, s, j);
                                break;
                            default:
                                throw new NotImplementedException("Size ainda não implementado");
                        }
                    }
                }
                else  //Bool
                {
                    ParamInfoItemBit paramInfoItem = item as ParamInfoItemBit;
                    int mask = paramInfoItem.Mask;
                    // Masks the byte and shifts right by the same count: a byte 0 holding 9 gives
                    // true for masks 1 and 8 and false for masks 2 and 4.
                    int bv = arr[paramInfoItem.Index] & mask;
                    while ((mask & 1) == 0)
                    {
                        mask >>= 1;
                        bv >>= 1;
                    }
                    // Flags are set by reflection on ParamsDM's own property, not through
                    // ObjectPropertyPath.
                    typeof(ParamsDM).GetProperty(paramInfoItem.Property).SetValue(dm, bv != 0);
                }
            }
            // Returns the wrapped model, not the ParamsDM itself.
            return dm.Model;
        }
    }
}
