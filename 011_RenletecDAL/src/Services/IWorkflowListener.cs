/*
 * Receives a start-production call with the workflow, the order and the required parameters.
 */
using System.Xml;

namespace Renletec.DAL.Services
{
	public interface IWorkflowListener
	{
		void StartProduction(Workflow workflow, OrderEntity order, XmlDocument xmlRequiredParams);

	}
}
