// Stand-in for MoonPdfLib, written for LorraTec: only the members LorraTec calls.
// Page rendering is handed on to the PDFtoImage package (pdfium + SkiaSharp).

using System;
using System.Drawing;
using System.IO;
using PDFtoImage;
using SkiaSharp;

namespace MoonPdfLib.MuPdf
{
    /// <summary>
    /// Renders pages of a PDF file to bitmaps.
    /// </summary>
    public static class MuPdfWrapper
    {
        /// <summary>
        /// Renders one page of a PDF file.
        /// </summary>
        /// <param name="file">Path of the PDF file.</param>
        /// <param name="page">Page number; 1 is the first page.</param>
        /// <param name="zoom">Scale factor; 1 renders at 72 dpi.</param>
        /// <returns>The rendered page. The caller disposes it.</returns>
        public static Bitmap ExtractPage(string file, int page, float zoom)
        {
            int dpi = Math.Max(1, (int)Math.Round(72 * zoom));
            var options = new RenderOptions(Dpi: dpi);

            using (var pdf = File.OpenRead(file))
            using (SKBitmap rendered = Conversion.ToImage(pdf, false, null, page - 1, options))
            using (SKData png = rendered.Encode(SKEncodedImageFormat.Png, 100))
            using (var stream = new MemoryStream(png.ToArray()))
            using (var decoded = new Bitmap(stream))
            {
                // A Bitmap read from a stream needs that stream for its whole life, so copy it
                // into one that stands on its own.
                return new Bitmap(decoded);
            }
        }
    }
}
