/*
 * Base class for converters that turn a numeric workflow id into display text. Convert parses the
 * value to an int, resolves the WorkflowManager from the Prism container and asks the subclass's
 * GetStringResource for the matching DbResource. It returns that resource's DisplayName, or
 * fallback text when the subclass returns null or anything throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Renletec.Common.Utility;
using Renletec.DAL;
using Renletec.DAL.Models;
using Prism.Ioc;

namespace Renletec.Infrastructure.Converters
{
    public abstract class WorkflowResourceConverterBase : IValueConverter
    {
        /// <summary>
        /// Parses boxed numbers or text into an int, and returns null for values that cannot be
        /// parsed.
        /// </summary>
        private readonly NumericConvertor<int> m_converter = new NumericConvertor<int>();

        /// <summary>
        /// A composite format with the id as argument 0. It is used whenever no resource is found.
        /// </summary>
        public string FallbackStringFormat { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that cannot be parsed gives UnsetValue, not fallback text.
            int? id = m_converter.Convert(value);
            if (id == null || !id.HasValue) 
                return DependencyProperty.UnsetValue;

            try
            {
                WorkflowManager manager = ContainerLocator.Container.Resolve<WorkflowManager>();
                DbResource resource = GetStringResource(manager, id.Value);
                // A null resource means the id is unknown, so the formatted id is shown instead of
                // failing.
                return (resource != null ? resource.DisplayName : FormatFallback(id.Value));
            }
            catch (Exception)
            {
                // ignore exception; this may happen if there is no workflow manager
                // during design-time
                return FormatFallback(id.Value);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Subclasses pick the resource dictionary; they return null when the id is missing.
        /// </summary>
        protected abstract DbResource GetStringResource(WorkflowManager manager, int value);

        /// <summary>
        /// For example, with FallbackStringFormat "State {0}" an id of 7 shows "State 7", and with
        /// no format it shows "7".
        /// </summary>
        private string FormatFallback(int value)
        {
            if (String.IsNullOrWhiteSpace(FallbackStringFormat))
                return value.ToString();

            return String.Format(FallbackStringFormat, value);
        }
    }
}
