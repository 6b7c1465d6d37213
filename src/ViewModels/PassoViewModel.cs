/*
 * Builds the view models for one formula step. PassoViewModel exposes a Passo's Id and arguments.
 * An editor derived from PassoEditorBase is chosen by Id; it forces the step into that type with
 * default arguments and lists range or option editors that write back through Exchange callbacks.
 * PassoEditViewModel combines a step-type selector with the current editor's items, swaps the
 * editor when the type changes and then invokes OnIdChanged.
 */
using Sharp.Domain.Models;
using Sharp.Domain.DomainModels;
using Sharp.Infra.Common;
using Sharp.Infra.Services.Services;
using Sharp.Infra.ViewModelHelpers;
using System;
using System.Collections.Generic;

namespace Sharp.Domain.ViewModels
{
    public class PassoIdViewModel : BaseViewModel<PassoId>
    {
        public PassoIdViewModel(PassoId model): base(model)
        {}

        /// <summary>
        /// Maps each known step type to its label; any other value, Indefinido included, falls
        /// through to the default label.
        /// </summary>
        public override string DisplayMember
        {
            get
            {
                switch(Model)
                {
                    case PassoId.Etapa:
                        return "Etapa";
                    case PassoId.Dosagem:
                        return "Dosagem";
                    case PassoId.AguardaEntrada:
                        return "Aguardar sinal";
                    case PassoId.Tempo:
                        return "Tempo";
                    default:
                        return "- Indefinido -";
                }
            }
        }
    }
    public class PassoViewModel: BaseViewModel<Passo>
    {
        public delegate string ShowDisplayMember(PassoViewModel passoVw);
        /// <summary>
        /// Static, so one formatter serves every step. It must be assigned before DisplayMember is
        /// read, because invoking a null delegate throws NullReferenceException.
        /// </summary>
        public static ShowDisplayMember DisplayMemberDelegate;

        public PassoViewModel(Passo passo) : base(passo)
        {}

        public PassoId Id
        {
            get { return Model.Id; }
            set { Model.Id = value; }
        }

        public byte Arg1
        {
            get { return Model.Arg1; }
            set { Model.Arg1 = value; }
        }

        public byte Arg2
        {
            get { return Model.Arg2; }
            set { Model.Arg2 = value; }
        }
        public ushort Arg2w
        {
            get { return Model.Arg2w; }
            set { Model.Arg2w = value; }
        }

        /// <summary>
        /// Each Set overload writes the Id and zeroes the arguments not passed, and none of them
        /// writes Arg2 directly. The byte a2 overload widens a2 into Arg2w, so Set(Tempo, 1, 0)
        /// leaves Arg1 = 1 and Arg2w = 0.
        /// </summary>
        public void Set(PassoId id)
        {
            Model.Id = id;
            Model.Arg1 = 0;
            Model.Arg2w = 0;
        }

        public void Set(PassoId id, byte a1)
        {
            Model.Id = id;
            Model.Arg1 = a1;
            Model.Arg2w = 0;
        }
        public void Set(PassoId id, byte a1, byte a2)
        {
            Model.Id = id;
            Model.Arg1 = a1;
            Model.Arg2w = a2;
        }

        public void Set(PassoId id, byte a1, ushort a2)
        {
            Model.Id = id;
            Model.Arg1 = a1;
            Model.Arg2w = a2;
        }



        public override string DisplayMember
        {
            get
            {
                return DisplayMemberDelegate(this);
            }
        }

        /// <summary>
        /// Replacing the step raises a display change only when the new value is a different
        /// object.
        /// </summary>
        public override Passo Model
        {
            get { return base.Model; }
            set
            {
                if (base.Model != value)
                {
                    base.Model = value;
                    OnDisplayPropertyChanged();
                }
            }
        }

    }

    /// <summary>
    /// Holds the step being edited and the edit items a subclass builds in its constructor.
    /// GetPropertiesEditSettings returns that array itself, which stays null for
    /// IndefinidoPassoEditVm and AguardarSinalPassoEditVm because they build none.
    /// </summary>
    public abstract class PassoEditorBase: IEditableViewModel, IPropertiesEditables
    {
        protected PassoViewModel _vm;
        protected ItemUiEdit[] _edit;

