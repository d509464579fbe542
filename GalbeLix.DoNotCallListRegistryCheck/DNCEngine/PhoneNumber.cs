/*
 * Treats a phone number as its digits alone: non-digits are stripped, and Validate accepts exactly
 * ten remaining digits, so (864) 123-4567 passes while 123-4567 fails.
 */
using System.Text.RegularExpressions;

namespace GalbeLix.DoNotCallListRegistryCheck.DNCEngine
{
    public static class PhoneNumber
    {
        private const int PhoneNumberLength = 10;

        public static string PhoneNumberCharacterStrip(string phoneNumber)
        {
            var regex = new Regex(@"\D");

            return regex.Replace(phoneNumber, "");
        }

        public static bool Validate(string phoneNumber)
        {
            if (PhoneNumberCharacterStrip(phoneNumber).Length != PhoneNumberLength) return false;

            return true;
        }
    }
}
