/*
 * Computes the same green, yellow or coral status brush as the single-value converter, but from
 * two bound booleans passed in through a multi-binding.
 */
using NetSerial.Utility;
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace NetSerial.Managers
{
    [ValueConversion(typeof(bool), typeof(System.Windows.Visibility))]
    public class BoolToRedGreenM : MultiConverterMarkupExtension<BoolToRedGreenM>
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {

                // values[0] is the play flag and values[1] the receiving flag; fewer than two
                // values, or a non-bool one such as an unset binding value, throws and falls
                // through to coral.
                bool val = (bool)values[0];
                bool rec = (bool)values[1];

                if (val && rec)
                    return Brushes.LimeGreen;
                if (val && !rec)
                    return Brushes.Yellow;

                return Brushes.Coral;
            }
            catch (Exception ex)
            {

                return Brushes.Coral;
            }

        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
