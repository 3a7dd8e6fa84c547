using System.Net;
using System.Text.RegularExpressions;

namespace PelnoNex
{
    /// <summary>
    /// Checks of what a user types.
    /// </summary>
    static class NavValidate
    {
        private static readonly Regex _email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        internal static bool EMAIL(string value)
        {
            return !string.IsNullOrWhiteSpace(value) && _email.IsMatch(value.Trim());
        }

        /// <summary>
        /// A driver card number has 14 or 16 characters.
        /// </summary>
        internal static bool IsDriverCard(string number)
        {
            return !string.IsNullOrEmpty(number) && (number.Length == 14 || number.Length == 16);
        }

        internal static bool IsIP(string value)
        {
            IPAddress address;
            return !string.IsNullOrWhiteSpace(value) && IPAddress.TryParse(value.Trim(), out address);
        }
    }
}
