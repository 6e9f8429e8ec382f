using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace Renletec.Module.Print.Utility
{
    /// <summary>
    /// Names a picture of a report: the entity it belongs to and, for models and meshes, the side
    /// (0 left, 1 right).
    /// </summary>
    internal struct ImageCacheKey
    {
        public ImageCacheKey(Guid uid, int imageIndex = 0)
        {
            Uid = uid;
            ImageIndex = imageIndex;
        }

        public Guid Uid { get; }

        public int ImageIndex { get; }
    }

    /// <summary>
    /// A picture file of the print spool folder with what a report needs to show it.
    /// </summary>
    internal sealed class ImageCacheData
    {
        public ImageCacheData()
        {
        }

        /// <summary>Reads the format, resolution and size of the picture in the stream.</summary>
        public ImageCacheData(Stream stream)
        {
            var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            var frame = decoder.Frames[0];
            MimeType = decoder.CodecInfo.MimeTypes.Split(',')[0];
            DpiX = frame.DpiX;
            DpiY = frame.DpiY;
            PixelWidth = frame.PixelWidth;
            PixelHeight = frame.PixelHeight;
        }

        public string FilePath { get; set; }

        public string MimeType { get; set; }

        public double DpiX { get; set; }

        public double DpiY { get; set; }

        public int PixelWidth { get; set; }

        public int PixelHeight { get; set; }
    }

    /// <summary>
    /// The pictures of a print session by id: a key is mapped to an id when a row names it, and
    /// the picture is made, per image type, only when a subreport first shows it.
    /// </summary>
    internal sealed class ImageCache : IDisposable
    {
        private readonly List<Entry> m_entries = new List<Entry>();
        private readonly Dictionary<ImageCacheKey, int> m_ids = new Dictionary<ImageCacheKey, int>();

        public Entry this[int imageId] => m_entries[imageId];

        /// <summary>The id of the key; negative when it is not mapped.</summary>
        public int GetImageId(ImageCacheKey key) => m_ids.TryGetValue(key, out var id) ? id : -1;

        /// <summary>Maps the key to a new id; the loader makes the picture of an image type.</summary>
        public int AddImageMapping(ImageCacheKey key, Func<ImageCacheKey, PrintImageType, ImageCacheData> loader)
        {
            m_entries.Add(new Entry(key, loader));
            m_ids.Add(key, m_entries.Count - 1);
            return m_entries.Count - 1;
        }

        public void Dispose()
        {
            m_entries.Clear();
            m_ids.Clear();
        }

        public sealed class Entry
        {
            private readonly Dictionary<PrintImageType, ImageCacheData> m_data = new Dictionary<PrintImageType, ImageCacheData>();
            private readonly ImageCacheKey m_key;
            private readonly Func<ImageCacheKey, PrintImageType, ImageCacheData> m_loader;

            internal Entry(ImageCacheKey key, Func<ImageCacheKey, PrintImageType, ImageCacheData> loader)
            {
                m_key = key;
                m_loader = loader;
            }

            /// <summary>
            /// The picture of the type, made on first use; null when it could not be made, which is
            /// kept too.
            /// </summary>
            public ImageCacheData GetImageData(PrintImageType imageType)
            {
                if (!IsResolved(imageType))
                {
                    SetIfNotResolved(imageType, m_loader(m_key, imageType));
                }

                return m_data[imageType];
            }

            public bool IsResolved(PrintImageType imageType) => m_data.ContainsKey(imageType);

            /// <summary>Keeps a picture made beforehand, as for the other side of a model.</summary>
            public void SetIfNotResolved(PrintImageType imageType, ImageCacheData data)
            {
                if (!IsResolved(imageType))
                {
                    m_data.Add(imageType, data);
                }
            }
        }
    }
}
