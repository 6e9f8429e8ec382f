/*
 * Defines a Prism pub-sub event whose subscribers receive an IServiceBase instance as payload.
 */
using Prism.Events;

namespace Renletec.DAL.Services
{
	public class ServiceStartedEvent : Prism.Events.PubSubEvent<IServiceBase>
	{
	}
}
