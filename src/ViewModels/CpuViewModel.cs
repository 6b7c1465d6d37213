/*
 * Wraps a CpuDM for the editor screens. Its child view models (cadastro, parameters, report,
 * formula list and selected formula) are created on first access and dropped when a clear or an
 * import replaces the data behind them. Formula, report and clear commands call the model and
 * route destructive actions through DialogUtils confirmations. Removing or moving a formula first
 * asks the model whether any affected formula has recorded executions, and goes ahead only after a
 * Yes. The text of each step line shown in lists is built here from the cadastro names and the
 * parameters.
 */
using System;
using System.Linq;

using Sharp.Infra.Common;
using Sharp.Infra.ViewModelHelpers;
using Sharp.Domain.Models;
using Sharp.Domain.DomainModels;
using Sharp.Domain.Common;
using Sharp.Domain.UsesCases;

namespace Sharp.Domain.ViewModels
{    
	public class CpuViewModel : BaseViewModel<CpuDM>
	{
        private FormulaViewModel _selectedFormula;
        private FormulasViewModel _formulas;
        private CadastroViewModel _cadvm;
        private ParamsViewModel _paramsVm;
        private RelatorioViewModel _relatVm;

        private void Initialize()
        {
            // DisplayMemberDelegate is set through the type, so the most recently constructed
            // CpuViewModel formats the step text for every PassoViewModel.
            PassoViewModel.DisplayMemberDelegate = this.DisplayMemberPasso;
        }
		//Construtores
        public CpuViewModel(CpuDM cpu) : base(cpu)
		{
            Initialize();
        }

        /// <summary>
        /// Starts from a blank model built from a CpuInfo, for use when no board or file is loaded.
        /// </summary>
        public CpuViewModel()
            : base(CpuDM.Build(new Models.CpuInfo("Novo arquivo de cpu")))
        {
            Initialize();
        }
		
		// Propriedades

		public CpuInfo Info
        {
            get => this.Model.Info;
        }

        public CadastroViewModel Cadastro
        {
            get
            {
                if(_cadvm == null)
                {
					_cadvm = new CadastroViewModel(this.Model) ;
				}
                return _cadvm;
            }
        }
		
                
        
        #region FormulaAtual
        /// <summary>
        /// Builds one list line: the text for the step kind, chosen by Id, after the step's 1-based
        /// position in the selected formula. Positions from 10 up get one extra space after the
        /// dot, so a step at index 11 reads "12.  " and then the kind text.
        /// </summary>
        private string DisplayMemberPasso(PassoViewModel passoVm)
        {
            string str = "";
            // An Id not listed here leaves the kind text empty, but the position number is still
            // shown.
            switch (passoVm.Id) {
                case PassoId.Indefinido:
                    str = "   ---Vazio---";
                    break;

                case PassoId.Etapa:
                    // Arg1 is a 1-based index into the cadastro lists, here and for products
                    // below, hence the -1.
                    str  = string.Format("Etapa {0}", this.Model.Cadastro.Etapas[passoVm.Arg1-1].s);
                    break;

                case PassoId.Dosagem:
                    if (!this.Model.Params.VolumePorKg)
                    {
                        str = string.Format("   - Dosar {0}ml de {1}", passoVm.Arg2w.ToString(), 
                                                                        this.Model.Cadastro.Produtos[passoVm.Arg1 - 1].s);
                    }
                    else
                    {
                        // With volume per kg, Arg2w holds tenths: 125 gives "12,5ml/kg". Otherwise
                        // Arg2w is shown as whole ml.
                        str = string.Format("   - Dosar {0},{1}ml/kg de {2}", passoVm.Arg2w/10, 
                                                                          passoVm.Arg2w % 10,
                                                                          this.Model.Cadastro.Produtos[passoVm.Arg1 - 1].s);
                    }
                    break;

                case PassoId.Tempo:
                    // Arg2 selects the unit: 0 shows minutes, any other value seconds.
                    str = string.Format("   - Tempo: {0} {1}", passoVm.Arg1.ToString(),
                        passoVm.Arg2 == 0 ? "min." : "s");
                    break;

                case PassoId.AguardaEntrada:
                    str = string.Format("   - Aguardar sinal");
                    break;
            }

            int id = _selectedFormula.IndexOf(passoVm) + 1;
            str =  string.Format("{0}. {1}{2}", (id).ToString(),
                               id < 10 ? "" : " ", 
                               str);
            return str;
        }    
        
        /// <summary>
        /// These forward to the selected formula's editor, so they follow whatever SelectedFormula
        /// holds when they are read.
        /// </summary>
        public RelayCommandAsync<PassoViewModel> InsertPasso => _selectedFormula.InsertPasso;
        public RelayCommandAsync<PassoViewModel> RemovePasso=> _selectedFormula.RemovePasso;
        public StringLcdEdit FormulaNome => _selectedFormula.Nome;

