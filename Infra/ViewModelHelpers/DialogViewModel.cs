using System;
using System.Windows;

using Sharp.Infra.Common;

namespace Sharp.Infra.ViewModelHelpers
{
    /// <summary>
    /// A dialog for the view to show: the view answers it by setting Result, after filling
    /// ObjectToEdit where there is one. With MaxProgress set it shows CurrentProgress until its
    /// Result is set by the work it waits for.
    /// </summary>
    public class DialogViewModel : BindableBase
    {
        private MessageBoxResult _result;
        private int _maxProgress;
        private int _currentProgress;

        public DialogViewModel(string title, string message, MessageBoxImage image, object objectToEdit, MessageBoxButton button)
        {
            Title = title;
            Message = message;
            Image = image;
            ObjectToEdit = objectToEdit;
            Button = button;
        }

        public string Title { get; }
        public string Message { get; }
        public MessageBoxImage Image { get; }
        public object ObjectToEdit { get; }
        public MessageBoxButton Button { get; }

        public MessageBoxResult Result
        {
            get => _result;
            set => SetProperty(ref _result, value);
        }

        public int MaxProgress
        {
            get => _maxProgress;
            set => SetProperty(ref _maxProgress, value);
        }

        public int CurrentProgress
        {
            get => _currentProgress;
            set => SetProperty(ref _currentProgress, value);
        }
    }

    public interface IEditableViewModel
    {
        IDisplayableMember Model { get; set; }
    }

    public interface IPropertiesEditables
    {
        ItemUiEdit[] GetPropertiesEditSettings();
    }

    public interface IEditableItemViewModel : IEditableViewModel, IPropertiesEditables
    {
        Action RefreshItem { get; set; }
        Action RefreshEditor { get; set; }
    }

    public interface IPropertyEditable
    {
        IDisplayableMember Model { get; set; }
        ValUiEdit GetPropertyEditSettings();
    }

    /// <summary>
    /// Shows any object through DisplayStrategy, else through its ToString.
    /// </summary>
    public class DisplayMemberWrapper : IDisplayableMember
    {
        public DisplayMemberWrapper(object model)
        {
            Model = model;
        }

        public object Model { get; }

        public Func<object, string> DisplayStrategy { get; set; }

        public string DisplayMember => DisplayStrategy != null ? DisplayStrategy(Model) : Model?.ToString();
    }
}
