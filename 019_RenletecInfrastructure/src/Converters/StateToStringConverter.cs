/*
 * Looks up a workflow state id in the manager's state resources. A missing id yields null, so the
 * base class formats its fallback instead.
 */
using System.Windows;
using Renletec.DAL;
using Renletec.DAL.Models;
using Prism.Ioc;

namespace Renletec.Infrastructure.Converters
{
    public class StateToStringConverter : WorkflowResourceConverterBase
    {
        protected override DbResource GetStringResource(WorkflowManager manager, int value)
        {
            DbResource result;
            if (!manager.StateResources.TryGetValue(value, out result))
                return null;
            return result;
        }
    }
}
