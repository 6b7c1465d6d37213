/*
 * Byte layout of the Cadastro text block. It holds 20 Etapa entries, 8 products and 2
 * initial-screen lines of 16 bytes each, so Size is 320 + 128 + 32 = 480 bytes.
 */
namespace Sharp.Domain.Common.Constants.Sharp
{
    public static class Cadastro
    {
        public const int EtapaCount = 20;
        public const int EtapaLenght = 16;

        public const int ProductCount = 8;
        public const int ProductLenght = 16;

        public const int InitialScreenLines = 2;
        public const int InitialScreenLineLenght = 16;

        public const int Size = Cadastro.EtapaCount * Cadastro.EtapaLenght +
                       Cadastro.ProductCount * Cadastro.ProductLenght +
                       Cadastro.InitialScreenLines * Cadastro.InitialScreenLineLenght;
    }
}
