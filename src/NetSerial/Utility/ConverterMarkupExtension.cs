using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace NetSerial.Utility
{
    /// <summary>
    /// A value converter that XAML names as a markup extension, {managers:BoolToIcon}, with no resource.
    /// </summary>
    public abstract class ConverterMarkupExtension<T> : MarkupExtension, IValueConverter where T : class, new()
    {
        private static T _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new T());
        }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
