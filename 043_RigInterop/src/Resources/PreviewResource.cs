/*
 * Base for resources with an optional preview image. A derived loader calls InitializePreview to
 * record the preview path only when it is usable. The image is decoded lazily on first access to
 * Preview, and any decoding failure yields null rather than an exception.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using Renletec.Common.Utility;
using Rig.Interop.Core.Resources;

namespace Rig.Interop.Resources
{
    public abstract class PreviewResource : TaggedResource
    {
        protected PreviewResource(IResourceLibrary library, string resourceUri)
            : base(library, resourceUri)
        {
            // Lazy runs LoadPreview at most once and caches the result, including null, so
            // InitializePreview must be called before Preview is first read.
            m_preview = new Lazy<BitmapSource>(LoadPreview);
        }

        public BitmapSource Preview => m_preview.Value;

        protected void InitializePreview(string url, string format)
        {
            // The path is kept only if the path and the format are both non-empty and the library
            // actually contains that file.
            if (!string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(format) && Library.ResourceAccessor.ContainsResource(url))
            {
                m_previewUrl = url;
                RelatedFiles.Add(url);
            }
            else
            {
                m_previewUrl = null;
            }
        }

        #region private members
        private readonly Lazy<BitmapSource> m_preview;
        private string m_previewUrl;

        private BitmapSource LoadPreview()
        {
            // A null or empty path means no usable preview was recorded.
            if (string.IsNullOrEmpty(m_previewUrl)) return null;

            try
            {
                using (var stream = Library.ResourceAccessor.OpenResourceForReading(m_previewUrl))
                {
                    // OnLoad decodes all pixels immediately, so the bitmap stays valid after the
                    // stream is disposed.
                    var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                    // Only the first frame is used, and an image with no frames yields null.
                    return decoder.Frames.Count > 0 ? decoder.Frames[0] : null;
                }
            }
            catch (Exception) // the preview is not a must-have, so we don't throw anything
            {
                return null;
            }
        }
        #endregion
    }
}
