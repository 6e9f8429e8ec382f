namespace Renletec.DAL.Services
{
	/// <summary>
	/// Utility class that manages IExchangeFormatReader instances.
	/// </summary>
	public sealed class ExchangeFileReaderSelector : ExchangeFormatParserSelector<IExchangeFormatReader>
	{
		/// <summary>
		/// Initializes a new instance of ExchangeFileReaderSelector class.
		/// </summary>
		public ExchangeFileReaderSelector()
		{
		}
	}
}