        public FormulaViewModel SelectedFormula
        {
            get {
                    
                // Created empty on first read if Formulas has not already created one.
                if (_selectedFormula == null)
                {
                    _selectedFormula = new FormulaViewModel(this.Model);
                }
                return _selectedFormula;
            }
            set => SetProperty(ref _selectedFormula, value);
        }

        public ParamsViewModel Params
        {
            get
            {
                if (_paramsVm == null)
                {
                    _paramsVm = ParamsViewModel.Create(this.Model);
                }

                return _paramsVm;
            }
        }

        public RelatorioViewModel Relatorio
        {
            get
            {
                if (_relatVm == null)
                {
                    _relatVm = new RelatorioViewModel(Model);                    
                }
                
                return _relatVm;
            }
        }
        #endregion
        #region Info
        public override string DisplayMember
        {
            get => Model.Info.Name;
        }
        #endregion info

        #region FormulasCommands
        private RelayCommandAsync _addFormula;
        /// <summary>
        /// Uses _formulas and _selectedFormula, which exist only after Formulas has been read. The
        /// new formula is added to the model, and the editor is then pointed at the list entry for
        /// index -1.
        /// </summary>
        private void ExecuteAddFormula()
        {
            this.Model.NewFormula();
            this._selectedFormula.Model = this._formulas[-1];
        }
        private bool CanAddFormula()
        {
            // The command is enabled only while fewer than 40 formulas exist.
            return Formulas.Count < Common.Constants.Sharp.Formula.Count;
        }
        public RelayCommandAsync AddFormula
        {
            get
            {
                if (_addFormula == null)
                {
                    _addFormula = new RelayCommandAsync(ExecuteAddFormula, CanAddFormula);
                }

                return _addFormula;
            }
        }

        private RelayCommand _DuplicateFormulaCommand;
        public RelayCommand DuplicateFormulaCommand
        {
            get
            {
                if (_DuplicateFormulaCommand == null)
                {
                    _DuplicateFormulaCommand = new RelayCommand(DuplicateFormulaExecute, CanDuplicateFormulaExecute);
                }
                return _DuplicateFormulaCommand;
            }
        }
        protected virtual void DuplicateFormulaExecute()
        {
            // Copies the Formula under the selected editor and appends it to the model. The
            // selection stays on the original, and nothing happens when no formula is selected.
            if (this.SelectedFormula?.Model != null)
            {
                Formula newForm = new Formula(this.SelectedFormula.Model.Model);
                this.Model.AddFormula(newForm);
            }
        }

        protected virtual bool CanDuplicateFormulaExecute()
        {
            return true;
        }

        //------------
        private RelayCommandAsync<ItemFormulasViewModel> _removeFormula;
        public RelayCommandAsync<ItemFormulasViewModel> RemoveFormula
        {
            get
            {
                if (_removeFormula == null)
                {
                    _removeFormula = new RelayCommandAsync<ItemFormulasViewModel>(ExecuteRemoveFormula);
                }

                return _removeFormula;
            }
        }
        protected void ExecuteRemoveFormula(ItemFormulasViewModel item)
        {
            // If the removed item is the one being edited, the editor moves first: to nothing when
            // it is the only formula, to index -2 when it equals index -1, and to index -1
            // otherwise.
            if (_selectedFormula.Model != null && 
                _selectedFormula.Model.Model == item.Model)
            {
                if (_formulas.Count == 1)
                {
                    _selectedFormula.Model = null;
                }
                else if (item == _formulas[-1])
                {
                    _selectedFormula.Model = _formulas[-2];
                }
                else
                {
                    _selectedFormula.Model = _formulas[-1];
                }
            }
            int index = _formulas.IndexOf(item);

            bool formRemove = true;
            // The check spans the removed index up to the last index of the totals list, since
            // every formula after the removed one changes position. Example: with 10 totals
            // entries, removing index 3 checks 3 to 9.
            var count = (Model.Relatorio.Totais.Formulas.Count - 1);
            if(Model.AnyFormulaWasExecuted(index, count))
            {
                DialogUtils.ClearRelatorioOnFormRemove();
                // Any answer but Yes, including closing the dialog, keeps the formula.
                if(DialogUtils.LastResult != System.Windows.MessageBoxResult.Yes)
                {
                    formRemove = false;
                }
            }
            if(formRemove)
            {
                this.Model.RemoveFormula(index);
            }
        }

        private RelayCommand _apagarTotais;

        public RelayCommand ApagarTotais
        {
            get
            {
                if (_apagarTotais == null)
                {
                    _apagarTotais = new RelayCommand(this.ExecuteApagarTotais,
                                                     this.CanExecuteApagarTotais);
                }
                return _apagarTotais;
            }
        }

        private bool _apagarTotaisEn =  false;

        private void ExecuteApagarTotais()
        {
            // The clearing is passed as a callback, and DialogUtils.ClearRelatorio decides whether
            // to run it; ClearReportCommand does the same.
            DialogUtils.ClearRelatorio(() =>
            {
                Model.ClearRelatorio();
            });
        }

