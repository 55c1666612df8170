/*
 * Maps a bool to an opacity for WPF bindings: true gives full opacity, and false gives the
 * converter parameter if one is set, or else half opacity.
 */
using System;
using System.Windows.Data;

namespace Cyvator.QUARC.UX {
    /// <summary>
    /// Converter that converts from a true of false to Opacity values.
    /// </summary>
    [ValueConversion( typeof( bool ), typeof( double ) )]
    public class BooleanToOpacityConverter : IValueConverter
    {
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo ) {

            // The unboxing cast throws if value is null or is not a bool.
            if ((bool)value) {
                return 1;
            } 
            else {
                if (parameter != null) {
                    return parameter;
                }
                else {
                    return 0.5;
                }
            }
        }

        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo ) {
            // Only an exact 1.0 maps back to true, so 0.5 or any parameter value gives false.
            return (double)value == 1;
        }
    }

}
