using System.Collections;

namespace Sharp.Infra.Common
{
    /// <summary>
    /// Reads and writes a named property, or one element of it when it holds an array or a list.
    /// </summary>
    public static class ObjectPropertyPath
    {
        public static object GetValue(object obj, string path)
        {
            return obj.GetType().GetProperty(path).GetValue(obj);
        }

        public static object GetValue(object obj, string path, int index)
        {
            object value = GetValue(obj, path);
            return value is IList list ? list[index] : value;
        }

        public static void SetValue(object obj, string path, object value, int index)
        {
            var property = obj.GetType().GetProperty(path);
            if (property.GetValue(obj) is IList list)
                list[index] = value;
            else
                property.SetValue(obj, value);
        }
    }
}
