/*
 * A formula is a 16-byte name plus 100 four-byte steps, 416 bytes in all, and Count is 40.
 */
namespace Sharp.Domain.Common.Constants.Sharp
{
    public static class Formula
    {
        public const int NomeLenght = 16;
        public const int PassoSize = sizeof(byte) * 4;
        public const int PassoCount = 100;

        public const int Size = NomeLenght + PassoCount * PassoSize;

        public const int Count = 40;

    }
}
