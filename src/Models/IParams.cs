/*
 * Exposes parameters as a VolumePorKg flag and a ushort Vazao array.
 */
namespace Sharp.Domain.Models
{
    public interface IParams
    {
        bool VolumePorKg { get; set; }
        ushort[] Vazao { get; set; }
    }
}
