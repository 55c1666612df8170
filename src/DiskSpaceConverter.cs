using System;
using System.Windows.Data;

namespace Cyvator.QUARC.UX {
    /// <summary>
    /// Converter between string values and byte counts.
    /// </summary>
    [ValueConversion( typeof( ulong ), typeof( string ) )]
    public class DiskSpaceConverter : IValueConverter
    {
        string[] suffixes = new string[] { "", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// Converts a count of bytes to a suffixed string.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo ) {
            ulong byteCount = (ulong)value;

            int i = 0;
            double num = byteCount;
            // Divides by 1024 for each suffix step, e.g. 1536 bytes gives 1.5 and "KB"; past TB the
            // number grows instead.
            while (num >= 1024 && i < suffixes.Length - 1) {
                num /= 1024;
                i++;
            }

            // The format shows at most one decimal, and the whole part has no thousands separator.
            return string.Format( "{0:##0.#}", num ) + suffixes[i];
        }

        /// <summary>
        /// Converts a string of suffixed bytes to an unsigned count of bytes.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo) {
            string stringValue = (string)value;
            int i = suffixes.Length - 1;
            while (i > 0 && !stringValue.EndsWith(suffixes[i])) i--;
            if (i > 0) {
                stringValue = stringValue.Replace(suffixes[i], "");
            }

            double num = double.Parse(stringValue);
            // Multiplies once per suffix step, e.g. "2MB" gives 2 × 1024 × 1024 = 2097152.
            while (i-- > 0) {
                num *= 1024;
            }

            // The cast drops any fraction of a byte.
            return (ulong)num;
        }
    }

}
