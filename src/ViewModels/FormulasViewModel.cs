/*
 * Exposes a CPU's formulas as view models. FormulasViewModel keeps ItemFormulasViewModel wrappers
 * over cpu.Formulas and rebuilds them when the CPU reports formulas added, removed, moved or
 * removed in bulk. FormulaViewModel edits one chosen item: it wraps the item's steps in a
 * PassosProxyList and shares one PassoEditViewModel for the selected step. When that editor
 * changes a step's type, it calls back here so the list can grow or trim its trailing undefined
 * blank step.
 */
using Sharp.Domain.DomainModels;
using Sharp.Domain.Models;
using Sharp.Infra.Common;
using Sharp.Infra.ViewModelHelpers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Sharp.Domain.ViewModels
{
    public class FormulaViewModel : BaseViewModel<ItemFormulasViewModel>
    {
        private PassosProxyList _passos;
        private PassoEditViewModel _selectedPasso;
        private CpuDM _cpu;
        private StringLcdEdit _nome;
        private RelayCommandAsync<PassoViewModel> _insertPasso;
        private RelayCommandAsync<PassoViewModel> _RemovePasso;

        /// <summary>
        /// Points the editor at Model.Model: it copies the name, pads the step list, then repoints
        /// the proxy and the selected-step editor. It expects a non-empty step list, since it reads
        /// both the last and the first entry. A blank Passo is appended only when the last step
        /// already has a defined Id and Count is below Capacity. A list that already ends in an
        /// undefined step is left as it is.
        /// </summary>
        protected void Initialize()
        {
            Nome.Value = Model.Model.Nome;
            var passos = Model.Model.Passos;
            if (passos[passos.Count - 1].Id != PassoId.Indefinido && passos.Count < passos.Capacity)
            {
                passos.Add(new Passo());
            }
            // The proxy and the step editor are created once and then repointed, so Passos and
            // SelectedPasso return the same objects before and after a model change.
            if (_passos == null)
            {
                _passos = new PassosProxyList(passos);
            }
            else
            {
                _passos.Model = passos;
            }

            if (_selectedPasso == null)
            {
                // OnIdChanged is hooked only here, when the editor is first built, and so it stays
                // attached for every later formula.
                _selectedPasso = new PassoEditViewModel(_passos[0], _cpu);
                _selectedPasso.OnIdChanged = OnIdChangedHandler;
            }
            // Editing always restarts at the first step, including on the first call, where the
            // editor was just built with that same step.
            _selectedPasso.Model = _passos[0];
        }
        public FormulaViewModel(ItemFormulasViewModel f, CpuDM cpu) : base(f)
        {
            _cpu = cpu;
            Initialize();
        }

        /// <summary>
        /// Leaves Model null and skips Initialize, so Passos and SelectedPasso stay null until a
        /// non-null Model is assigned.
        /// </summary>
        public FormulaViewModel(CpuDM cpu): base (null)
        {
            _cpu = cpu;
        }

        /// <summary>
        /// Read/write callback for the name editor. A non-null value is stored as the formula's
        /// name and the item's display is refreshed; null only reads. Either way it returns the
        /// current name.
        /// </summary>
        private object ExchangeNome(object o)
        {
            if(o != null)
            {
                Model.Model.Nome = (string)o;
                Model.RefreshDisplay();
            }
            return Model.Model.Nome;
        }

        public StringLcdEdit Nome
        {
            get
            {
                // Built on first read with ExchangeNome as its callback. Initialize reads it, so
                // the first Initialize call is what creates it.
                return _nome ?? (_nome = new StringLcdEdit(LcdCharsMask.Additional, 1, 16, ExchangeNome));
            }
        }

        /// <summary>
        /// Asks the proxy to insert at the given step's current position, as reported by IndexOf.
        /// </summary>
        private void Insert(PassoViewModel passo)
        {
            _passos.Insert(_passos.IndexOf(passo));
        }

        /// <summary>
        /// Insertion is refused for a null step, when the proxy reports no room, for the entry the
        /// proxy returns at index -1, and while the list holds a single step.
        /// </summary>
        private bool CanInsert(PassoViewModel passo)
        {
            if(passo == null)
            {
                return false;
            }
            if (_passos.CanAdd() == false)
            {
                return false;
            }
            if(passo == _passos[-1])
            {
                return false;
            }
            if(_passos.Count == 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Both commands are created on first read and the same instance is reused afterwards;
        /// CanInsert and CanRemove decide whether each can run.
        /// </summary>
        public RelayCommandAsync<PassoViewModel> InsertPasso
        {
            get
            {
                if (_insertPasso == null)
                {
                    _insertPasso = new RelayCommandAsync<PassoViewModel>(Insert, CanInsert);
                }
                return _insertPasso;
            }
        }

        private void Remove(PassoViewModel passo)
        {
            _passos.Remove(passo);
        }

        /// <summary>
        /// Removal is refused only for a null step and for the entry the proxy returns at index -1,
        /// which insertion also excludes.
        /// </summary>
        private bool CanRemove(PassoViewModel passo)
        {
            if (passo == null)
            {
                return false;
            }
            if (passo == _passos[-1])
            {
                return false;
            }
            return true;
        }

        public RelayCommandAsync<PassoViewModel> RemovePasso
        {
            get
            {
                if (_RemovePasso == null)
                {
                    _RemovePasso = new RelayCommandAsync<PassoViewModel>(Remove, CanRemove);
                }
                return _RemovePasso;
            }
        }

        public int IndexOf(PassoViewModel p)
        {
            return _passos.IndexOf(p);
        }

        public PassosProxyList Passos => _passos;

        /// <summary>
        /// Runs after the step editor changes a step's type. When the last step now has a defined
        /// Id, a blank step is added if the proxy has room. For example, a list ending Etapa,
        /// Indefinido whose last entry becomes Dosagem gains a new blank at the end. When the last
        /// step is undefined and the proxy's entry at -2 is also undefined, the entry at -1 is
        /// removed; a single-step list is never trimmed.
        /// </summary>
        private void OnIdChangedHandler()
        {
            if (_passos.Last().Id != PassoId.Indefinido)
            {
                if (_passos.CanAdd())
                {
                    _passos.Add();
                }
            }
            else
            {
                if (_passos.Count > 1)
                {
                    if (_passos[-2].Id == PassoId.Indefinido)
                    {
                        _passos.Remove(_passos[-1]);
                    }
                }
            }
        }

        public PassoEditViewModel SelectedPasso
        {
            get { return _selectedPasso; }
            set { SetDisplayProperty(ref _selectedPasso, value); }
        }

        public override string DisplayMember => Model.Model.Nome;

        /// <summary>
        /// Null clears the model without re-initializing, and assigning the current item does
        /// nothing. A different non-null item re-runs Initialize before the change is raised.
        /// </summary>
        public override ItemFormulasViewModel Model
        {
            get { return base.Model; }
            set
            {
                if (value == null)
                {
                    base.Model = value;
                }
                else if (base.Model != value)
                {
                    base.Model = value;
                    Initialize();                    
                    base.OnPropertyChanged();
                }
            }
        }

    }

    public class ItemFormulasViewModel: BaseViewModel<Formula>
    {

        public ItemFormulasViewModel(Formula model) : base(model)
        { }

        public override string DisplayMember => Model.Nome;

    }
    /// <summary>
    /// Item collection built over cpu.Formulas, which subscribes to the CPU's PropertyChanged in
    /// its constructor.
    /// </summary>
    public class FormulasViewModel : ViewModelCollection<ItemFormulasViewModel, IList<Formula>, Formula>
    {
        private CpuDM _cpu;

        public FormulasViewModel(CpuDM cpu) : base(cpu.Formulas)
        {
            _cpu = cpu;
            _cpu.PropertyChanged += OnCpuPropertyChanged;
        }

        /// <summary>
        /// Only these four formula-list notifications trigger Update; any other property name is
        /// ignored.
        /// </summary>
        protected void OnCpuPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(CpuDM.AddFormula):
                    Update();
                    break;
                case nameof(CpuDM.RemoveFormula):
                    Update();
                    break;
                case nameof(CpuDM.MoveFormula):
                    Update();
                    break;
                case nameof(CpuDM.RemoveFormulas):
                    Update();
                    break;
            }
        }

        /// <summary>
        /// Factory the base collection uses to wrap each Formula in an ItemFormulasViewModel.
        /// </summary>
        protected override ItemFormulasViewModel NewVm(Formula model)
        {
            return new ItemFormulasViewModel(model);
        }

        public void RemoveAll()
        {
            Clear();
        }

    }
}