        public PassoEditorBase(PassoViewModel p)
        {
            _vm = p;
        }

        public IDisplayableMember Model
        {
            get { return _vm; }
            // Accepts only a PassoViewModel; any other value throws InvalidCastException.
            set { _vm = (PassoViewModel)value; }
        }

        public ItemUiEdit[] GetPropertiesEditSettings()
        {
            return _edit;
        }
    }

    public class IndefinidoPassoEditVm : PassoEditorBase
    {
        public IndefinidoPassoEditVm(PassoViewModel p) : base(p)
        {
            // Constructing an editor converts the step: if its Id differs, it is reset to this
            // type with zeroed arguments.
            if (p.Id != PassoId.Indefinido)
                p.Set(PassoId.Indefinido);
        }

    }

    public class AguardarSinalPassoEditVm : PassoEditorBase
    {
        public AguardarSinalPassoEditVm(PassoViewModel p) : base(p)
        {
            if (p.Id != PassoId.AguardaEntrada)
                p.Set(PassoId.AguardaEntrada);
        }
    }

    public class EtapaPassoEditVm : PassoEditorBase
    {
        /// <summary>
        /// Arg1 selects an etapa from 1 to 20, offered through the etapas option list.
        /// </summary>
        public const byte Min = 1;
        public const byte Max = 20;
        /// <summary>
        /// A non-null value must be a boxed byte, since unboxing another numeric type throws
        /// InvalidCastException. It is stored in Arg1 and the step's display is refreshed; null
        /// only reads. It always returns the current Arg1.
        /// </summary>
        private object ExchangeArg1(object value)
        {
            if (value != null)
            {
                _vm.Arg1 = (byte)value;
                _vm.RefreshDisplay();
            }
            return _vm.Arg1;
        }

        public EtapaPassoEditVm(PassoViewModel p, IEnumerable<StringObj> etapas) : base(p)
        {
            // A step of another type becomes an Etapa with Arg1 = 1, the lowest allowed value.
            if (p.Id != PassoId.Etapa)
                p.Set(PassoId.Etapa, 1);

            OptNumEdit etapasEdit = new OptNumEdit(Min, Max, etapas, ExchangeArg1);
            ValInfo etapasInfo = new ValInfo("Etapa", "Define o texto da etapa da receita");
            ValUiEdit etapasValEdit = new ValUiEdit(etapasEdit, etapasInfo);

            _edit = new ValUiEdit[] { etapasValEdit };
        }
    }

    public class DosagemPassoEditVm : PassoEditorBase
    {
        /// <summary>
        /// Arg1 is the product number, 1 to 8; Arg2w is the quantity, 1 to 9999.
        /// </summary>
        public const byte ProdMin = 1;
        public const byte ProdMax = 8;

        public const byte VolMin = 1;
        public const ushort VolMax = 9999;


