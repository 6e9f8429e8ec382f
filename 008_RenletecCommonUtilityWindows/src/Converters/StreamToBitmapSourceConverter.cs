/*
 * Decodes a bound Stream into the first frame of its image for standard image controls, returning
 * UnsetValue for anything that is not a decodable, non-empty stream. ConvertBack always returns
 * UnsetValue.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Renletec.Common.Utility.Windows.Converters
{
    /// <summary>
    /// Converts a <see cref="Stream"/> to a <see cref="BitmapSource"/> in order to display the image with standard image controls.
    /// </summary>
    public class StreamToBitmapSourceConverter : IValueConverter
    {
        // Functions

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamToBitmapSourceConverter"/> class.
        /// </summary>
        public StreamToBitmapSourceConverter()
        {
            CacheOption = BitmapCacheOption.Default;
        }

        // Properties

        public BitmapCacheOption CacheOption { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-streams and empty seekable streams yield UnsetValue, so the binding falls back
            // to its fallback or default value.
            if (!(value is Stream stream) || (stream.CanSeek && stream.Length == 0))
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            // The position is saved and the stream rewound so decoding starts at the image header;
            // a non-seekable stream is decoded from wherever it stands.
            long streamPosition = stream.CanSeek ? stream.Position : 0;

            if (stream.CanSeek)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }

            try
            {
                BitmapDecoder decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, CacheOption);

                if (stream.CanSeek)
                {
                    // The original position is restored only after Create succeeds; if decoding
                    // throws, a seekable stream is left at its start.
                    stream.Seek(streamPosition, SeekOrigin.Begin);
                }

                if (decoder.Frames.Count > 0)
                {
                    // Only the first frame is returned, so a multi-frame image shows its first
                    // frame.
                    return decoder.Frames[0];
                }
            }
            catch (Exception)
            {
            }

            // Decoding errors and images without frames both end here.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
