using System;

namespace Sharp.Infra.Common
{
    /// <summary>
    /// A text of min to max characters, each of the mask's classes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class StringLcdAttribute : Attribute
    {
        public StringLcdAttribute(LcdCharsMask mask, int min, int max)
        {
            Mask = mask;
            Min = min;
            Max = max;
        }

        public LcdCharsMask Mask { get; }
        public int Min { get; }
        public int Max { get; }
    }

    /// <summary>
    /// A number of the given type from min to max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CustomRangeAttribute : Attribute
    {
        public CustomRangeAttribute(Type type, object min, object max)
        {
            Type = type;
            Min = min;
            Max = max;
        }

        public Type Type { get; }
        public object Min { get; }
        public object Max { get; }
    }

    /// <summary>
    /// An integer from min to max shown with that many decimals: 125 with 1 is "12,5".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RangeIntAsDecimalAttribute : CustomRangeAttribute
    {
        public RangeIntAsDecimalAttribute(Type type, object min, object max, int decimals) : base(type, min, max)
        {
            Decimals = decimals;
        }

        public int Decimals { get; }
    }

    /// <summary>
    /// A choice among the values min to max. Their names are the given ones, the [Display] names
    /// of the enum namesSource, or what its static member (a method or a Func) gives for each value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class OptionsAttribute : Attribute
    {
        public OptionsAttribute(Type type, object min, object max, Type namesSource, string member = null)
        {
            Type = type;
            Min = min;
            Max = max;
            NamesSource = namesSource;
            Member = member;
        }

        public OptionsAttribute(Type type, object min, object max, params string[] names)
        {
            Type = type;
            Min = min;
            Max = max;
            Names = names;
        }

        public Type Type { get; }
        public object Min { get; }
        public object Max { get; }
        public Type NamesSource { get; }
        public string Member { get; }
        public string[] Names { get; }
    }

    /// <summary>
    /// A choice among the values of an enum from first on, named by their [Display] names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EnumOptionsAttribute : Attribute
    {
        public EnumOptionsAttribute(Type type, int first)
        {
            Type = type;
            First = first;
        }

        public Type Type { get; }
        public int First { get; }
    }

    /// <summary>
    /// A multiple choice among the OptionSelectableDTO items that the static method of owner gives,
    /// at most max of them (-1: no limit), written as their values into a List&lt;int&gt;.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MultiOptionsAttribute : Attribute
    {
        public MultiOptionsAttribute(Type owner, string staticMethod, int max)
        {
            Owner = owner;
            StaticMethod = staticMethod;
            Max = max;
        }

        public Type Owner { get; }
        public string StaticMethod { get; }
        public int Max { get; }
    }
}
