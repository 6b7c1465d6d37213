/*
 * Report view model over the CPU data. It builds the totals list from `TotalViewModel` properties
 * and the activity list from decoded log entries. It subscribes to the CPU's property changes and
 * rebuilds the totals when formulas are added or removed, or the report changes or is cleared.
 */
using Sharp.Domain.Common;
using Sharp.Domain.DomainModels;
using Sharp.Infra.Common;
using Sharp.Infra.Services;
using Sharp.Infra.ViewModelHelpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Sharp.Domain.ViewModels {
    public class RelatorioViewModel {
        CpuDM _cpu;
        TotalViewModel _totalVm;
        AtividadeViewModel _atividadeVm;

        public BindableCollection<PropertyViewModel> Totais { get { return _totais; } }
        public BindableCollection<ILogDTO> Atividades { get { return _atividades; } }
        public BindableCollection<ConsumoDTO> Consumos { get { return _consumos; } }
        public BindableCollection<FormulaDTO> Formulas { get { return _formulas; } }
        public BindableCollection<KeyValuePair<String, String>> Capacidade { get { return _capacidade; } }

        BindableCollection<PropertyViewModel> _totais;
        BindableCollection<ILogDTO> _atividades;
        BindableCollection<ConsumoDTO> _consumos;
        BindableCollection<FormulaDTO> _formulas;
        BindableCollection<KeyValuePair<String, String>> _capacidade;

        public RelatorioViewModel(CpuDM cpu) {
            _cpu = cpu;
            _totalVm = new TotalViewModel(_cpu);

            if (_totais == null)
                _totais = new BindableCollection<PropertyViewModel>();

            UpdateModel();

            // The CPU keeps this view model alive through the subscription; there is no matching
            // unsubscribe here.
            _cpu.PropertyChanged += OnCpuPropertyChanged;
        }

        /// <summary>
        /// Each handled name only rebuilds the totals; the activity list is not refreshed by these
        /// events.
        /// </summary>
        protected void OnCpuPropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch (e.PropertyName) {
                case "AddFormula":
                    UpdateTotais();
                    break;
                case "RemoveFormula":
                    UpdateTotais();
                    break;
                case "RemoveFormulas":
                    UpdateTotais();
                    break;
                case "ClearRelatorio":
                    UpdateTotais();
                    break;
                case "Relatorio":
                    UpdateTotais();
                    break;
            }
        }

        public void UpdateModel() {
            UpdateTotais();
            UpdateAtividade();

            // These three collections are replaced by new empty ones on each call, so a view bound
            // to an earlier instance does not see the new one.
            _consumos = new BindableCollection<ConsumoDTO>();
            _formulas = new BindableCollection<FormulaDTO>();
            _capacidade = new BindableCollection<KeyValuePair<string, string>>();
        }

        private void UpdateAtividade() {
            var list = new List<ILogDTO>();
            _atividadeVm = new AtividadeViewModel(_cpu);
            for (int i = 0; i < _atividadeVm.Length; i++) {
                var date = _atividadeVm.GetDate(i);
                // An entry whose date fails to parse, or whose description throws (for example an
                // unknown recipe event), is left out of the list.
                try {
                    var evento = new LogVmDTO(date, _atividadeVm.GetEventDesc(i));
                    list.Add(evento);
                }
                catch (Exception) {
                }
            }

            // A single placeholder row is shown when no entry could be decoded.
            if (list.Count == 0)
                list.Add(new LogVmDTO("Sem eventos"));

            // After the first build, the same collection instance is updated so existing bindings
            // keep working.
            if (_atividades == null)
                _atividades = new BindableCollection<ILogDTO>(list);
            else
                _atividades.Update(list);
        }

        private void UpdateTotais() {
            // The totals are rebuilt by clearing and refilling the same collection, so bound views
            // stay attached.
            var pvArray = Services.CreateItemVmArrayByProperties(_totalVm);
            _totais.Clear();
            _totais.AddRange(pvArray);
        }
    }
}
