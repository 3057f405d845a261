/*
 * Converts a value from parsed JSON into the type of a model field by trying cases in a fixed
 * order: null, already the right type, string, DateTime, enum, IJson model, List<T>, then
 * ChangeType. Models and lists call back into this method, so nested objects are built
 * depth-first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace TELNELIN.Common
{
    /// <summary>
    /// Turns a parsed JSON value (string, long, double, bool, dictionary, list) into the type a model field has.
    /// </summary>
    public static class Extensions
    {
        public static object Convert(this object value, Type type)
        {
            if (value == null)
            {
                // A missing value for a value type gives its default, e.g. int gives 0 and
                // DateTime gives DateTime.MinValue.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(string))
            {
                return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (type == typeof(DateTime))
            {
                // A timestamp without an offset is read as UTC; because AdjustToUniversal is not
                // set, the result comes back in local time.
                return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
            }
            if (type.IsEnum)
            {
                // Names are matched case-sensitively; numbers map by value, e.g. long 2 gives the
                // member whose value is 2.
                return value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, value);
            }
            if (typeof(IJson).IsAssignableFrom(type))
            {
                IJson model = (IJson)Activator.CreateInstance(type);
                // The value must be a dictionary here, otherwise the cast throws
                // InvalidCastException.
                model.Deserialize((Dictionary<string, object>)value);
                return model;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type itemType = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IEnumerable)value)
                {
                    list.Add(Convert(item, itemType));
                }
                return list;
            }
            // Covers numeric narrowing such as long 5 to int 5; a double 2.7 becomes 3, and a
            // value beyond the target range throws OverflowException.
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
