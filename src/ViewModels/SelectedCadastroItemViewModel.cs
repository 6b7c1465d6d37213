/*
 * Holds the selected list item and exposes exactly one edit setting for it. The editor is rebuilt
 * only when the new item's type differs from the old one's. For an item of the same type, the
 * existing editor is reused by swapping its Model, so the view keeps the same edit control and
 * RefreshEditor does not fire.
 */
using Sharp.Domain.Common;
using Sharp.Infra.Common;
using Sharp.Infra.ViewModelHelpers;
using System;

namespace Sharp.Domain.ViewModels
{
    public class SelectedCadastroItemViewModel : IEditableItemViewModel
    {
        private CadastroItemVm _model;
        private CadastroEditItemBase _editor;

        /// <summary>
        /// One-element array whose size matches UiEditSettingsCount; it is handed out by reference
        /// in GetPropertiesEditSettings.
        /// </summary>
        private ValUiEdit[] _uiEd = new ValUiEdit[1];

        public SelectedCadastroItemViewModel(CadastroItemVm model)
        {
            Model = model;
        }
        public IDisplayableMember Model
        {
            get => _model;
            set
            {
                CadastroItemVm m = (CadastroItemVm)value;

                // Reference comparison, so selecting the same item again does nothing.
                if (m != _model)
                {
                    //if current type is diferent or if it's first model
                    if (_model == null || m.GetType() != _model.GetType())
                    {
                        //reset editor
                        if (m is EtapaItem) _editor = new EtapaCadEdit(m as EtapaItem);
                        else if (m is ProdutoItem) _editor = new ProdutoCadEdit(m as ProdutoItem);
                        else if (m is InitialScreenLine) _editor = new IniScreenCadEdit(m as InitialScreenLine);

                        _uiEd[0] = _editor.GetPropertyEditSettings();
                        // Fires only when the editor is rebuilt. During the constructor
                        // RefreshEditor is still unset, so the first model raises nothing.
                        RefreshEditor?.Invoke();
                    }
                    //if current type is igual as new model
                    else
                    {
                        _editor.Model = m;
                    }

                    _model = m;
                }
            }
        }

        public int UiEditSettingsCount => 1;

        public Action RefreshItem { get; set; }
        public Action RefreshEditor { get; set; }

        public ItemUiEdit[] GetPropertiesEditSettings()
        {
            // Returns the array itself, not a copy, and its slot is replaced whenever the editor
            // is rebuilt.
            return _uiEd;
        }
    }
}
