using System;

namespace Sharp.Infra.Common
{
    /// <summary>
    /// Classes of the characters that the 16x2 LCD shows; a text takes one byte a character.
    /// </summary>
    [Flags]
    public enum LcdCharsMask
    {
        /// <summary>'0' to '9'.</summary>
        Digits = 0x01,
        /// <summary>'0' to '9'.</summary>
        Numbers = 0x02,
        /// <summary>'A' to 'Z' and 'a' to 'z'.</summary>
        Letters = 0x04,
        /// <summary>The space and the other printable ASCII characters: punctuation and signs.</summary>
        Other = 0x08,
        /// <summary>Every printable ASCII character.</summary>
        Printable = Digits | Numbers | Letters | Other,
        /// <summary>The printable ones and the upper half of the LCD's table (0x80 to 0xFF).</summary>
        Additional = 0x10 | Printable,
        /// <summary>Any character.</summary>
        All = ~0,
    }

    public static class LcdChars
    {
        public static bool IsValid(LcdCharsMask mask, char c)
        {
            if (mask == LcdCharsMask.All)
                return true;
            if (c >= '0' && c <= '9')
                return (mask & (LcdCharsMask.Digits | LcdCharsMask.Numbers)) != 0;
            if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'))
                return mask.HasFlag(LcdCharsMask.Letters);
            if (c >= ' ' && c <= '~')
                return mask.HasFlag(LcdCharsMask.Other);
            return c >= 0x80 && c <= 0xFF && mask.HasFlag(LcdCharsMask.Additional);
        }
    }
}
