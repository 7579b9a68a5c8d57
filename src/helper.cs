/*
 * String, null and dictionary extension helpers; IsEmpty decides whether the certificate lookup in
 * EDEK opens the picker dialog or searches by serial. Between does the index work for Before and
 * After, reading negative indices from the end and clamping an end that runs past the string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Permissions;
using Microsoft.Xades;

namespace EDEKDLL
{
    internal static class helper
    {

        public static bool NotNull<T>(this T value) where T : class
        {
            return !object.Equals(value, null);
        }

        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        // Examples:  "0123456789".Before(4) = "0123"; "0123456789".Before(0) = ""
        public static string Before(this string value, int end)
        {
            // Zero is handled here because Between(0, -1) would read -1 as the last index and
            // return the whole string.
            return end == 0 ? string.Empty : value.Between(0, end - 1);
        }

        // Examples:  "0123456789".After(5) = "6789"; "0123456789".After(9) = ""
        public static string After(this string value, int start)
        {
            return value.Between(start + 1, int.MaxValue);
        }

        // Examples:  "0123456789".Between(1,3) = "123"; "0123456789".Between(-1,10) = "9"; "0123456789".Between(5,2) = ""
        public static string Between(this string value, int start, int end)
        {
            int iLen = string.IsNullOrEmpty(value) ? 0 : value.Length;

            // Negative indices count from the end: with length 10, start -1 becomes 9.
            if (start < 0) start += iLen;
            if (end < 0) end += iLen;

            // Only a start past the end or an end before the start gives an empty result; an end
            // past the string is clamped below, not rejected.
            if ((iLen == 0) || (start > iLen - 1) || (end < start)) return string.Empty;

            if (start < 0) start = 0;
            if (end >= iLen) end = iLen - 1;

            return value.Substring(start, end - start + 1);
        }

        public static string Substitute(this string format, params object[] args)
        {
            if (string.IsNullOrEmpty(format)) return string.Empty;
            if (args.Length == 0) return format;
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                // A malformed format, such as an unmatched brace or an index beyond args, returns
                // the format unchanged.
                return format;
            }
            catch
            {
                return "***";
            }
        }

        // get from dictionary
        public static V TryGet<K, V>(this Dictionary<K, V> dictionary, K key)
        {
            return TryGet<K, V>(dictionary, key, default(V));
        }

        public static V TryGet<K, V>(this Dictionary<K, V> dictionary, K key, V defaultValue)
        {
            // A null dictionary or a missing key both give the default value.
            return dictionary != null && dictionary.ContainsKey(key) ? dictionary[key] : defaultValue;
        }
    }
}
