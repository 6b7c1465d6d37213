/*
 * Wraps each StringObj of the unit's lists in a view model whose Category separates Etapa, Produto
 * and Tela Inicial entries within one mixed list. Value writes straight into the wrapped
 * StringObj, so an edit changes the domain list in place. The three proxy lists build these
 * wrappers over a List<StringObj> through NewVm, one type per list.
 */
using Sharp.Domain.Common;
using Sharp.Infra.Common;
using Sharp.Infra.ViewModelHelpers;
using System.Collections.Generic;

namespace Sharp.Domain.ViewModels
{

    public abstract class CadastroItemVm : BaseViewModel<StringObj>
    {
        public CadastroItemVm( StringObj s ) : base(s) { }

        public string Value
        {
            get => Model.s;
            set
            {
                // Notifications fire only when the text actually changes. Both the property and
                // DisplayMember are raised so that lists showing the item update as well.
                if (Model.s != value)
                {
                    Model.s = value;
                    OnPropertyChanged();
                    OnDisplayMemberPropertyChanged();
                }
            }
        }

        public override string DisplayMember => Model.s;

        /// <summary>
        /// Each subclass returns the same label that its matching editor uses in its ValInfo, for
        /// example "Etapa" for EtapaItem.
        /// </summary>
        public abstract string Category { get;  }
    }
    public class EtapaItem : CadastroItemVm
    {
        const string _cat = "Etapa";
        public EtapaItem(StringObj s) : base(s)
        {
        }

        public override string Category => _cat;
    }
    public class ProdutoItem : CadastroItemVm
    {
        public ProdutoItem(StringObj s) : base(s)
        {
        }

        public override string Category => "Produto";
    }

    public class InitialScreenLine : CadastroItemVm
    {
        public InitialScreenLine(StringObj s) : base( s) { }
        public override string Category => "Tela Inicial";
    }

    public class EtapaProxyList : ViewModelCollection<EtapaItem, List<StringObj>, StringObj>
    {
        public EtapaProxyList(List<StringObj> range) : base(range)
        {
        }

        /// <summary>
        /// Wraps one StringObj of the backing list as an EtapaItem; the two lists below do the same
        /// for their own types.
        /// </summary>
        protected override EtapaItem NewVm(StringObj model) => new EtapaItem(model);
    }

    public class ProdProxyList : ViewModelCollection<ProdutoItem, List<StringObj>, StringObj>
    {
        public ProdProxyList(List<StringObj> range) : base(range)
        {
        }

        protected override ProdutoItem NewVm(StringObj model) => new ProdutoItem(model);
    }
    public class IniScreenProxyList : ViewModelCollection<InitialScreenLine, List<StringObj>, StringObj>
    {
        public IniScreenProxyList(List<StringObj> range) : base(range)
        {
        }

        protected override InitialScreenLine NewVm(StringObj model) => new InitialScreenLine(model);
    }
}
