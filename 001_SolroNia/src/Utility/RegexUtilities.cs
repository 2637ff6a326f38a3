using System.Linq;
using System.Text.RegularExpressions;

namespace SolroNia.Utility
{
    /// <summary>
    /// Checks and formats what a customer types on the e-mail receipt page: the e-mail address
    /// and the phone number (US form 123-456-7890).
    /// </summary>
    public static class RegexUtilities
    {
        private static readonly Regex Email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.IgnoreCase);
        private static readonly Regex Phone = new Regex(@"^\d{3}-\d{3}-\d{4}$");

        public static bool CheckEmail(string email)
        {
            return !string.IsNullOrWhiteSpace(email) && Email.IsMatch(email.Trim());
        }

        public static bool IsValidPhoneNumber(string phone)
        {
            return !string.IsNullOrEmpty(phone) && Phone.IsMatch(phone);
        }

        /// <summary>
        /// The digits of the value (at most 10) with a dash after the third and the sixth, so
        /// typing 1234567890 shows 123-456-7890; no digits give an empty text.
        /// </summary>
        public static string PhoneNumber(string value)
        {
            string digits = new string((value ?? string.Empty).Where(char.IsDigit).Take(10).ToArray());
            if (digits.Length > 6)
            {
                return digits.Substring(0, 3) + "-" + digits.Substring(3, 3) + "-" + digits.Substring(6);
            }
            if (digits.Length > 3)
            {
                return digits.Substring(0, 3) + "-" + digits.Substring(3);
            }
            return digits;
        }
    }
}
