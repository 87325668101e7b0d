/*
 * Renders a displayed element as a bitmap and sends it to a PNG file, to the clipboard or to a
 * drawing visual for printing. Render is the shared step: it paints a white rectangle the size of
 * the element's ActualWidth and ActualHeight, then the element through a VisualBrush on top, so
 * transparent parts come out white. It then rasterizes the result at the requested resolution.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DranoTra.Utils
{
    /// <summary>
    /// Pictures of a displayed element, on a white background.
    /// </summary>
    public static class GraphicExport
    {
        public static void SaveToPng(FrameworkElement element, string path)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(Render(element, 96, 96)));
            using (var stream = File.Create(path))
            {
                encoder.Save(stream);
            }
        }

        public static void CopyToClipBoard(FrameworkElement element)
        {
            Clipboard.SetImage(Render(element, 96, 96));
        }

        /// <summary>
        /// The element as a visual of its on-screen size, drawn at the given resolution, for
        /// PrintVisual.
        /// </summary>
        public static Visual DrawVisual(FrameworkElement element, double dpiX, double dpiY)
        {
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                // The bitmap, which may hold more pixels than the screen, is drawn back at the
                // element's own size, so a print keeps the layout size with finer detail.
                context.DrawImage(Render(element, dpiX, dpiY), new Rect(0, 0, element.ActualWidth, element.ActualHeight));
            }
            return visual;
        }

        private static BitmapSource Render(FrameworkElement element, double dpiX, double dpiY)
        {
            var bounds = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
            var drawing = new DrawingVisual();
            using (var context = drawing.RenderOpen())
            {
                context.DrawRectangle(Brushes.White, null, bounds);
                context.DrawRectangle(new VisualBrush(element), null, bounds);
            }
            // Pixel size scales from WPF's 96 units an inch: a 400-unit-wide element at 300 dpi
            // gives ceil(400 × 300 / 96) = 1250 pixels.
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(bounds.Width * dpiX / 96), (int)Math.Ceiling(bounds.Height * dpiY / 96), dpiX, dpiY, PixelFormats.Pbgra32);
            bitmap.Render(drawing);
            return bitmap;
        }
    }
}
