/*
 * Presents a unit's three lists as one combined collection together with the current selection.
 * Update rebuilds the proxy lists from the model and refills Cadastros in the order Etapa,
 * Produto, Tela Inicial, then selects the first entry. Update runs at construction and again
 * whenever the model reports that Cadastro changed, after which Etapas, Produtos and TeleInicial
 * return new instances.
 */
using Sharp.Domain.Common;
using Sharp.Domain.DomainModels;
using Sharp.Infra.Common;
using Sharp.Infra.ViewModelHelpers;
using System.Collections.Generic;
using System.ComponentModel;

namespace Sharp.Domain.ViewModels
{
    public class CadastroViewModel
    {
        CpuDM _cpu;

        EtapaProxyList _etapaPxCol;
        ProdProxyList    _prodPxCol;
        IniScreenProxyList _iniScreenPxCol;
        BindableCollection<CadastroItemVm> _col;
        SelectedCadastroItemViewModel _selItem;

        public IBindableCollection<CadastroItemVm> Cadastros 
          {   get { return _col; } }

        public CadastroViewModel( CpuDM cpu )
        {
            _cpu = cpu;

            _cpu.PropertyChanged += _cpu_PropertyChanged;
            _etapaPxCol = new EtapaProxyList(_cpu.Cadastro.Etapas);
            _prodPxCol   =   new ProdProxyList(_cpu.Cadastro.Produtos);
            _iniScreenPxCol = new IniScreenProxyList(_cpu.Cadastro.InitialScreen);

            Update();
        }

        protected void Update()
        {
            _etapaPxCol = new EtapaProxyList(_cpu.Cadastro.Etapas);
            _prodPxCol = new ProdProxyList(_cpu.Cadastro.Produtos);
            _iniScreenPxCol = new IniScreenProxyList(_cpu.Cadastro.InitialScreen);

            // The same collection instance is kept across updates and only cleared, so bindings to
            // Cadastros stay attached.
            if (_col == null) { _col = new BindableCollection<CadastroItemVm>(); }
            else { _col.Clear(); }

            _col.AddRange(_etapaPxCol);
            _col.AddRange(_prodPxCol);
            _col.AddRange(_iniScreenPxCol);

            // Every update replaces the selection object with one built on the first item of the
            // combined list. A view still holding the previous SelectedItem keeps the old object.
            _selItem = new SelectedCadastroItemViewModel( _col[0] );
        }

        /// <summary>
        /// Only a change to Cadastro as a whole triggers a rebuild; other property changes on the
        /// model are ignored.
        /// </summary>
        private void _cpu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ( e.PropertyName == "Cadastro")
            {
                Update();
            }
        }

        public IEditableItemViewModel SelectedItem 
        { 
            get => _selItem;
            // The setter accepts only a SelectedCadastroItemViewModel; any other
            // IEditableItemViewModel makes the cast throw.
            set => _selItem = (SelectedCadastroItemViewModel)value;
        }


        public EtapaProxyList Etapas { get => _etapaPxCol; }
        public ProdProxyList  Produtos { get => _prodPxCol; }
        public IniScreenProxyList TeleInicial { get => _iniScreenPxCol;  }
    }
}
