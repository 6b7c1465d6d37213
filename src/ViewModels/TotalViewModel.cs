/*
 * Presents the CPU report totals with display attributes: per-dosador totals, overall execution
 * and cancellation counts, and one TotalFormulaViewModel per formula total. The formula list is
 * rebuilt from the report in the constructor. It is rebuilt again whenever the CPU reports a
 * formula added, removed or removed in bulk, or the report cleared. Display names written in
 * braces name methods of TotalViewModel that produce the labels, some of them by item index.
 */
using Sharp.Domain.DomainModels;
using Sharp.Infra.ViewModelHelpers;
using Sharp.Domain.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Sharp.Infra.Common;
using static Sharp.Domain.Models.Relatorio.Total;
using System.ComponentModel;

namespace Sharp.Domain.ViewModels
{
    internal class TotalFormulaViewModel : BaseViewModel<TotalFormula>
    {
        public TotalFormulaViewModel(TotalFormula model):base(model)
        {

        }

        public TotalFormulaViewModel() : base(new TotalFormula())
        {

        }

        /// <summary>
        /// Read-only counts passed through from the model; the attributes declare their names and a
        /// range of 0 to 65535.
        /// </summary>
        [Display(Name ="Execuções")]
        [CustomRange(typeof(int), 0, 65535)]
        public int Execucoes => Model.Execucoes;

        [Display(Name = "Cancelamentos")]
        [CustomRange(typeof(int), 0, 65535)]

        public int Cancelamentos => Model.Cancelamentos;

        public override string DisplayMember => null;
    }
    internal class TotalViewModel
    {
        private CpuDM _cpu;

        public TotalViewModel(CpuDM cpu)
        {
            _cpu = cpu;
            Formulas = new List<TotalFormulaViewModel>();
            UpdateTotais();
            _cpu.PropertyChanged += OnCpuPropertyChanged;
        }

        protected void OnCpuPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(CpuDM.AddFormula):
                    UpdateTotais();
                    break;
                case nameof(CpuDM.RemoveFormula):
                    UpdateTotais();
                    break;
                case nameof(CpuDM.RemoveFormulas):
                    UpdateTotais();
                    break;
                case nameof(CpuDM.ClearRelatorio):
                    UpdateTotais();
                    break;

            }
        }

        /// <summary>
        /// Clears and refills the same list instance, so Formulas keeps one identity while its
        /// items wrap the report's current TotalFormula objects.
        /// </summary>
        protected void UpdateTotais()
        {
            Formulas.Clear();
            foreach(var f in _cpu.Relatorio.Totais.Formulas)
            {
                Formulas.Add(new TotalFormulaViewModel(f));
            }
        }

        [Category("Dosadores")]

        [Display(Name = "{GetDosadorDisplayName}")]
        [CustomRange(typeof(int), 0, 655350000)]
        public int[] Dosadores => _cpu.Relatorio.Totais.Dosadores;

        [Category("Formulas")]
        [Display(Name = "{GetExecucoesDisplayName}")]
        [CustomRange(typeof(int), 0, 65535)]
        public int Execucoes => _cpu.Relatorio.Totais.TotalFormulas.Execucoes;

        /// <summary>
        /// Returns null when the report has no formula totals; GetCancelamentosDisplayName follows
        /// the same rule.
        /// </summary>
        public string GetExecucoesDisplayName()
        {
            if (_cpu.Relatorio.Totais.Formulas.Count == 0)
            {
                return null;
            }
            return "Total de Execuções";
        }
        [Category("Formulas")]
        [Display(Name = "{GetCancelamentosDisplayName}")]
        [CustomRange(typeof(int), 0, 65535)]
        public int Cancelamentos => _cpu.Relatorio.Totais.TotalFormulas.Cancelamentos;

        public string GetCancelamentosDisplayName()
        {
            if (_cpu.Relatorio.Totais.Formulas.Count == 0)
            {
                return null;
            }
            return "Total de Cancelamentos";

        }
        [Category("Formulas")]
        [Display(Name = "{GetFormulaDisplayName}")]
        public List<TotalFormulaViewModel> Formulas { get; }

        /// <summary>
        /// Labels dosador idx with the product at the same index, numbered from one: idx 0 gives
        /// "1. " followed by the first product's text. Produtos needs an entry for every dosador
        /// index read.
        /// </summary>
        public string GetDosadorDisplayName(int idx)
        {
            return $"{idx + 1}. {_cpu.Cadastro.Produtos[idx].s}";
        }

        /// <summary>
        /// Same format as GetFormulaDisplayName, but without its empty-list check.
        /// </summary>
        public string GetAllTotalFormulaDisplayName(int idx)
        {
            return $"{idx + 1}. {_cpu.Formulas[idx].Nome}";
        }
        /// <summary>
        /// Returns null when the CPU has no formulas; otherwise idx 1 gives "2. " plus the second
        /// formula's name.
        /// </summary>
        public string GetFormulaDisplayName(int idx)
        {
           if(_cpu.Formulas.Count == 0)
            {
                return null;
            }
            return $"{idx + 1}. {_cpu.Formulas[idx].Nome}";
        }


    }

}
