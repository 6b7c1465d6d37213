/*
 * Represents one formula step as a fixed 4-byte record, with typed properties reading and writing
 * those bytes in place.
 */
using System;
namespace Sharp.Domain.Models
{
   [Serializable]
   public class Passo : System.ICloneable
   {
      /// <summary>
      /// Byte 0 holds Id, byte 1 holds Arg1, and bytes 2 and 3 hold Arg2w little-endian; Arg2 is
      /// the low byte of Arg2w.
      /// </summary>
      private byte[] mData = new byte[4];

      public Passo() { this.Id = PassoId.Indefinido; this.Arg1 = 0; this.Arg2w = 0; }
      public Passo(byte[] data)
      {
         // Copies exactly four bytes; a shorter array makes Array.Copy throw.
         Array.Copy(data, mData, mData.Length);
      }

      public Passo(PassoId id)
      {
         this.Id = id;
         this.Arg1 = 0;
         this.Arg2w = 0;
      }
      /// <summary>
      /// Bytes 2 and 3 stay zero from the new array.
      /// </summary>
      public Passo(PassoId id, byte arg1)
      {
         this.Id = id;
         this.Arg1 = arg1;
      }
      public Passo(PassoId id, byte arg1, ushort arg2)
      {
         this.Id = id;
         this.Arg1 = arg1;
         this.Arg2w = arg2;
      }

      /// <summary>
      /// Copia os dados de p para este passo
      /// </summary>
      /// <param name="p"></param>
      public Passo(Passo p)
      {
         Array.Copy(p.Model, mData, p.Model.Length);
      }
      public PassoId Id { get => (PassoId)mData[0]; set => mData[0] = (byte)value; }
      public byte Arg1 { get => mData[1]; set => mData[1] = value; }
      public byte Arg2 { get => mData[2]; set => mData[2] = value; }
      public ushort Arg2w
      {
         // E.g. bytes 44 and 1 give 1 * 256 + 44 = 300, and the setter splits 300 back the same
         // way.
         get => Convert.ToUInt16((mData[3] * 256) + mData[2]);
         set
         {
            mData[2] = Convert.ToByte(value & 0xFF);
            mData[3] = Convert.ToByte(value / 256);
         }
      }
      /// <summary>
      /// Returns the live array, so writes through it change this step; Clone copies it instead.
      /// </summary>
      public byte[] Model => mData;

      public object Clone() => new Passo(this);
   }
}
