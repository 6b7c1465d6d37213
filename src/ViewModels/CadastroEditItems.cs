/*
 * Concrete editors for the three list kinds. They differ only in the labels of the ValInfo each
 * one supplies, and a new ValInfo is built on every read of Info.
 */
using Sharp.Domain.Common;
using Sharp.Domain.Properties;
using Sharp.Infra.Common;
using Sharp.Infra.ViewModelHelpers;

namespace Sharp.Domain.ViewModels
{
    public class EtapaCadEdit : CadastroEditItemBase
    {
        public EtapaCadEdit(EtapaItem it) : base(it)
        {
        }
        /// <summary>
        /// Read once, by the base constructor, when the editor is built.
        /// </summary>
        protected override ValInfo Info { get => new ValInfo("Etapas", "", "Etapa"); }
    }
    public class ProdutoCadEdit : CadastroEditItemBase
    {
        public ProdutoCadEdit( ProdutoItem it) : base(it)
        {
        }
        protected override ValInfo Info { get => new ValInfo("Produtos", "", "Produto"); }
    }
    public class IniScreenCadEdit : CadastroEditItemBase
    {
        public IniScreenCadEdit(InitialScreenLine it) : base(it)
        {
        }

        protected override ValInfo Info { get => new ValInfo("Tela Inicial", "", "Tela Inicial"); }
    }
}
