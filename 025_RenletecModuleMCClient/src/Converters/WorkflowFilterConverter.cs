/*
 * Narrows a bound workflow sequence to its PCC workflows or its PCS workflows, as chosen by
 * KeepClientWorkflow.
 */
using Renletec.DAL;
using Renletec.Module.MC.Client.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Renletec.Module.MC.Client.Converters
{
    class WorkflowFilterConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IEnumerable<Workflow> workflows = value as IEnumerable<Workflow>;
            if (workflows == null)
            {
                // A value that is not a workflow sequence, null included, yields null rather than
                // an empty list.
                return null;
            }

            // Where is lazy, and the lambda reads KeepClientWorkflow on every enumeration.
            // Changing the property later therefore changes what an already returned sequence
            // yields.
            return workflows.Where(w => KeepClientWorkflow ? w.IsPCCWorkflow() : w.IsPCSWorkflow());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
        #endregion


        #region properties
        /// <summary>
        /// True by default, which keeps PCC workflows; false keeps PCS ones.
        /// </summary>
        public bool KeepClientWorkflow { get; set; } = true;
        #endregion
    }
}
