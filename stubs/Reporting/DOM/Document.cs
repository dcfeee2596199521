// Stand-in for the report renderer's document model: a named list of pages of text lines and pictures.
using System.Collections.Generic;

namespace PerpetuumSoft.Reporting.DOM
{
    /// <summary>
    /// A rendered report: pages ready to export.
    /// </summary>
    public class Document
    {
        public Document()
        {
            Pages = new List<Page>();
        }

        public string Name { get; set; }

        public List<Page> Pages { get; private set; }
    }

    /// <summary>
    /// One page: its items top to bottom.
    /// </summary>
    public class Page
    {
        public Page()
        {
            Items = new List<PageItem>();
        }

        public List<PageItem> Items { get; private set; }
    }

    /// <summary>
    /// A line of text, or a JPEG picture (Text null) of the given size in points.
    /// </summary>
    public class PageItem
    {
        public string Text { get; set; }

        public byte[] Jpeg { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
