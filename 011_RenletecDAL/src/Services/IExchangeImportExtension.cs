/*
 * Import extension that supplies its own context and can disable or override conflict actions and
 * exchange options.
 */
namespace Renletec.DAL.Services
{
	public interface IExchangeImportExtension
	{
		string Uri { get; }
		string DisplayName { get; }

		ResolutionFlags DisableActions { get; }
		ExchangeOptions DisableOptions { get; }

		ExchangeContext CreateContext();

		ExchangeOptions OverrideOptions(ExchangeOptions options);
		void OverrideActions(ExchangeConflictActions actions);
	}
}
