// Stand-in for the report renderer's PDF export: a plain PDF 1.4 writer (Helvetica text, JPEG pictures).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using PerpetuumSoft.Reporting.DOM;

namespace PerpetuumSoft.Reporting.Components
{
    /// <summary>
    /// Writes a document as a PDF file: one PDF page per page, text lines top to bottom.
    /// </summary>
    public class PdfExportFilter
    {
        private readonly List<long> _offsets = new List<long>();

        private MemoryStream _pdf;

        public void Export(Document document, Stream stream)
        {
            _pdf = new MemoryStream();
            _offsets.Clear();
            write("%PDF-1.4\n");
            var pages = document.Pages.Count == 0 ? new List<Page> { new Page() } : document.Pages;
            // Objects: 1 catalog, 2 page tree, 3 font, 4 info, then per page: page, content, pictures.
            int next = 5;
            var numbers = new List<int>();
            foreach (var page in pages)
            {
                numbers.Add(next);
                next += 2 + page.Items.Count(i => i.Jpeg != null);
            }
            obj("<< /Type /Catalog /Pages 2 0 R >>");
            obj("<< /Type /Pages /Kids [" + string.Join(" ", numbers.Select(k => k + " 0 R")) + "] /Count " + pages.Count + " >>");
            obj("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            obj("<< /Title (" + escape(document.Name) + ") /Producer (report renderer stand-in) >>");
            for (int p = 0; p < pages.Count; p++)
            {
                var pictures = pages[p].Items.Where(i => i.Jpeg != null).ToList();
                var resources = string.Join(" ", pictures.Select((pic, i) => "/Im" + i + " " + (numbers[p] + 2 + i) + " 0 R"));
                obj("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + InlineReportSlot.PageWidth + " " + InlineReportSlot.PageHeight + "] /Contents " + (numbers[p] + 1)
                    + " 0 R /Resources << /Font << /F1 3 0 R >> /XObject << " + resources + " >> >> >>");
                var content = new StringBuilder();
                int top = InlineReportSlot.PageHeight - InlineReportSlot.Margin, picture = 0;
                foreach (var item in pages[p].Items)
                {
                    top -= item.Height;
                    content.Append(item.Jpeg == null
                        ? string.Format(CultureInfo.InvariantCulture, "BT /F1 9 Tf {0} {1} Td ({2}) Tj ET\n", InlineReportSlot.Margin, top + 3, escape(item.Text))
                        : string.Format(CultureInfo.InvariantCulture, "q {0} 0 0 {1} {2} {3} cm /Im{4} Do Q\n", item.Width, item.Height, InlineReportSlot.Margin, top, picture++));
                }
                streamObject(string.Empty, latin1(content.ToString()));
                foreach (var pic in pictures)
                {
                    streamObject("/Type /XObject /Subtype /Image /Width " + pic.Width + " /Height " + pic.Height
                        + " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode ", pic.Jpeg);
                }
            }
            long xref = _pdf.Length;
            write("xref\n0 " + (_offsets.Count + 1) + "\n0000000000 65535 f \n");
            foreach (var offset in _offsets)
            {
                write(offset.ToString("D10") + " 00000 n \n");
            }
            write("trailer\n<< /Size " + (_offsets.Count + 1) + " /Root 1 0 R /Info 4 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            _pdf.WriteTo(stream);
        }

        private void obj(string body)
        {
            _offsets.Add(_pdf.Length);
            write(_offsets.Count + " 0 obj\n" + body + "\nendobj\n");
        }

        private void streamObject(string dictionary, byte[] data)
        {
            _offsets.Add(_pdf.Length);
            write(_offsets.Count + " 0 obj\n<< " + dictionary + "/Length " + data.Length + " >>\nstream\n");
            _pdf.Write(data, 0, data.Length);
            write("\nendstream\nendobj\n");
        }

        private void write(string text)
        {
            var bytes = latin1(text);
            _pdf.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Latin-1 bytes of the text; characters beyond it become '?'.
        /// </summary>
        private static byte[] latin1(string text)
        {
            return text.Select(c => c < 256 ? (byte)c : (byte)'?').ToArray();
        }

        private static string escape(string text)
        {
            return (text ?? "").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        }
    }
}
