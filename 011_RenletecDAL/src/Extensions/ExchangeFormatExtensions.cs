/*
 * Helpers for IExchangeFormat that all read the format's single FileExtensions string: they test
 * whether a file name or extension belongs to the format, pair the format name with its extension
 * list as a file filter, and pick the first extension.
 */
using System;
using System.IO;
using System.Linq;
using Renletec.DAL.Services;

namespace Renletec.DAL.Extensions
{
	public static class ExchangeFormatExtensions
	{
		private static readonly char[] kSplitChars = { ';', ',', ' ' };

		public static bool CanHandleFileName(this IExchangeFormat format, string fileName)
		{
			if (format is null || string.IsNullOrEmpty(fileName))
			{
				return false;
			}

			// Path.GetExtension keeps the dot, e.g. "Report.XML" gives ".XML", which then matches
			// regardless of case.
			return format.CanHandleFileExtensions(Path.GetExtension(fileName));
		}


		public static bool CanHandleFileExtensions(this IExchangeFormat format, string fileExtension)
		{
			if (format is null || string.IsNullOrEmpty(fileExtension))
			{
				return false;
			}

			// This is a case-insensitive substring search over the whole extension list, not a
			// comparison against each entry.
			return format.FileExtensions.IndexOf(
				fileExtension, StringComparison.OrdinalIgnoreCase) != -1;
		}

		public static Tuple<string /*formatName*/, string /*formatExts*/> 
			CreateFileFilter(this IExchangeFormat format)
		{
			if (format is null)
			{
				throw new ArgumentNullException(nameof(format));
			}

			return new Tuple<string, string>(format.FormatName, format.FileExtensions);
		}

		/**
		 * on-the-fly easy way to get the first extension of an exchange format
		 */
		public static string GetFirstExtension(this IExchangeFormat format)
		{
			if (format is null)
			{
				return string.Empty;
			}

			// Example: "*.abc; *.def" splits into "*.abc" and "*.def", and GetExtension yields
			// ".abc"; a list with no entries yields null.
			return format.FileExtensions
				.Split(kSplitChars, StringSplitOptions.RemoveEmptyEntries)
				.Select(s => Path.GetExtension(s))
				.FirstOrDefault();
		}
	}
}
