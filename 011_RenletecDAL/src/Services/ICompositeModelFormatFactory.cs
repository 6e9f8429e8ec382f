/*
 * Creates composite-model readers and writers over caller-supplied streams.
 */
using Renletec.DAL.IO;
using System.IO;

namespace Renletec.DAL.Services
{
	public interface ICompositeModelFormatFactory
	{
		CompositeModelReader CreateReader(Stream inputStream);
		CompositeModelWriter CreateWriter(Stream outputStream);
	}
}
