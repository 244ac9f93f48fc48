/*
 * Helpers for delegates, strings, dates and dictionaries. The SafeInvoke extensions run a delegate
 * only when it is not null, so an event with no subscribers does nothing. TryConvert turns a
 * string into any type without throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Briralix
{
    public static class AdvancedMethods
    {
        public static void SafeInvoke(this Action action)
        {
            if (action != null) action();
        }

        public static void SafeInvoke<T>(this Action<T> action, T arg)
        {
            if (action != null) action(arg);
        }

        public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            if (action != null) action(arg1, arg2);
        }

        /// <summary>
        /// Enums parse case-insensitively and "0" or "1" become false or true. Other types go
        /// through their TypeDescriptor converter in the invariant culture, and a nullable type
        /// uses its underlying type's converter. Any exception yields default and false, e.g.
        /// TryConvert&lt;int&gt;("x").
        /// </summary>
        public static bool TryConvert<T>(string value, out T result)
        {
            try
            {
                var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (type.IsEnum)
                {
                    result = (T)Enum.Parse(type, value, true);
                }
                else if (type == typeof(bool) && (value == "0" || value == "1"))
                {
                    result = (T)(object)(value == "1");
                }
                else
                {
                    result = (T)TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.InvariantCulture, value);
                }

                return true;
            }
            catch (Exception)
            {
                result = default;
                return false;
            }
        }

        /// <summary>
        /// Compares only calendar dates, against the local date one day ahead, so any time of day
        /// counts.
        /// </summary>
        public static bool IsTomorrow(DateTime date)
        {
            return date.Date == DateTime.Today.AddDays(1);
        }

        /// <summary>
        /// Gives the key's position in the dictionary's enumeration order, or -1 when the key is
        /// absent.
        /// </summary>
        public static int IndexOf<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key)
        {
            var index = 0;
            foreach (var item in dictionary)
            {
                if (EqualityComparer<TKey>.Default.Equals(item.Key, key)) return index;
                index++;
            }

            return -1;
        }
    }
}
