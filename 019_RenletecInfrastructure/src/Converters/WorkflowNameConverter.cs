/*
 * Shows a workflow's name for its Guid, found in the WorkflowManager resolved from the Prism
 * container. If the lookup fails, the Guid text is shown instead. The converter is one-way.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Renletec.DAL;
using Renletec.DAL.Models;
using Prism.Ioc;

namespace Renletec.Infrastructure.Converters
{
    /// <summary>
    /// Converts a workflow ID into a string.
    /// </summary>
    public class WorkflowNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Guid? id = (value as Guid?);
            // Null, non-Guid values and Guid.Empty give UnsetValue, so the binding falls back.
            if (id == null || !id.HasValue || Guid.Empty == id.Value) return DependencyProperty.UnsetValue;

            try
            {
                Workflow wf;
                // The manager is resolved again on each call, and any exception from resolving it
                // or looking up the workflow is swallowed.
                WorkflowManager manager = ContainerLocator.Container.Resolve<WorkflowManager>();
                if (manager.Workflows.TryGetValue(id.Value, out wf))
                    return wf.Name;
            }
            catch (Exception)
            {
                // ignore exception
            }

            // This is reached when the id is not among the manager's workflows or the lookup
            // threw, and it shows the raw Guid.
            return id.Value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
