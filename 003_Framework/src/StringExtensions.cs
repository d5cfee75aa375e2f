using System;
using System.Globalization;
using System.Text;

namespace Galsavel.Framework
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// The string, or an empty string for null.
        /// </summary>
        public static string NotEmpty(this string value)
        {
            return value ?? "";
        }

        public static bool EqualsIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }

        public static string FormatString(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// True for the printable ASCII characters, space to tilde.
        /// </summary>
        public static bool IsPrintableAscii(this char value)
        {
            return value >= ' ' && value <= '~';
        }

        /// <summary>
        /// Writes a value the same way whatever the culture of the machine.
        /// </summary>
        public static string ToStringInvariant(this object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes a whole number with its thousands separated (12,345) when groupDigits is set.
        /// </summary>
        public static string ToStringInvariant(this object value, bool groupDigits)
        {
            return groupDigits ? string.Format(CultureInfo.InvariantCulture, "{0:N0}", value) : value.ToStringInvariant();
        }

        /// <summary>
        /// A form safe in file names and addresses: letters and digits in lower case, every run of other
        /// characters made one '-', none at the ends.
        /// </summary>
        public static string Slugify(this string value)
        {
            var slug = new StringBuilder(value.Length);
            foreach (char c in value.ToLowerInvariant())
            {
                if (char.IsLetterOrDigit(c))
                    slug.Append(c);
                else if (slug.Length > 0 && slug[slug.Length - 1] != '-')
                    slug.Append('-');
            }
            return slug.ToString().TrimEnd('-');
        }

        public static string ToBase64(this string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        public static string FromBase64(this string value)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }
    }
}
