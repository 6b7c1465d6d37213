/*
 * Carries a description, a volume and a value, each kept as a string.
 */
namespace Sharp.Domain.ViewModels
{
    public class ConsumoDTO
    {
        public string Description { get; set; }
        public string Volume { get; set; }
        public string Valor { get; set; }
    }
}
