/*
 * Looks up a workflow action id in the manager's action resources. A missing id yields null, which
 * makes the base class show its fallback text.
 */
using Renletec.DAL.Models;

namespace Renletec.Infrastructure.Converters
{
    public class ActionToStringConverter : WorkflowResourceConverterBase
    {
        protected override Renletec.DAL.DbResource GetStringResource(WorkflowManager manager, int value)
        {
            Renletec.DAL.DbResource result;
            if (!manager.ActionResources.TryGetValue(value, out result))
                return null;
            return result;
        }
    }
}
