using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Sharp.Infra.Common
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets the field and raises propertyName, only when the value changes.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Writes value into the property propertyName of model and raises propertyName.
        /// </summary>
        protected void SetProperty<T>(object model, T value, [CallerMemberName] string propertyName = null)
        {
            model.GetType().GetProperty(propertyName).SetValue(model, value);
            OnPropertyChanged(propertyName);
        }
    }
}
