/*
 * Base classes for view models over model objects. BaseViewModel raises change events for its
 * model and for its display text. ViewModelCollection mirrors every insert, removal, replacement
 * and clear of its view models into the model list it wraps, except while it rebuilds itself from
 * that list.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Sharp.Infra.Common;

namespace Sharp.Infra.ViewModelHelpers
{
    public abstract class BaseViewModel<T> : BindableBase, IDisplayableMember
    {
        private T _model;

        protected BaseViewModel(T model)
        {
            _model = model;
        }

        public virtual T Model
        {
            get => _model;
            // Raises only Model; DisplayMember is not refreshed by this setter.
            set => SetProperty(ref _model, value);
        }

        public abstract string DisplayMember { get; }

        public void RefreshDisplay() => OnPropertyChanged(nameof(DisplayMember));

        protected void OnDisplayPropertyChanged() => RefreshDisplay();

        protected void OnDisplayMemberPropertyChanged() => RefreshDisplay();

        /// <summary>
        /// Sets the field and, on a change, raises the property and DisplayMember.
        /// </summary>
        protected bool SetDisplayProperty<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null)
        {
            // An equal value returns false with no events; only a real change also refreshes
            // DisplayMember.
            if (!SetProperty(ref field, value, propertyName))
                return false;
            RefreshDisplay();
            return true;
        }
    }

    /// <summary>
    /// View models kept in step with a model list: Insert, Add, Remove and Clear act on both.
    /// </summary>
    public abstract class ViewModelCollection<TVm, TList, TModel> : BindableCollection<TVm>
        where TVm : BaseViewModel<TModel>
        where TList : IList<TModel>
    {
        private TList _model;
        /// <summary>
        /// True during Update, so the overrides below change only the view models and leave the
        /// model list alone.
        /// </summary>
        private bool _rebuilding;

        protected ViewModelCollection(TList model)
        {
            _model = model;
            Update();
        }

        protected abstract TVm NewVm(TModel model);

        public TList Model
        {
            get => _model;
            set
            {
                _model = value;
                Update();
            }
        }

        /// <summary>
        /// Builds the view models anew from the model list.
        /// </summary>
        public void Update()
        {
            _rebuilding = true;
            try
            {
                // Without the flag, this Clear would empty the model list that the following loop
                // then enumerates, and each Add would insert its model a second time.
                Clear();
                foreach (TModel model in _model)
                    Add(NewVm(model));
            }
            finally
            {
                _rebuilding = false;
            }
        }

        /// <summary>
        /// The model list's Capacity is its maximum.
        /// </summary>
        public bool CanAdd()
        {
            // Only a List<TModel> has a limit: with Capacity 8 and 8 items this gives false; any
            // other list type always gives true.
            var list = _model as List<TModel>;
            return list == null || list.Count < list.Capacity;
        }

        protected override void InsertItem(int index, TVm item)
        {
            // The model list changes first, so if it refuses the change, such as an array on
            // Insert, the exception comes before the view models change.
            if (!_rebuilding)
                _model.Insert(index, item.Model);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            if (!_rebuilding)
                _model.RemoveAt(index);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, TVm item)
        {
            if (!_rebuilding)
                _model[index] = item.Model;
            base.SetItem(index, item);
        }

        protected override void ClearItems()
        {
            if (!_rebuilding)
                _model.Clear();
            base.ClearItems();
        }
    }
}