        private object ExchangeArg1(object value)
        {
            if (value != null)
            {
                _vm.Arg1 = (byte)value;
                _vm.RefreshDisplay();
            }
            return _vm.Arg1;
        }
        /// <summary>
        /// Writes the quantity to Arg2w, so the value must be a boxed ushort.
        /// </summary>
        private object ExchangeArg2(object value)
        {
            if (value != null)
            {
                _vm.Arg2w = (ushort)value;
                _vm.RefreshDisplay();
            }
            return _vm.Arg2w;
        }
        public DosagemPassoEditVm(PassoViewModel p, IEnumerable<StringObj> produtos, bool isVolMlKg) : base(p)
        {
            // A new Dosagem step starts with product 1 and quantity 1, set through the byte
            // overload of Set.
            if (p.Id != PassoId.Dosagem)
                p.Set(PassoId.Dosagem, 1, 1);

            // Wraps each product so its label is numbered from one by position; for example, the
            // product Find places at position 2 shows as "3. " followed by its text. The position
            // is recomputed on every label request from the captured produtos sequence. The loop
            // advances the enumerator exactly as many times as Count() reported.
            var wProdutos = new DisplayMemberWrapper[produtos.Count()];
            var x = produtos.GetEnumerator();
            for(int i = 0;i < wProdutos.Length;i++)
            {
                x.MoveNext();
                var w = new DisplayMemberWrapper(x.Current);
                wProdutos[i] = w;
                w.DisplayStrategy = o => { int pos = produtos.Find(o); return $"{pos + 1}. {(o as StringObj).s}"; };
            }


            OptNumEdit produtosEdit = new OptNumEdit(ProdMin, ProdMax, wProdutos, ExchangeArg1);
            ValInfo produtosInfo = new ValInfo("Produto", "Produto que será dosado", null);
            ValUiEdit produtosValEdit = new ValUiEdit(produtosEdit, produtosInfo);

            IValEdit volDosagemEdit;
            ValInfo volDosagemInfo;

            // The CPU's VolumePorKg flag picks the quantity editor. It is either a plain ushort
            // range labelled in ml, or the decimal-style range editor over the same 1 to 9999
            // bounds labelled in ml/kg; both write through ExchangeArg2.
            if (!isVolMlKg)
            {
                volDosagemEdit = new RangeEdit<ushort>(VolMin, VolMax, ExchangeArg2);
                volDosagemInfo = new ValInfo("Quantidade (ml)", "Quantidade que será dosada", null);
            }
            else
            {
                volDosagemEdit = new RangeIntAsDecimaEdit(typeof(ushort), VolMin, VolMax, 1, ExchangeArg2);
                volDosagemInfo = new ValInfo("Quantidade (ml/kg)", "Quantidade que será dosada", null);
            }            
            ValUiEdit volDosagemValEdit = new ValUiEdit(volDosagemEdit, volDosagemInfo);

            _edit = new ValUiEdit[] { produtosValEdit, volDosagemValEdit };
        }

    }

    public class TempoPassoEditVm : PassoEditorBase
    {
        /// <summary>
        /// Arg1 holds the time, 1 to 250; Arg2 holds the unit index, 0 or 1.
        /// </summary>
        public const byte TempoMin = 1;
        public const byte TempoMax = 250;

        public const byte UnitMin = 0;
        public const byte UnitMax = 1;


        private object ExchangeArg1(object value)
        {
            if (value != null)
            {
                _vm.Arg1 = (byte)value;
                _vm.RefreshDisplay();
            }
            return _vm.Arg1;
        }
        /// <summary>
        /// Unlike DosagemPassoEditVm, this writes the byte Arg2, not Arg2w.
        /// </summary>
        private object ExchangeArg2(object value)
        {
            if (value != null)
            {
                _vm.Arg2 = (byte)value;
                _vm.RefreshDisplay();
            }
            return _vm.Arg2;
        }

        public TempoPassoEditVm(PassoViewModel p) : base(p)
        {
            // A step of another type becomes Tempo with time 1 and unit 0.
            if(p.Id != PassoId.Tempo)
                p.Set(PassoId.Tempo, 1, 0);

            RangeEdit<byte> tempoEdit = new RangeEdit<byte>(TempoMin, TempoMax, ExchangeArg1);
            ValInfo tempoInfo = new ValInfo("Tempo", "Aguardar um tempo antes de executar o próximo passo");
            ValUiEdit tempoValEdit = new ValUiEdit(tempoEdit, tempoInfo);


            // The option order fixes the unit codes: 0 is Minutos and 1 is Segundos.
            string[] tempoUnits = {"Minutos","Segundos"};
            OptNumEdit unitEdit = new OptNumEdit(UnitMin, UnitMax, tempoUnits, ExchangeArg2);
            ValInfo unitInfo = new ValInfo("Unidade");
            ValUiEdit unitValEdit = new ValUiEdit(unitEdit, unitInfo);


            _edit = new ValUiEdit[] { tempoValEdit, unitValEdit };
        }
    }

    /// <summary>
    /// Two-part editor for the selected step: _editArgs[0] chooses the step type from _idOpts, and
    /// _editArgs[1] is a group holding the current type editor's items.
    /// </summary>
    public class PassoEditViewModel : BindableBase, IEditableItemViewModel
    {
        private PassoIdViewModel _idvm;
        private OptNumEdit _idOptEdit;
        private PassoViewModel _vm;
        private PassoEditorBase _editor;

        public System.Action RefreshItem { get; set; }
        public System.Action RefreshEditor { get; set; }

        /// <summary>
        /// Invoked only after the selector actually changes the step's type, once the new editor
        /// exists and the display has been refreshed.
        /// </summary>
        public System.Action OnIdChanged { get; set; }

