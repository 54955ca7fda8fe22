/*
 * Maps a bool to visibility in reverse: true hides the element and false shows it.
 */
using NetSerial.Utility;
using System;
using System.Windows.Data;
using System.Windows;

namespace NetSerial.Managers
{
    [ValueConversion(typeof(bool), typeof(System.Windows.Visibility))]
    public class BoolToVisibility : ConverterMarkupExtension<BoolToVisibility>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {

                // Hidden, not Collapsed, so the element keeps its layout space; a null or non-bool
                // value throws in the cast and the catch shows the element.
                if ((bool)value)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            catch (Exception ex)
            {

                return Visibility.Visible;
            }

        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
