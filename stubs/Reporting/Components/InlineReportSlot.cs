// Stand-in for the report renderer's template engine. A template is XML:
//   <Text>literal {path} {path:format}</Text>   a line (wrapped to the page width)
//   <If test="path">…</If>                      its content when the value is true
//   <Each source="path" as="x" match="x.a=y.b">…</Each>  its content for each item (those matching)
//   <Image url="{path}" />                      the picture downloaded from the url, when it loads
// A path starts at a data source (or an Each variable) and follows properties, fields and keys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using PerpetuumSoft.Reporting.DOM;

namespace PerpetuumSoft.Reporting.Components
{
    /// <summary>
    /// Binds a template to data sources and lays the result out on A4 pages.
    /// </summary>
    public class InlineReportSlot : IDisposable
    {
        /// <summary>
        /// Page size, margins, line height and wrap width are fixed here at A4 in points, so every
        /// rendered report gets the same layout; a real report template carries its own page sizes
        /// and control positions instead.
        /// </summary>
        public const int PageWidth = 595, PageHeight = 842, Margin = 40, LineHeight = 12, LineChars = 95;

        private const int MaxImageHeight = 300;

        private static readonly Regex Binding = new Regex(@"\{([^}:]+)(?::([^}]*))?\}");

        private readonly WebClient _web = new WebClient();

        private Document _document;

        private int _top;

        public Document RenderDocument(string template, IDictionary<string, object> dataSources)
        {
            _document = new Document();
            _top = 0;
            render(XElement.Parse(template), new Dictionary<string, object>(dataSources));
            return _document;
        }

        public void Dispose()
        {
            _web.Dispose();
        }

        private void render(XElement element, Dictionary<string, object> scope)
        {
            foreach (var child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "Text":
                        var text = bind(child.Value, scope);
                        for (int i = 0; i == 0 || i < text.Length; i += LineChars)
                        {
                            add(new PageItem { Text = text.Substring(i, Math.Min(LineChars, text.Length - i)), Height = LineHeight });
                        }
                        break;
                    case "If":
                        if (Equals(resolve((string)child.Attribute("test"), scope), true))
                        {
                            render(child, scope);
                        }
                        break;
                    case "Each":
                        var name = (string)child.Attribute("as");
                        var match = ((string)child.Attribute("match") ?? "").Split('=');
                        foreach (var item in (IEnumerable)resolve((string)child.Attribute("source"), scope) ?? new object[0])
                        {
                            var inner = new Dictionary<string, object>(scope);
                            inner[name] = item;
                            if (match.Length < 2 || Equals(str(resolve(match[0], inner)), str(resolve(match[1], inner))))
                            {
                                render(child, inner);
                            }
                        }
                        break;
                    case "Image":
                        var picture = load(bind((string)child.Attribute("url"), scope));
                        if (picture != null)
                        {
                            add(picture);
                        }
                        break;
                }
            }
        }

        private void add(PageItem item)
        {
            if (_top - item.Height < Margin)
            {
                _document.Pages.Add(new Page());
                _top = PageHeight - Margin;
            }
            _document.Pages.Last().Items.Add(item);
            _top -= item.Height;
        }

        private PageItem load(string url)
        {
            try
            {
                using (var source = Image.FromStream(new MemoryStream(_web.DownloadData(url))))
                {
                    var scale = Math.Min(1.0, Math.Min((PageWidth - 2.0 * Margin) / source.Width, (double)MaxImageHeight / source.Height));
                    int width = Math.Max(1, (int)(source.Width * scale)), height = Math.Max(1, (int)(source.Height * scale));
                    using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
                    using (var graphics = Graphics.FromImage(bitmap))
                    using (var jpeg = new MemoryStream())
                    {
                        graphics.Clear(Color.White);
                        graphics.DrawImage(source, 0, 0, width, height);
                        bitmap.Save(jpeg, ImageFormat.Jpeg);
                        return new PageItem { Jpeg = jpeg.ToArray(), Width = width, Height = height };
                    }
                }
            }
            catch (Exception)
            {
                // A picture that can't be had leaves its place empty, as a missing file does.
                return null;
            }
        }

        private static string bind(string text, Dictionary<string, object> scope)
        {
            return Binding.Replace(text ?? "", m =>
            {
                var value = resolve(m.Groups[1].Value, scope);
                var formattable = value as IFormattable;
                return m.Groups[2].Success && formattable != null ? formattable.ToString(m.Groups[2].Value, null) : str(value);
            });
        }

        private static string str(object value)
        {
            return value == null ? "" : value.ToString();
        }

        private static object resolve(string path, Dictionary<string, object> scope)
        {
            var parts = path.Trim().Split('.');
            object value;
            scope.TryGetValue(parts[0], out value);
            foreach (var part in parts.Skip(1))
            {
                if (value == null)
                {
                    return null;
                }
                var dictionary = value as IDictionary;
                var type = value.GetType();
                var property = type.GetProperty(part);
                var field = type.GetField(part);
                value = dictionary != null ? dictionary[part]
                    : property != null ? property.GetValue(value, null)
                    : field != null ? field.GetValue(value) : null;
            }
            return value;
        }
    }
}
