using System;

namespace Sharp.Infra.Common
{
    /// <summary>
    /// A cursor over a byte array. Strings take one byte a character; words are little-endian, as
    /// the board stores them.
    /// </summary>
    public class ByteStream
    {
        public ByteStream(int size) : this(new byte[size]) { }

        public ByteStream(byte[] model)
        {
            Model = model;
        }

        public byte[] Model { get; }
        public int Index { get; private set; }
        public int Left => Model.Length - Index;

        public void Put(byte[] data)
        {
            Array.Copy(data, 0, Model, Index, data.Length);
            Index += data.Length;
        }

        public void Put(string s)
        {
            foreach (char c in s)
                Model[Index++] = (byte)c;
        }

        /// <summary>
        /// Writes s cut or padded with pad to exactly size bytes.
        /// </summary>
        public void Put(string s, int size, char pad = ' ')
        {
            Put(s.Length > size ? s.Substring(0, size) : s.PadRight(size, pad));
        }

        public void Put(ushort value)
        {
            Model[Index++] = (byte)(value & 0xFF);
            Model[Index++] = (byte)(value >> 8);
        }

        public ushort GetUInt16()
        {
            ushort value = (ushort)(Model[Index] | Model[Index + 1] << 8);
            Index += 2;
            return value;
        }

        public void Skip(int count)
        {
            Index += count;
        }

        public byte[] GetBytes(int count)
        {
            byte[] result = new byte[count];
            Array.Copy(Model, Index, result, 0, count);
            Index += count;
            return result;
        }

        /// <summary>
        /// Reads count bytes; the string ends at the first '\0'.
        /// </summary>
        public string GetString(int count)
        {
            byte[] data = GetBytes(count);
            int end = Array.IndexOf(data, (byte)0);
            char[] chars = new char[end < 0 ? count : end];
            for (int i = 0; i < chars.Length; i++)
                chars[i] = (char)data[i];
            return new string(chars);
        }
    }
}