        private bool CanExecuteApagarTotais()
        {
            return true;
        }

        private RelayCommand _RemoveFormulasCommand;
        public RelayCommand RemoveFormulasCommand
        {
            get
            {
                if (_RemoveFormulasCommand == null)
                {
                    _RemoveFormulasCommand = new RelayCommand(RemoveFormulasExecute, CanRemoveFormulasExecute);
                }
                return _RemoveFormulasCommand;
            }
        }

        protected virtual void RemoveFormulasExecute()
        {
            // After the model loses all formulas, the editor is detached so it holds no removed
            // formula.
            DialogUtils.ClearFormulas(() =>
            {
                this.Model.RemoveFormulas();
                this.SelectedFormula.Model = null;
            });
        }

        protected virtual bool CanRemoveFormulasExecute()
        {
            return true;
        }
        #endregion

        #region OptionsCommands

        private RelayCommand _ClearCommand;

        public RelayCommand ClearCommand
        {
            get
            {
                if (_ClearCommand == null)
                {
                    _ClearCommand = new RelayCommand(ClearExecute, CanClearExecute);
                }
                return _ClearCommand;
            }
        }

        protected virtual void ClearExecute()
        {
            DialogUtils.ClearAll(() =>
            {
                this.Model.Clear();
                this.SelectedFormula.Model = null;
                // Cached parameter and report view models are dropped so their next read rebuilds
                // them from the cleared model; the cadastro and formula list view models are kept.
                this._paramsVm = null;
                this._relatVm = null;
            });                 
        }

        protected virtual bool CanClearExecute()
        {
            return true;
        }

        private RelayCommand _ClearReportCommand;

        public RelayCommand ClearReportCommand
        {
            get
            {
                if (this._ClearReportCommand == null)
                {
                    this._ClearReportCommand = new RelayCommand(ClearReportExecute, CanClearReportExecute);
                }
                return _ClearReportCommand;
            }
        }

        protected virtual void ClearReportExecute()
        {
            DialogUtils.ClearRelatorio(() =>
            {
                Model.ClearRelatorio();
            });
        }

        protected virtual bool CanClearReportExecute()
        {
            return true;
        }

        private RelayCommand<string> _ImportDataCommand;

        public RelayCommand<string> ImportDataCommand
        {
            get
            {
                if (this._ImportDataCommand == null)
                {
                    this._ImportDataCommand = new RelayCommand<string>(ImportDataExecute, CanImportDataExecute);
                }

                return _ImportDataCommand;
            }
        }

        protected virtual void ImportDataExecute(string path)
        {
            try
            {
                // The file is loaded into a separate CpuDM, and the use case brings its data into
                // the current model. Only after that succeeds are the cached child view models
                // dropped, so they rebuild from the new data, and the editor is replaced by an empty
                // one; _formulas is kept, and a failure leaves every cache as it was.
                ImportCpuDataUseCase uCase = new ImportCpuDataUseCase(CpuDM.Build(path), Model);

                uCase.Execute();
                this._cadvm = null;
                this._relatVm = null;
                this._paramsVm = null;
                this.SelectedFormula = new FormulaViewModel(this.Model);
            }
            catch (VersionNotSupportedException ex)
            {
                // Version errors get their own dialog showing the file's CpuInfo; every other
                // failure shows its message in a generic error.
                DialogUtils.VersaoNaoSuportada(ex.CpuInfo);
            }
            catch (Exception ex)
            {
                DialogUtils.Err("Erro ao importar arquivo\n\n" + ex.Message);
            }
        }

        protected virtual bool CanImportDataExecute(string path)
        {
            return true;
        }

        #endregion
        #region  formulas
        public FormulasViewModel Formulas
        {
            get 
            {
                // The first read builds the list and also replaces the selected editor with one
                // for the first formula, or with an empty editor when there are none.
                if (this._formulas == null)
                {
                    this._formulas = new FormulasViewModel(this.Model);
                    if (_formulas.Count > 0)
                    {
                        this._selectedFormula = new FormulaViewModel(_formulas.First(), this.Model);
                    }
                    else
                    {
                        this._selectedFormula = new FormulaViewModel(this.Model);
                    }
                }

                return _formulas;
            }
        }
        /// <summary>
        /// Asks the model about the positions from oldIndex to newIndex, since a move shifts all of
        /// them; a move from 2 to 5 checks 2 to 5. Returns false when the user declines and the
        /// model is unchanged, and true once the model has moved the formula.
        /// </summary>
        public bool MoveFormula(int oldIndex, int newIndex)
        {
            bool result = true;
            if (Model.AnyFormulaWasExecuted(oldIndex, newIndex))
            {
                DialogUtils.ClearRelatorioOnFormMove();
                if (DialogUtils.LastResult != System.Windows.MessageBoxResult.Yes)
                {
                    result = false;
                }
            }
            if (result)
            {
                Model.MoveFormula(oldIndex, newIndex);
            }
            return result;
        }
        #endregion
    }
}
