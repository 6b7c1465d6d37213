/*
 * Base editor for one text entry of the unit's lists. It pairs a CadastroItemVm with a ValUiEdit
 * built from validChars and the limits 1 and 16, and routes reads and writes through
 * ExchangeString.
 */
using Sharp.Domain.Common;
using Sharp.Domain.Properties;
using Sharp.Infra.Common;
using Sharp.Infra.ViewModelHelpers;

namespace Sharp.Domain.ViewModels
{
    public abstract class CadastroEditItemBase : IPropertyEditable
    {
        protected static LcdCharsMask validChars = LcdCharsMask.Letters|LcdCharsMask.Numbers|LcdCharsMask.Other;

        private CadastroItemVm _ci;
        private ValUiEdit _ve;

        protected abstract ValInfo Info { get; }

        public CadastroEditItemBase( CadastroItemVm model )
        {
            _ci = model;
            // Info is abstract and is read here, inside the base constructor, so each subclass
            // override runs before its own constructor body; an override must not depend on
            // subclass fields.
            _ve = new ValUiEdit(new StringLcdEdit(validChars, 1, 16, ExchangeString), Info);
        }

        /// <summary>
        /// Serves as both getter and setter. A null value only reads, any other value is stored as
        /// the item's text, and the current text is returned in both cases. _ci is read at call
        /// time, so the method always acts on the latest Model.
        /// </summary>
        private object ExchangeString( object value )
        {
            if (value != null)
            {
                _ci.Value = (string)value;
            }
            return _ci.Value;
        }

        public IDisplayableMember Model
        {
            get { return _ci; }
            // Replaces the item without rebuilding _ve, so later edits reach the new item through
            // ExchangeString.
            set { _ci = (CadastroItemVm)value; }
        }

        public ValUiEdit GetPropertyEditSettings()
        {
            return _ve;
        }

    }
}
