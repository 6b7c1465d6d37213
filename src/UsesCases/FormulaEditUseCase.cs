/*
 * Edits a working copy of one formula's steps held in the CPU model. The constructor converts the
 * stored `Passo` models into editable step view models and adds a trailing blank step. The insert,
 * remove and step-type edits act only on that collection, and `SaveExecute` converts it back,
 * replacing the formula's step list and name. The constructor also points the static name lookups
 * of `EtapaPasso` and `DosagemPassoBase` at this instance's CPU register, so step labels read
 * product and stage names from it.
 */
using Sharp.Domain.DomainModels;
using Sharp.Domain.Models;
using Sharp.Domain.ViewModels;
using Sharp.Domain.ViewModels.Passos;
using Sharp.Infra.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Sharp.Domain.UsesCases {

    public class FormulaEditUseCase : BindableBase{
        /// <summary>
        /// Cap on the step count: `MantemUltimoPassoVazio` stops appending the blank step once it
        /// is reached, and `CanInsert` refuses to insert at it.
        /// </summary>
        protected const int MaxPassos = 100;

        protected readonly CpuDM _cpu;
        protected readonly int _formulaIndex;

        protected BindableCollection<PassoBase> _editingFormula;
        protected String _nome;
        protected PassoBase _selectedPasso;

        public FormulaEditUseCase(CpuDM cpu, int formulaIndex) {
            _formulaIndex = formulaIndex;
            _cpu = cpu;

            // The name is copied into the editable property; the formula's own name changes only
            // when `SaveExecute` runs.
            Nome = _cpu.Formulas[_formulaIndex].Nome;

            // These delegates are static and shared by all step view models, so the use case
            // constructed most recently supplies the names every step displays.
            EtapaPasso.GetEtapaName = GetEtapa;
            DosagemPassoBase.GetProdutoName = GetProduto;

            Populate();

            // The first step starts out selected, so the selection-driven commands have a target.
            _selectedPasso = _editingFormula[0];
        }

        #region Auxiliares

        /// <summary>
        /// Stage numbers are 1-based: stage 1 reads `Etapas[0]`. The argument must be a boxed
        /// `Byte` for the unboxing cast to succeed.
        /// </summary>
        protected String GetEtapa(Object num) {
            return _cpu.Cadastro.Etapas[(Byte)num - 1].s;
        }

        /// <summary>
        /// For example, `num` 3 gives the name from `Produtos[2]` followed by " (D3)".
        /// </summary>
        protected String GetProduto(Object num) {
            return $"{_cpu.Cadastro.Produtos[(Byte)num - 1].s} (D{num})";
        }

        /// <summary>
        /// Keeps a blank slot at the end of the list for choosing a new step type. Nothing is added
        /// when the last step is already blank or the list has reached `MaxPassos`.
        /// </summary>
        protected void MantemUltimoPassoVazio() {
            if (_editingFormula.Last().Type != PassoId.Indefinido && _editingFormula.Count < MaxPassos)
                _editingFormula.Add(new IndefinidoPasso());
        }

        protected PassoBase NewPassoDTO(Passo model) { 
            // The CPU's `VolumePorKg` flag makes the factory build the ml/kg dosage view model
            // instead of the plain ml one.
            return new PassoDTOFactory(model, _cpu.Params.VolumePorKg).GetPasso();
        }

        protected PassoBase NewPassoDTO(PassoId id) {
            return new PassoDTOFactory(id, _cpu.Params.VolumePorKg).GetPasso();
        }

        #endregion

        protected void Populate() {
            // `Select` is lazy; the factory runs once per stored step while the collection
            // constructor enumerates it.
            var passos = _cpu.Formulas[_formulaIndex].Passos.Select(x => NewPassoDTO(x));
            _editingFormula = new BindableCollection<PassoBase>(passos);
            MantemUltimoPassoVazio();
        }

        public BindableCollection<PassoBase> EditingFormula { get { return _editingFormula; } }

        [Display(Name = "Nome")]
        [StringLcd(LcdCharsMask.Printable, 1, 16)]
        public String Nome {
            get { return _nome; }
            set { SetProperty(ref _nome, value, "Nome"); }
        }

        public PassoBase SelectedPasso {
            get { return _selectedPasso; }
            set { SetProperty(ref _selectedPasso, value, "SelectedPasso"); }
        }

        [Display(Name = "Passo")]
        [EnumOptions(typeof(PassoId), 1)]
        public PassoId SelectedPassoId {
            get { return _selectedPasso.Type; }
            // Changing the type swaps in a new default step of that type at the same index, so the
            // old step's values are discarded. The new step is then selected, and a fresh blank
            // step is appended if the replaced one was the trailing blank.
            set {
                if (value != _selectedPasso.Type) {
                    var selectedIndex = _editingFormula.IndexOf(_selectedPasso);
                    _editingFormula[selectedIndex] = NewPassoDTO(value);
                    SelectedPasso = _editingFormula[selectedIndex];

                    MantemUltimoPassoVazio();

                    OnPropertyChanged("SelectedPassoId");
                }
            }
        }

        #region Insert command

        private void Insert() {
            // The blank step goes in at the selected step's index, which pushes the selected step
            // one place down.
            _editingFormula.Insert(_editingFormula.IndexOf(_selectedPasso), new IndefinidoPasso());
        }

        private bool CanInsert() {
            if (_selectedPasso == null)
                return false;

            if (_selectedPasso == _editingFormula[-1])
                return false;

            if (_editingFormula.Count == MaxPassos)
                return false;

            return true;
        }

        RelayCommandAsync _insertPasso;
        public RelayCommandAsync InsertPassoCommand {
            get {
                if (_insertPasso == null)
                    _insertPasso = new RelayCommandAsync(Insert, CanInsert);
                return _insertPasso;
            }
        }

        #endregion

        #region Remove command

        RelayCommandAsync _RemovePassoCommand;
        public RelayCommandAsync RemovePassoCommand {
            get {
                if (_RemovePassoCommand == null)
                    _RemovePassoCommand = new RelayCommandAsync(RemovePassoExecute, CanRemovePassoExecute);
                return _RemovePassoCommand;
            }
        }

        protected virtual void RemovePassoExecute() {
            _editingFormula.Remove(_selectedPasso);
        }

        protected virtual bool CanRemovePassoExecute() {
            if (_selectedPasso == null)
                return false;

            if (_selectedPasso == _editingFormula[-1])
                return false;

            // Refuses removal when only one step is left, so the list is never emptied.
            if (_editingFormula.Count == 1)
                return false;

            return true;
        }

        #endregion

        #region Salvar command

        RelayCommand _SaveCommand;
        public RelayCommand SaveCommand {
            get {
                if (_SaveCommand == null)
                    _SaveCommand = new RelayCommand(SaveExecute, CanSaveExecute);
                return _SaveCommand;
            }
        }

        protected virtual void SaveExecute() {
            var formula = _cpu.Formulas[_formulaIndex];

            // Every step is converted, including the trailing blank, which is stored as an
            // `Indefinido` model. The query is lazy but reads only `_editingFormula`, so clearing
            // `formula.Passos` before `AddRange` enumerates it does not affect the result.
            var passosModel = _editingFormula.Select(x => new PassoModelFactory(x).GetPasso());

            formula.Passos.Clear();
            formula.Passos.AddRange(passosModel);
            formula.Nome = _nome;
        }

        protected virtual bool CanSaveExecute() {
            return true;
        }
        #endregion
    }
}
