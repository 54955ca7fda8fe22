/*
 * Turns a bound bool into a Material Design icon kind for a play/stop display, with the stop icon
 * as the fallback for anything that is not a bool.
 */
using MaterialDesignThemes.Wpf;
using NetSerial.Utility;
using System;
using System.Windows.Data;

namespace NetSerial.Managers
{
    [ValueConversion(typeof(bool), typeof(System.Windows.Visibility))]
    public class BoolToIcon : ConverterMarkupExtension<BoolToIcon>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {

                // true gives Play and false gives Stop; a null or non-bool value fails the cast
                // and lands in the catch.
                if ((bool)value)
                {
                    return PackIconKind.Play;
                }
                else
                {
                    return PackIconKind.Stop;
                }
            }
            catch (Exception ex)
            {

                return PackIconKind.Stop;
            }

        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
