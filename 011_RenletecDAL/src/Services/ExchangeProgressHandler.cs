/*
 * Callback that receives the percentage completed and returns a bool to its caller.
 */
namespace Renletec.DAL.Services
{
	public delegate bool ExchangeProgressHandler(int percentsDone);
}
