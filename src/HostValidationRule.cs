using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Cyvator.QUARC.UX {
    public class HostValidationRule : ValidationRule
    {

        /// <summary>
        /// Validate that the hostname is valid for the System.Net.Dns forward lookup tables.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate( object value, CultureInfo cultureInfo ) {
            string hostname = value as string;
            // Null, a non-string value and the empty string are all rejected.
            if (hostname == null || hostname.Length == 0) {
                return new ValidationResult( false, "The hostname is empty." );
            }

            // Only ASCII letters, digits, dots and hyphens are allowed; the label structure, such
            // as leading hyphens or empty labels, is not checked.
            if (Regex.IsMatch(hostname, @"[^a-zA-Z0-9.-]")) {
                return new ValidationResult(false, "The hostname contains illegal characters.");
            }

            return new ValidationResult( true, null );
        }
    }
}
