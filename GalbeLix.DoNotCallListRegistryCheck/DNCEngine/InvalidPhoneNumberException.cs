/*
 * Thrown when a number is not exactly ten digits; its message is fixed and does not include the
 * number.
 */
using System;

namespace GalbeLix.DoNotCallListRegistryCheck.DNCEngine
{
    public class InvalidPhoneNumberException : Exception
    {
        public override string Message
        {
            get { return "The supplied number is not a valid 10 digit phone number."; }
        }
    }
}
