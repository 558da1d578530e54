/*
 * Sets the session's gcErrormessage from a database error text, matched without regard to case.
 * Lock waits and deadlocks ask the user to retry, a duplicate entry says the record exists, and
 * anything else gives a generic database error.
 */
using System.Text.RegularExpressions;

namespace OracleErrortrap
{
    /// <summary>Turns a database error into the session's message.</summary>
    public static class oraerror
    {
        public static void Oraclegenericerror(string tcMessage, Ldcommon.ldclasslibrary loLdcommon)
        {
            // A null text counts as empty and so falls through to the generic message.
            string lcMessage = (tcMessage ?? string.Empty).Trim();
            if (Regex.IsMatch(lcMessage, @"lock wait timeout|deadlock", RegexOptions.IgnoreCase))
                loLdcommon.gcErrormessage = "ERROR: the records are in use by another user; please try again. (" + lcMessage + ")";
            else if (Regex.IsMatch(lcMessage, @"duplicate entry", RegexOptions.IgnoreCase))
                loLdcommon.gcErrormessage = "ERROR: the record already exists. (" + lcMessage + ")";
            else
                loLdcommon.gcErrormessage = "ERROR: database error: " + lcMessage;
        }
    }
}
