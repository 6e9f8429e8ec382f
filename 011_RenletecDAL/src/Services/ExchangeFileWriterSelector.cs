namespace Renletec.DAL.Services
{
	/// <summary>
	/// Utility class that manages IExchangeFormatWriter classes.
	/// </summary>
	public sealed class ExchangeFileWriterSelector : ExchangeFormatParserSelector<IExchangeFormatWriter>
	{
		/// <summary>
		/// Initializes a new instance of ExchangeFileWriterSelector class.
		/// </summary>
		public ExchangeFileWriterSelector()
		{
		}
	}
}
