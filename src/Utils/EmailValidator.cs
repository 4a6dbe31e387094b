using System;
using System.Text.RegularExpressions;

namespace QUADATO.Harness.Common.Utils
{
    public class EmailValidator
    {
        private static Regex emailValidator;

        private const string EMAIL_REGEX = @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|"
                                           + @"([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)"
                                           + @"@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";

        public static bool IsEmailAddressValid(string email)
        {
            // Null or empty input is rejected before the regex runs.
            if (string.IsNullOrEmpty(email)) return false;
            // The regex is built on first use and then reused.
            if (emailValidator == null)
            {
                emailValidator = new Regex( EMAIL_REGEX, RegexOptions.IgnoreCase );
            }
            return emailValidator.IsMatch(email.ToLower() );
        }
    }
}
