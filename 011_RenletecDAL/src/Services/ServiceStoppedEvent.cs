/*
 * Defines a Prism pub-sub event whose subscribers receive an IServiceBase instance as payload.
 */
using Prism.Events;

namespace Renletec.DAL.Services
{
	public class ServiceStoppedEvent : Prism.Events.PubSubEvent<IServiceBase>
	{
	}
}
