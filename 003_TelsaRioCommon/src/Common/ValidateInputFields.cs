/*
 * Static checks for sign-in input: an email passes only when it is non-blank and matches a
 * local-part@domain pattern, and a password needs at least eight characters.
 */
using System;

namespace TelsaRio.Common.Common
{
    public class ValidateInputFields
    {
        public static bool IsValidEmail(string email)
        {
            if ((String.IsNullOrWhiteSpace(email)))
                return false;
            System.Text.RegularExpressions.Regex re = new
                System.Text.RegularExpressions.Regex(
                @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
            return re.IsMatch(email);
        }

        public static bool IsValidPassword(string password)
        {
            return (password.Length > 7);
        }
    }
}
