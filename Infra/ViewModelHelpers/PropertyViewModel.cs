/*
 * Builds by reflection the tree of editable items for an object. Services picks the public
 * properties marked with [Display] or an edit attribute. Create turns each one into a leaf whose
 * edit is chosen by its attribute, or, for a list, into a group, recursing into elements that have
 * such properties themselves. Each leaf reads and writes its property, or one element of it,
 * through a single exchange function that converts values to the property's type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

using Sharp.Infra.Common;

namespace Sharp.Infra.ViewModelHelpers
{
    /// <summary>
    /// One property of an object, or one element of an array or list property, made editable from
    /// its attributes. Its name comes from [Display]: "{0}" is the element's number from 1, and
    /// "{Method}" is what that method of the owner gives (for an element, called with its index).
    /// An array or list (but a multiple choice) gives a group, named by its category, with one
    /// child per element.
    /// </summary>
    public class PropertyViewModel
    {
        private PropertyViewModel(string name, string category, ValUiEdit edit, PropertyViewModel[] children)
        {
            Name = name;
            Category = category;
            Edit = edit;
            Children = children;
        }

        public string Name { get; }
        public string Category { get; }

        /// <summary>
        /// Null for a group.
        /// </summary>
        public ValUiEdit Edit { get; }

        /// <summary>
        /// Null for a single value.
        /// </summary>
        public PropertyViewModel[] Children { get; }

        public object Value
        {
            get => Edit.Edit.Value;
            set => Edit.Edit.Value = value;
        }

        public string Text => Edit?.Edit.Text;

        /// <summary>
        /// The item for the property, or null when it is hidden: its name resolves to null, or it is
        /// a list with no element shown.
        /// </summary>
        internal static PropertyViewModel Create(object owner, PropertyInfo property)
        {
            var display = property.GetCustomAttribute<DisplayAttribute>(true);
            string rawName = display?.Name ?? property.Name;
            string category = property.GetCustomAttribute<CategoryAttribute>(true)?.Category;

            // A multiple choice is excluded so that its List<int> of chosen values is edited as
            // one value; a null property value is not an IList and becomes a single leaf.
            if (property.GetValue(owner) is IList list && property.GetCustomAttribute<MultiOptionsAttribute>(true) == null)
            {
                var children = new List<PropertyViewModel>();
                for (int i = 0; i < list.Count; i++)
                {
                    // Each element's name is resolved with its index; a null name hides just that
                    // element.
                    string childName = ResolveName(owner, rawName, i);
                    if (childName == null)
                        continue;
                    object element = list[i];
                    // An element whose type has displayed properties of its own becomes a group of
                    // those, built recursively; a plain value becomes a leaf bound to that index.
                    if (Services.DisplayedProperties(element.GetType()).Any())
                        children.Add(new PropertyViewModel(childName, category, null, Services.CreateItemVmArrayByProperties(element)));
                    else
                        children.Add(Leaf(owner, property, i, childName, display, category));
                }
                // An empty list, or one with every element hidden, is hidden too; otherwise the
                // group is named by its category, else by the property name.
                return children.Count == 0 ? null
                    : new PropertyViewModel(category ?? property.Name, category, null, children.ToArray());
            }

            string name = ResolveName(owner, rawName, null);
            return name == null ? null : Leaf(owner, property, null, name, display, category);
        }

        private static string ResolveName(object owner, string name, int? index)
        {
            // "{Name}" needs a letter after the brace, so "{0}" is left to string.Format: "Pump
            // {0}" at index 2 gives "Pump 3". For a single value the text is returned unformatted.
            if (name.Length > 2 && name[0] == '{' && name[name.Length - 1] == '}' && char.IsLetter(name[1]))
            {
                var method = owner.GetType().GetMethod(name.Substring(1, name.Length - 2));
                // A one-parameter method gets the index, which is null for a single value; any
                // other method is called with no arguments.
                object[] args = method.GetParameters().Length == 1 ? new object[] { index } : new object[0];
                return (string)method.Invoke(owner, args);
            }
            return index == null ? name : string.Format(name, index + 1);
        }

        private static PropertyViewModel Leaf(object owner, PropertyInfo property, int? index, string name,
                                              DisplayAttribute display, string category)
        {
            // An element's type is the array's element type, else the first generic argument, as
            // of a List<T>.
            Type type = index == null ? property.PropertyType : property.PropertyType.IsArray
                ? property.PropertyType.GetElementType() : property.PropertyType.GetGenericArguments()[0];

            // One function serves both directions: null only reads, while any other value is
            // converted, written, then read back, so the caller gets what the property holds after
            // the write.
            object Exchange(object value)
            {
                if (value != null)
                {
                    value = To(value, type);
                    if (index == null)
                        property.SetValue(owner, value);
                    else
                        ObjectPropertyPath.SetValue(owner, property.Name, value, index.Value);
                }
                return index == null ? property.GetValue(owner) : ObjectPropertyPath.GetValue(owner, property.Name, index.Value);
            }

            var edit = CreateEdit(property, Exchange);
            var info = new ValInfo(name, display?.Description, category);
            return new PropertyViewModel(name, category, edit == null ? null : new ValUiEdit(edit, info), null);
        }

        private static object To(object value, Type type)
        {
            // A value already of the type is kept; an enum goes through Int64, so the int 2
            // becomes the member with value 2; anything else goes to Convert.ChangeType, which
            // throws on a value out of range, such as 300 for a byte.
            if (type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return Enum.ToObject(type, Convert.ToInt64(value));
            return Convert.ChangeType(value, type);
        }

        private static IValEdit CreateEdit(PropertyInfo property, Func<object, object> exchange)
        {
            if (property.GetCustomAttribute<StringLcdAttribute>(true) is StringLcdAttribute lcd)
                return new StringLcdEdit(lcd.Mask, lcd.Min, lcd.Max, exchange);

            // This test must come before the CustomRangeAttribute one, since the decimal attribute
            // derives from it and would be taken as a plain range; the first attribute found in
            // this order decides the edit.
            if (property.GetCustomAttribute<RangeIntAsDecimalAttribute>(true) is RangeIntAsDecimalAttribute dec)
                return new RangeIntAsDecimaEdit(dec.Type, Convert.ToInt32(dec.Min), Convert.ToInt32(dec.Max), dec.Decimals, exchange);

            if (property.GetCustomAttribute<CustomRangeAttribute>(true) is CustomRangeAttribute range)
                return (IValEdit)Activator.CreateInstance(typeof(RangeEdit<>).MakeGenericType(range.Type),
                    To(range.Min, range.Type), To(range.Max, range.Type), exchange);

            if (property.GetCustomAttribute<OptionsAttribute>(true) is OptionsAttribute opt)
            {
                int min = Convert.ToInt32(opt.Min), max = Convert.ToInt32(opt.Max);
                // Names given in the attribute are used as they are; otherwise one is made per
                // value, so min 1 and max 3 asks for the names of 1, 2 and 3.
                var names = opt.Names ?? Enumerable.Range(min, max - min + 1).Select(v => OptionName(opt, v)).ToArray();
                return new OptNumEdit(min, max, names, exchange);
            }

            if (property.GetCustomAttribute<EnumOptionsAttribute>(true) is EnumOptionsAttribute en)
            {
                // The range runs from First to the largest enum value; a number with no member in
                // between is named by its digits, through EnumName.
                int max = Enum.GetValues(en.Type).Cast<object>().Max(v => Convert.ToInt32(v));
                var names = Enumerable.Range(en.First, max - en.First + 1).Select(v => EnumName(en.Type, v)).ToArray();
                return new OptNumEdit(en.First, max, names, exchange);
            }

            if (property.GetCustomAttribute<MultiOptionsAttribute>(true) is MultiOptionsAttribute multi)
            {
                // The method may be public or not and is called with no arguments; its items are
                // the choices offered.
                var source = multi.Owner.GetMethod(multi.StaticMethod, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                return new MultiOptionsEdit((IEnumerable<OptionSelectableDTO>)source.Invoke(null, null), multi.Max, exchange);
            }
            return null;
        }

        private static string OptionName(OptionsAttribute opt, int value)
        {
            if (opt.NamesSource.IsEnum)
                return EnumName(opt.NamesSource, value);

            object arg = To(value, opt.Type);
            // The first static member with that name is used; a method gets the value converted to
            // the attribute's type, else the member must be a property holding a delegate, which
            // is invoked dynamically.
            var member = opt.NamesSource.GetMember(opt.Member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)[0];
            if (member is MethodInfo method)
                return (string)method.Invoke(null, new[] { arg });
            return (string)((Delegate)((PropertyInfo)member).GetValue(null)).DynamicInvoke(arg);
        }

        private static string EnumName(Type type, int value)
        {
            object member = Enum.ToObject(type, value);
            // A value with no member makes GetName return null, the lookup of "" then finds no
            // field, and ToString gives the number.
            var field = type.GetField(Enum.GetName(type, member) ?? "");
            return field?.GetCustomAttribute<DisplayAttribute>()?.Name ?? member.ToString();
        }
    }

    public static class Services
    {
        /// <summary>
        /// One item per public property with [Display] or an edit attribute, base class first, in
        /// declaration order; hidden items left out.
        /// </summary>
        public static PropertyViewModel[] CreateItemVmArrayByProperties(object model)
        {
            return DisplayedProperties(model.GetType())
                .Select(p => PropertyViewModel.Create(model, p))
                .Where(item => item != null)
                .ToArray();
        }

        internal static IEnumerable<PropertyInfo> DisplayedProperties(Type type)
        {
            int Depth(Type t) => t == null ? 0 : Depth(t.BaseType) + 1;
            // Besides [Display], any attribute from the namespace of the edit attributes
            // qualifies. Depth puts a base class's properties before a derived class's;
            // MetadataToken orders those of one class.
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                       .Where(p => p.GetCustomAttributes(true).Any(a => a is DisplayAttribute ||
                                                                        a.GetType().Namespace == typeof(OptionsAttribute).Namespace))
                       .OrderBy(p => Depth(p.DeclaringType))
                       .ThenBy(p => p.MetadataToken);
        }
    }

    /// <summary>
    /// The items of the named properties of a model, in the order given.
    /// </summary>
    public class PropertiesEditor : BindableBase
    {
        private readonly object _model;
        private readonly string[] _names;

        public PropertiesEditor(object model, IEnumerable<string> names)
        {
            _model = model;
            _names = names.ToArray();
            Update();
        }

        public BindableCollection<PropertyViewModel> Items { get; } = new BindableCollection<PropertyViewModel>();

        public void Update()
        {
            // Each name is looked up on the model's type at every Update, and the resulting items
            // replace the previous ones, with hidden ones dropped.
            Items.Update(_names.Select(n => PropertyViewModel.Create(_model, _model.GetType().GetProperty(n)))
                               .Where(item => item != null));
        }
    }
}