        private ItemUiEdit[] _editArgs = new ItemUiEdit[2];
        /// <summary>
        /// The array order defines the selector values, from index 0 for Indefinido to index 4 for
        /// Tempo.
        /// </summary>
        private PassoIdViewModel[] _idOpts = {  new PassoIdViewModel(PassoId.Indefinido),
                                                new PassoIdViewModel(PassoId.Etapa),
                                                new PassoIdViewModel(PassoId.Dosagem),
                                                new PassoIdViewModel(PassoId.AguardaEntrada),
                                                new PassoIdViewModel(PassoId.Tempo)
                                              };
        private CpuDM _cpu;

        /// <summary>
        /// On write, the boxed byte value locates the chosen option; this path returns null. Only
        /// if the option's type differs from the step's does it rebuild the editor, which rewrites
        /// the step with default arguments, then refresh the display and call OnIdChanged. On read,
        /// it returns as a byte the position of the option whose type matches the step's Id.
        /// </summary>
        private object ExchangeId(object value)
        {
            if (value != null)
            {
                PassoIdViewModel p = (PassoIdViewModel)_idOpts.Find((byte)value);

                if (_vm.Id != p.Model)
                {
                    UpdateEditor(p.Model);
                    _vm.RefreshDisplay();
                    OnIdChanged?.Invoke();
                }
                return null;
            }
            else
            {
                return (byte)_idOpts.Find(_vm.Id, (l, h) => { return (PassoId)l == ((PassoIdViewModel)h).Model; });
            }
        }

        private void Initialize()
        {
            ValInfo idInfo = new ValInfo("Passo");
            _idOptEdit = new OptNumEdit(0, _idOpts.Length - 1, _idOpts, ExchangeId);
            _editArgs[0] = new ValUiEdit(_idOptEdit, idInfo);
        }
        /// <summary>
        /// Model is set before Initialize, so the type editor fills _editArgs[1] first and the
        /// selector then fills _editArgs[0]. RefreshEditor is still unset at that point.
        /// </summary>
        public PassoEditViewModel(PassoViewModel vm, CpuDM cpu)
        {
            _cpu = cpu;
            _idvm = new PassoIdViewModel(vm.Id);
            Model = vm;
            Initialize();
        }

        /// <summary>
        /// Null is ignored and the previous step is kept. A different step gets an editor chosen
        /// from its own Id, so its arguments stay intact. The exception is an Id matching none of
        /// the four known types, which the default branch resets to Indefinido.
        /// </summary>
        public IDisplayableMember Model
        {
            get { return _vm; }
            set
            {
                if(value == null)
                {
                    return;
                }

                var p = (PassoViewModel)value;
                if (p != _vm)
                {
                    _vm = p;
                    UpdateEditor(_vm.Id);
                    OnPropertyChanged();
                }
            }
        }
        
        /// <summary>
        /// Creates the editor for pid, whose constructor converts _vm to that type if needed. The
        /// group item is created once, and afterwards only its Children are swapped, so
        /// _editArgs[1] stays the same object. RefreshEditor then notifies any listener.
        /// </summary>
        private void UpdateEditor(PassoId pid)
        {
            switch (pid)
            {
                case PassoId.Etapa:
                    _editor = new EtapaPassoEditVm(_vm, _cpu.Cadastro.Etapas);
                    break;
                case PassoId.Dosagem:
                    _editor = new DosagemPassoEditVm(_vm, _cpu.Cadastro.Produtos, _cpu.Params.VolumePorKg);
                    break;
                case PassoId.AguardaEntrada:
                    _editor = new AguardarSinalPassoEditVm(_vm);
                    break;
                case PassoId.Tempo:
                    _editor = new TempoPassoEditVm(_vm);
                    break;
                default:
                    _editor = new IndefinidoPassoEditVm(_vm);
                    break;

            }
            if (_editArgs[1] == null)
            {
                _editArgs[1] = new GroupUiEdit(_editor.GetPropertiesEditSettings());
            }
            else
            {
                ((GroupUiEdit)_editArgs[1]).Children = _editor.GetPropertiesEditSettings();
            }
            RefreshEditor?.Invoke();
        }

        public ItemUiEdit[] GetPropertiesEditSettings()
        {
            return _editArgs;
        }

    }
}
