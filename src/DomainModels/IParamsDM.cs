/*
 * Contract for a parameter model: VolumePorKg flag, Vazao array, copy, reset, and read-only Senha
 * access.
 */
namespace Sharp.Domain.DomainModels
{
    public interface IParamsDM
    {
        bool VolumePorKg { get; set; }
        ushort[] Vazao { get; set; }

        void Copy(IParamsDM pars);
        void Reset();

        string Senha { get; }
        bool SenhaEnable { get; }
    }
}
