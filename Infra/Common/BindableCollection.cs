/*
 * An ObservableCollection extended for binding: its BindableCollection indexer also counts back
 * from the end, it adds a range of items and it replaces its whole contents, while the interface
 * exposes it as an IList with change events.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Sharp.Infra.Common
{
    public interface IBindableCollection<T> : IList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        void AddRange(IEnumerable<T> items);
        void Update(IEnumerable<T> items);
    }

    /// <summary>
    /// An observable list whose indexer also takes negative indexes, counted from the end: [-1]
    /// is the last item.
    /// </summary>
    public class BindableCollection<T> : ObservableCollection<T>, IBindableCollection<T>
    {
        public BindableCollection() { }

        public BindableCollection(IEnumerable<T> items) : base(items) { }

        public new T this[int index]
        {
            // A negative index adds Count: with 3 items, -1 reads base[2] and -3 reads base[0];
            // below -Count the base indexer gets a negative index and throws.
            get => base[index < 0 ? Count + index : index];
            set => base[index < 0 ? Count + index : index] = value;
        }

        public void AddRange(IEnumerable<T> items)
        {
            // Each item goes through Add, so one change event is raised per item, not one for the
            // range.
            foreach (T item in items)
                Add(item);
        }

        /// <summary>
        /// Replaces the contents with items.
        /// </summary>
        public void Update(IEnumerable<T> items)
        {
            // The items are copied before Clear, so passing this collection, or a view over it,
            // still gives its old contents instead of nothing.
            var copy = new List<T>(items);
            Clear();
            AddRange(copy);
        }
    }

    public interface IDisplayableMember
    {
        string DisplayMember { get; }
    }

    public class OptionSelectableDTO
    {
        public OptionSelectableDTO(object value, string text, bool selected = false)
        {
            Value = value;
            Text = text;
            Selected = selected;
        }

        public object Value { get; }
        public string Text { get; }
        public bool Selected { get; }
    }
}
