/*
 * Builds a property editor over the CPU's parameter object, limited to a fixed list of property
 * names. Create is the entry point, since the constructor is protected. A CPU PropertyChanged
 * named "Params" triggers Update, so the editor follows a replaced parameter object.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Sharp.Infra.ViewModelHelpers;
using Sharp.Infra.Common;
using Sharp.Domain.DomainModels;
using Sharp.Domain.Models;
using ParamsDM = Sharp.Domain.DomainModels.V0_0_0.ParamsDM;

namespace Sharp.Domain.ViewModels
{
    public class ParamsViewModel : PropertiesEditor
    {
        protected CpuDM _cpu;
        protected ParamsViewModel(CpuDM cpu, IEnumerable<string> propsList) : base(cpu.Params, propsList)
        {
            _cpu = cpu;
            _cpu.PropertyChanged += _cpu_PropertyChanged;
        }

        private void _cpu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Params")
            {
                Update();
            }
        }

        public static ParamsViewModel Create(CpuDM cpu)
        {
            List<string> propNames = new List<string> { nameof(ParamsDM.Capacidade), nameof(ParamsDM.Modo),
                nameof(ParamsDM.SenhaEnable), nameof(ParamsDM.Senha), nameof(ParamsDM.FiltroSel), nameof(ParamsDM.FiltroCont),
                nameof(ParamsDM.VolumePorKg), nameof(ParamsDM.Prioridade), nameof(ParamsDM.Vazao), nameof(ParamsDM.FlushTAntes),
                nameof(ParamsDM.FlushTDepois), nameof(ParamsDM.FlushJunto) } ;
            // GetType equality matches only the exact V0_5_9 type, not derived ones. Inserting at
            // position 2 places SelFormulaNaExec right after Modo.
            if(cpu.Params.GetType() == typeof(Domain.DomainModels.V0_5_9.ParamsDM))
            {
                propNames.Insert(2, nameof(DomainModels.V0_5_9.ParamsDM.SelFormulaNaExec));
            }
            return new ParamsViewModel(cpu, propNames);
        }
        
    }
}
