using System;
using System.IO;
using System.Linq;

using Renletec.DAL.Extensions;
using Renletec.Common.Prism.Services;

namespace Renletec.DAL.Services
{
	/// <summary>
	/// Utility class that manages IExchangeFormat objects.
	/// </summary>
	/// <typeparam name="T">Type that inherits from IExchangeFormat.</typeparam>
	public class ExchangeFormatParserSelector<T> where T : IExchangeFormat
	{
		T[] m_parserList;
		Tuple<string, string>[] m_filterList;

		/// <summary>
		/// Initializes a new instance of ExchangeFormatParserSelector class.
		/// </summary>
		public ExchangeFormatParserSelector()
		{
		}

		/// <summary>
		/// Gets the raw format list
		/// </summary>
		public T[] Parsers { get { return m_parserList; } }

		/// <summary>
		/// Gets the instantiated format list.
		/// </summary>
		public Tuple<string, string>[] Filters { get { return m_filterList; } }

		/// <summary>
		/// Initializes the ExchangeFormatParserSelector instance with a format list.
		/// </summary>
		/// <param name="parsers"></param>
		public void Initialize(System.Collections.Generic.IEnumerable<T> parsers)
		{
			// instantiate provider and filter list
			try
			{
				// Sorting by FormatName fixes the order, so an index returned by the file dialog
				// lines up with both m_parserList and m_filterList.
				m_parserList = parsers.OrderBy(f => f.FormatName).ToArray();
				// Filters are built from the sorted list, so Filters[i] always describes
				// Parsers[i].
				m_filterList = m_parserList.Select(f => f.CreateFileFilter()).ToArray();
			}
			catch (Exception) 
			{
				// Any failure while sorting or building filters leaves both lists null rather than
				// half built; callers must cope with null Parsers and Filters.
				m_parserList = null;
				m_filterList = null;
			}
		}

		public Tuple<T, string> OpenFile(IInteractivityService service, string defaultFolder, string defaultParserUri)
		{
			// The dialog's selected filter index (Item2) indexes m_parserList directly, which
			// relies on the two lists sharing the same order.
			if (service == null) throw new ArgumentNullException("service");

			// get format from settings
			int format = GetParserIndex(defaultParserUri);
			// show open dialog
			var v = service.OpenFileDialog(m_filterList, defaultFolder, format, null);
			// A null result from the dialog, such as a cancel, is passed on as null.
			if (v == null) return null;
			else return new Tuple<T, string>(m_parserList[v.Item2], v.Item1);
		}

		/// <summary>
		/// Creates a provider instance using the detected file format.
		/// </summary>
		/// <param name="fileName">File name.</param>
		/// <returns>An instance of the T type.</returns>
		/// <remarks>
		/// This routine does not resolve the instantiated reference.
		/// It is the responsibility of the client to do such.
		/// </remarks>
		public T MatchParserByFileExtension(string fileName)
		{
			// get file extension
			var ext = Path.GetExtension(fileName);
			// A file name without an extension yields default(T), which is null for interface
			// types, and so does a file that no parser can handle.
			if (String.IsNullOrEmpty(ext)) return default(T);
			// get handler
			return m_parserList.Where(r => r.CanHandleFileExtensions(ext)).FirstOrDefault();
		}

        /// <summary>
        /// Converts a URI to an index in the format list.
        /// </summary>
        /// <param name="parserUri">URI.</param>
        /// <returns>List index if the URI belongs in the list or -1.</returns>
        private int GetParserIndex(string parserUri)
		{
			// Returns -1 when no URI is given or Initialize failed, so the dialog opens with no
			// preselected format.
			if (String.IsNullOrEmpty(parserUri) || m_parserList == null) return -1;

			for (int i = 0; i < m_parserList.Length; i++)
			{
                // The comparison is ordinal, so the URI must match exactly, including case.
                if (m_parserList[i].Uri.Equals(parserUri, StringComparison.Ordinal))
                {
                    return i;
				}
			}

			// not found
			return -1;
		}
	}
}
