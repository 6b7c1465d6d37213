/*
 * Builds the edit descriptions that the view renders. A ValUiEdit pairs an IValEdit with its
 * ValInfo labels, and a GroupUiEdit nests them. Every IValEdit here derives from ValEditBase,
 * which reads by calling the exchange delegate with null and writes by passing it the result of
 * Check. A refused value therefore throws ArgumentException before the delegate ever sees it. The
 * subclasses differ only in Check and sometimes Text: LCD text, an inclusive range, a scaled
 * integer, an option index or a list of option values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Sharp.Infra.Common;

namespace Sharp.Infra.ViewModelHelpers
{
    /// <summary>
    /// What the view renders to edit a value or a group of values.
    /// </summary>
    public abstract class ItemUiEdit
    {
    }

    public class ValUiEdit : ItemUiEdit
    {
        public ValUiEdit(IValEdit edit, ValInfo info)
        {
            Edit = edit;
            Info = info;
        }

        public IValEdit Edit { get; }
        public ValInfo Info { get; }
    }

    public class GroupUiEdit : ItemUiEdit
    {
        public GroupUiEdit(ItemUiEdit[] children)
        {
            Children = children;
        }

        /// <summary>
        /// Settable, unlike the other members here, so a group's items can be replaced after it is
        /// built.
        /// </summary>
        public ItemUiEdit[] Children { get; set; }
    }

    public class ValInfo
    {
        public ValInfo(string name, string description = null, string category = null)
        {
            Name = name;
            Description = description;
            Category = category;
        }

        public string Name { get; }
        public string Description { get; }
        public string Category { get; }
    }

    /// <summary>
    /// A value read and written through an exchange delegate: a non-null argument writes, null
    /// reads. A value the edit refuses throws ArgumentException and is not written.
    /// </summary>
    public interface IValEdit
    {
        object Value { get; set; }

        /// <summary>
        /// The value as the view shows it.
        /// </summary>
        string Text { get; }
    }

    public abstract class ValEditBase : IValEdit
    {
        private readonly Func<object, object> _exchange;

        protected ValEditBase(Func<object, object> exchange)
        {
            _exchange = exchange;
        }

        public virtual object Value
        {
            get => _exchange(null);
            // Check runs before the delegate, so a refused value never reaches the model.
            set => _exchange(Check(value));
        }

        public virtual string Text => Convert.ToString(Value, CultureInfo.InvariantCulture);

        /// <summary>
        /// The value to write, or ArgumentException.
        /// </summary>
        protected abstract object Check(object value);

        protected static ArgumentException Refused(object value, string rule)
        {
            return new ArgumentException($"Valor inválido '{value}': {rule}");
        }

        /// <summary>
        /// Turns conversion failures into the same ArgumentException that Check throws, so callers
        /// catch one type. For example, "abc" to int gives FormatException and "300" to byte gives
        /// OverflowException; both are refused with the target type's name.
        /// </summary>
        protected static object ConvertTo(object value, Type type)
        {
            try
            {
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
            {
                throw Refused(value, type.Name);
            }
        }
    }

    public class StringLcdEdit : ValEditBase
    {
        public StringLcdEdit(LcdCharsMask mask, int min, int max, Func<object, object> exchange) : base(exchange)
        {
            Mask = mask;
            Min = min;
            Max = max;
        }

        public LcdCharsMask Mask { get; }
        public int Min { get; }
        public int Max { get; }

        /// <summary>
        /// Non-strings and null fail the length test. Then every character must fit the mask: with
        /// Letters and lengths 1 to 16, "Ab" passes and "A1" is refused.
        /// </summary>
        protected override object Check(object value)
        {
            string s = value as string;
            if (s == null || s.Length < Min || s.Length > Max)
                throw Refused(value, $"de {Min} a {Max} caracteres");
            if (!s.All(c => LcdChars.IsValid(Mask, c)))
                throw Refused(value, $"caracteres de {Mask}");
            return s;
        }
    }

    public class RangeEdit<T> : ValEditBase where T : IComparable
    {
        public RangeEdit(T min, T max, Func<object, object> exchange) : base(exchange)
        {
            Min = min;
            Max = max;
        }

        public T Min { get; }
        public T Max { get; }

        /// <summary>
        /// Converts with the invariant culture, and both bounds are inclusive: with 0 to 99, "99"
        /// is written as 99 and "100" is refused.
        /// </summary>
        protected override object Check(object value)
        {
            T v = (T)ConvertTo(value, typeof(T));
            if (v.CompareTo(Min) < 0 || v.CompareTo(Max) > 0)
                throw Refused(value, $"de {Min} a {Max}");
            return v;
        }
    }

    /// <summary>
    /// An integer of type from min to max, shown with decimals decimals: 125 with 1 is "12,5".
    /// </summary>
    public class RangeIntAsDecimaEdit : ValEditBase
    {
        private readonly Type _type;

        public RangeIntAsDecimaEdit(Type type, int min, int max, int decimals, Func<object, object> exchange) : base(exchange)
        {
            _type = type;
            Min = min;
            Max = max;
            Decimals = decimals;
        }

        public int Min { get; }
        public int Max { get; }
        public int Decimals { get; }

        public override string Text
        {
            get
            {
                // With Decimals 1, 125 gives scale 10, 125 / 10 = 12 and 125 % 10 = 5, so "12,5".
                // With Decimals 2, 5 gives "0,05" because the remainder is left-padded with zeros.
                int scale = (int)Math.Pow(10, Decimals);
                int v = Convert.ToInt32(Value);
                return $"{v / scale},{(v % scale).ToString().PadLeft(Decimals, '0')}";
            }
        }

        /// <summary>
        /// The range is tested on the number widened to long. The value written keeps the declared
        /// type, so the exchange receives that type rather than an int.
        /// </summary>
        protected override object Check(object value)
        {
            object v = ConvertTo(value, _type);
            long n = Convert.ToInt64(v);
            if (n < Min || n > Max)
                throw Refused(value, $"de {Min} a {Max}");
            return v;
        }
    }

    /// <summary>
    /// A choice among the values min to max; Options holds their texts in that order.
    /// </summary>
    public class OptNumEdit : ValEditBase
    {
        public OptNumEdit(int min, int max, IEnumerable options, Func<object, object> exchange) : base(exchange)
        {
            Min = min;
            Max = max;
            // Each option is shown by its DisplayMember when it has one, else by ToString.
            Options = options.Cast<object>()
                             .Select(o => o is IDisplayableMember d ? d.DisplayMember : o.ToString())
                             .ToArray();
        }

        public int Min { get; }
        public int Max { get; }
        public string[] Options { get; }

        public override object Value
        {
            // The exchange may return any numeric type; ToInt32 makes it an int so the cast in
            // Text holds.
            get => Convert.ToInt32(base.Value);
            set => base.Value = value;
        }

        public override string Text
        {
            get
            {
                // Options[0] belongs to Min, so with Min 1 and value 3 the text is Options[2]. A
                // value outside Options falls back to the plain number.
                int index = (int)Value - Min;
                return index >= 0 && index < Options.Length ? Options[index] : base.Text;
            }
        }

        protected override object Check(object value)
        {
            int v = (int)ConvertTo(value, typeof(int));
            if (v < Min || v > Max)
                throw Refused(value, $"opção de {Min} a {Max}");
            // The checked option goes to the exchange as a byte, not an int.
            return (byte)v;
        }
    }

    /// <summary>
    /// A multiple choice among Options, at most Max of them (-1: no limit); the value is the list
    /// of the chosen options' values. It starts with the options marked selected.
    /// </summary>
    public class MultiOptionsEdit : ValEditBase
    {
        public MultiOptionsEdit(IEnumerable<OptionSelectableDTO> options, int max, Func<object, object> exchange) : base(exchange)
        {
            // Options and Max are set before Value because the setter's Check reads both. This
            // first write sends the options marked selected through the exchange, and it throws if
            // more than Max of them are selected.
            Options = options.ToArray();
            Max = max;
            Value = Options.Where(o => o.Selected).Select(o => Convert.ToInt32(o.Value)).ToList();
        }

        public OptionSelectableDTO[] Options { get; }
        public int Max { get; }

        public override string Text =>
            string.Join(", ", Options.Where(o => ((List<int>)Value).Contains(Convert.ToInt32(o.Value))).Select(o => o.Text));

        protected override object Check(object value)
        {
            // A value that is not a sequence becomes null and is refused. Duplicates are kept and
            // count toward Max, so with Max 2, [3, 3, 4] is refused.
            var values = (value as IEnumerable)?.Cast<object>().Select(v => (int)ConvertTo(v, typeof(int))).ToList();
            if (values == null || (Max >= 0 && values.Count > Max))
                throw Refused(value, $"até {Max} opções");
            // Every chosen value must equal some option's value once both are taken as int.
            if (values.Any(v => !Options.Any(o => Convert.ToInt32(o.Value) == v)))
                throw Refused(value, "opção inexistente");
            return values;
        }
    }
}
