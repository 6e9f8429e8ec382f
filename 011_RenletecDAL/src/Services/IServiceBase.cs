/*
 * Minimal service contract that exposes whether the service is running.
 */
namespace Renletec.DAL.Services
{
	public interface IServiceBase
	{
		bool IsRunning { get; }
	}
}
