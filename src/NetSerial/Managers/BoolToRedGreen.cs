/*
 * Picks a status brush for a whole Tunnel object: green when it is playing and receiving, yellow
 * when it is playing without data, and coral otherwise.
 */
using NetSerial.Models;
using NetSerial.Utility;
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace NetSerial.Managers
{
    [ValueConversion(typeof(bool), typeof(System.Windows.Visibility))]
    public class BoolToRedGreen : ConverterMarkupExtension<BoolToRedGreen>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {

                // The value is cast to Tunnel on each test; a null value or another type throws
                // and the catch returns coral, so a stopped tunnel is coral whatever Receiving
                // says.
                if (((Tunnel)value).Play && ((Tunnel)value).Receiving)
                    return Brushes.LimeGreen;
                if (((Tunnel)value).Play && !((Tunnel)value).Receiving)
                    return Brushes.Yellow;

                return Brushes.Coral;
            }
            catch (Exception ex)
            {

                return Brushes.Coral;
            }

        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
