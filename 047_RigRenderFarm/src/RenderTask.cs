/*
 * Base for a render job: subclasses hold the view settings and write an encoded image to a stream.
 * This class adds a helper that returns the result as a WPF bitmap.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Rig.Interop.Wpf;

namespace Rig.RenderFarm
{
    public abstract class RenderTask : IDisposable
    {
        public abstract Color BackgroundColor { get; set; }
        public abstract Color GridColor { get; set; }
        public abstract bool ShowAxis { get; set; }
        public abstract bool ShowGrid { get; set; }
        public abstract bool ShowControls { get; set; }
        public abstract bool EnableVigneting { get; set; }
        public abstract double GridStep { get; set; }
        public abstract double Dpi { get; set; }
        public abstract double RenderScale { get; set; }
        public abstract Size ViewSize { get; set; }
        public abstract OfflineView.ImageSizeSource SizeSource { get; set; }
        public abstract bool ZoomToFit { get; set; }
        public abstract Interop.ImageFormat Format { get; set; }

        protected RenderTask()
        {

        }

        ~RenderTask()
        {
            Dispose(false);
        }

        public abstract void Render(Stream image);

        public BitmapSource Render()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Sets Format to BMP before rendering, and the setting stays on the task after
                // this call.
                Format = Interop.ImageFormat.Bmp;
                Render(stream);
                // Rewinds so decoding starts at the first byte, and OnLoad reads the whole image
                // before the using block disposes the stream.
                stream.Position = 0;
                return BitmapFrame.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
        }

        /// <summary>
        /// Empty hook for subclasses; the finalizer calls it with false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {

        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
