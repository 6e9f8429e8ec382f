/*
 * An exchange format identified by Uri. Readers inspect archive info or read an archive into a
 * context, writers write data locators and metadata to an archive, and both return
 * ExchangeStatistics.
 */
using Renletec.DAL.EditableObjects;
using System.Collections.Generic;
using System.IO;

namespace Renletec.DAL.Services
{
	public interface IExchangeFormat
	{
		string Uri { get; }
		string FormatName { get; }
		string FileExtensions { get; }
	}

	public interface IExchangeFormatReader : IExchangeFormat
	{
		ExchangeArchiveInfo ReadArchiveInfo(Stream archive);
		ExchangeStatistics Read(Stream archive, ExchangeContext context);
	}

	public interface IExchangeFormatWriter : IExchangeFormat
	{
		ExchangeStatistics Write(Stream archive, IEnumerable<ExchangeDataLocator> data, ExchangeMetaData meta, ExchangeContext context);
	}
}
