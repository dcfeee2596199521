/*
 * Renders customer-behaviour heat maps as bitmaps: an array of per-pixel percentages becomes a
 * coloured image, a matching legend strip shows the scale, and zone polygons with titles can be
 * drawn over a background image. Each percentage is scaled to 0..1, reshaped by a chosen easing
 * curve and mapped to a hue running from cold at 160 to hot at 0, with very low values faded
 * toward transparency. The legend samples the same colour function across its width, so image and
 * legend agree for a given DataTransformationFunction. A shared font and a fixed colour palette
 * are reused by every drawing call.
 */
namespace DRAREREX.Reporting.CustomerBehaviorPlugin.Models.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Text;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Web;
    using DRAREREX.Intellect.CustomerBehavior.Models;
    using DRAREREX.Intellect.DataTypes;
    using DRAREREX.Reporting.Utility;

    internal static class HeatMapImageHelper
    {
        /// <summary>
        /// Maximum alpha out of 255; GetHeatMapColor lowers it only for values below 0.1.
        /// </summary>
        static int HEATMAP_TRANSPARENCY = 190;
        static double HSL_AVERAGE_SATURATION = 180;
        static double HSL_AVERAGE_LUMINOSITY = 120;
        static double HSL_HUE_COLD = 160;
        static double HSL_HUE_HOT = 0;

        /// <summary>
        /// One font instance is shared by every drawing call through DefaultFont.
        /// </summary>
        static System.Drawing.Font _font = new Font("Arial", 12, GraphicsUnit.Point);


        /// <summary>
        /// Draws onto the given image itself and returns that same instance; zone points are
        /// fractions of the image size, so a point (0.5, 0.25) on an 800x600 image lands at (400,
        /// 150).
        /// </summary>
        public static System.Drawing.Image DrawZones(this System.Drawing.Image background, IEnumerable<DrawableZone> zones)
        {
            using (var graphics = Graphics.FromImage(background))
            {
                graphics.SmoothingMode = SmoothingMode.HighQuality;

                foreach (var zone in zones)
                {
                    using (var pen = new Pen(zone.Color))
                    using (var brush = new SolidBrush(zone.Color))
                    {
                        graphics.DrawPolygon(pen, zone.Points.Select(a => new PointF(a.X * background.Width, a.Y * background.Height)).ToArray());
                        // The title is anchored at the first point, so every zone needs at least
                        // one point.
                        graphics.DrawString(zone.Title, DefaultFont(), brush, zone.Points[0].X * background.Width, zone.Points[0].Y * background.Height);
                    }
                }
            }
            return background;
        }

        // simple linear tweening - no easing
        internal static double linear(double t)
        {
            return t;
        }

        internal static double easeInQuad(double t)
        {
            return t * t;
        }

        /// <summary>
        /// For t in 0..1 this rises fast then slows: t = 0.5 gives 0.75.
        /// </summary>
        internal static double easeOutQuad(double t)
        {
            return t * (2 - t);
        }

        internal static double easeInOutQuad(double t)
        //// quadratic easing in/out - acceleration until halfway, then deceleration
        {
            // Below the midpoint the curve is 2t², above it mirrors: t = 0.25 gives 0.125 and t =
            // 0.75 gives 0.875.
            if (t < .5) return 2 * t * t;
            else return -1 + (4 - 2 * t) * t;
        }

        internal static double easeInCubic(double t)
        {
            return t * t * t;
        }

        internal static double easeOutCubic(double t)
        {
            // The pre-decrement runs first, so all three factors use t - 1: t = 0.5 gives (-0.5)³
            // + 1 = 0.875.
            return (--t) * t * t + 1;
        }

        internal static double easeInOutCubic(double t)
        {
            if (t < .5)
                return 4 * t * t * t;
            else
                return (t - 1) * (2 * t - 2) * (2 * t - 2) + 1;
        }

        internal static double easeInQuart(double t)
        {
            return t * t * t * t;
        }

        internal static double easeOutQuart(double t)
        {
            // Computes 1 - (t - 1)⁴, so t = 0.5 gives 0.9375.
            return 1 - (--t) * t * t * t;
        }

        internal static double easeInOutQuart(double t)
        {
            if (t < .5) return 8 * t * t * t * t;
            else return 1 - 8 * (--t) * t * t * t;
        }

        internal static double easeInQuint(double t)
        {
            return t * t * t * t * t;
        }

        internal static double easeOutQuint(double t)
        {
            // Computes 1 + (t - 1)⁵, so t = 0.5 gives 0.96875.
            return 1 + (--t) * t * t * t * t;
        }

        internal static double easeInOutQuint(double t)
        {
            if (t < .5)
                return 16 * t * t * t * t * t;
            return 1 + 16 * (--t) * t * t * t * t;
        }

        /// <summary>
        /// Maps each of seven DataTransformationFunction values to its curve; any other value
        /// throws NotSupportedException.
        /// </summary>
        internal static Func<double, double> dataTransformationFunc(DataTransformationFunction func)
        {
            switch (func)
            {
                case DataTransformationFunction.Linear: return linear;
                case DataTransformationFunction.InQuad: return easeInQuad;
                case DataTransformationFunction.OutQuad: return easeOutQuad;
                case DataTransformationFunction.InOutQuad: return easeInOutQuad;
                case DataTransformationFunction.InCubic: return easeInCubic;
                case DataTransformationFunction.OutCubic: return easeOutCubic;
                case DataTransformationFunction.InOutCubic: return easeInOutCubic;
                default: throw new NotSupportedException("unknown DataTransformationFunction");
            }
        }

        /// <summary>
        /// Values outside 0..1 are rejected by the guard before any colour is built.
        /// </summary>
        internal static System.Drawing.Color GetHeatMapColor(DataTransformationFunction func, double value)
        {
            Guard.ArgumentInRangeInclusive(value, "color", 0.0, 1.0);
            var transform = dataTransformationFunc(func);
            // Values under 0.1 fade in linearly: 0.05 gives alpha 0.5 × 190 = 95, while 0.1 and
            // above get the full 190.
            var alpha = value < 0.1 ? (int)(linear(value * 10) * HEATMAP_TRANSPARENCY) : HEATMAP_TRANSPARENCY;
            return System.Drawing.Color.FromArgb(alpha,
                // cold to hot color
                new HSLColor(HSL_HUE_COLD * (1 - transform(value)), HSL_AVERAGE_SATURATION, HSL_AVERAGE_LUMINOSITY));
        }

        /// <summary>
        /// Returns a new 46-pixel-high bitmap that the caller owns: a 20-pixel colour gradient, a
        /// 2-pixel black bar, tick marks and 0%, 50% and 100% labels.
        /// </summary>
        public static Bitmap Legend(DataTransformationFunction func, int legendWidth)
        {
            var totalHeight = 46;
            var bitmap = new Bitmap(legendWidth, totalHeight);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;

                for (var x = 0; x < legendWidth; ++x)
                {
                    // Column x samples x / legendWidth, so the last column shows (w - 1) / w
                    // rather than exactly 1.
                    using (var brush = new SolidBrush(GetHeatMapColor(func, (double)x / legendWidth)))
                    {
                        g.FillRectangle(brush, x, 0, 1, totalHeight - 26);
                    }
                }

                g.FillRectangle(System.Drawing.Brushes.Black, 0, totalHeight - 26, legendWidth, 2);

                g.DrawLine(System.Drawing.Pens.Black, 0, totalHeight - 24, 0, totalHeight - 20);
                // The right-end tick is drawn separately because the loop below stops at i = 99.
                g.DrawLine(System.Drawing.Pens.Black, legendWidth - 1, totalHeight - 24, legendWidth - 1, totalHeight - 20);

                for (var i = 0; i < 100; ++i)
                {
                    var x = (float)i / 100 * legendWidth;
                    // Every 25th step gets a 4-pixel tick, every 5th a 2-pixel tick, the rest 1
                    // pixel.
                    if (i % 25 == 0)
                        g.DrawLine(System.Drawing.Pens.Black, x, totalHeight - 24.0f, x, totalHeight - 20.0f);
                    else if (i % 5 == 0)
                        g.DrawLine(System.Drawing.Pens.Black, x, totalHeight - 24.0f, x, totalHeight - 22.0f);
                    else
                        g.DrawLine(System.Drawing.Pens.Black, x, totalHeight - 24.0f, x, totalHeight - 23.0f);
                }

                g.DrawString("0%", HeatMapImageHelper.DefaultFont(), Brushes.Black, 0, totalHeight - 19);
                g.DrawString("50%", HeatMapImageHelper.DefaultFont(), Brushes.Black, legendWidth / 2 - 20, totalHeight - 19);
                g.DrawString("100%", HeatMapImageHelper.DefaultFont(), Brushes.Black, legendWidth - 45, totalHeight - 19);
            }
            return bitmap;
        }

        /// <summary>
        /// A titled polygon in image-relative coordinates, drawn by DrawZones in its own colour.
        /// </summary>
        public class DrawableZone
        {
            public string Title { get; set; }
            public System.Drawing.Color Color { get; set; }
            public DRAREREX.Intellect.CustomerBehavior.Models.Point2[] Points { get; set; }
        }

        /// <summary>
        /// Values are percentages stored row by row, so pixel (x, y) reads index x + y·width; with
        /// width 4, pixel (1, 2) reads index 9. An empty array yields a blank bitmap of the
        /// requested size, and any value above 100 fails the range guard in GetHeatMapColor.
        /// </summary>
        public static Image ToHeatMapImage(this byte[] values, DataTransformationFunction func, int width, int height)
        {
            Guard.Verify(values.Length == 0 || width * height == values.Length, "Width and height doesn't match data array");
            var image = new Bitmap(width, height);
            if (values.Length > 0)
            {
                for (var y = 0; y < height; y++)
                {
                    for (var x = 0; x < width; x++)
                    {
                        image.SetPixel(x, y, GetHeatMapColor(func, values[x + y * width] / 100.0));
                    }
                }
            }
            return image;
        }

        public static Font DefaultFont()
        {
            return _font;
        }

        /// <summary>
        /// Fixed palette of 21 colours, indexed cyclically by GetColor.
        /// </summary>
        public static Color[] Colors =
        {
            System.Drawing.Color.Red,
            System.Drawing.Color.Green,
            System.Drawing.Color.Indigo,
            System.Drawing.Color.YellowGreen,
            System.Drawing.Color.OrangeRed,
            System.Drawing.Color.Blue,
            System.Drawing.Color.Orange,
            System.Drawing.Color.Violet,
            System.Drawing.Color.DarkGoldenrod,
            System.Drawing.Color.DarkGreen,
            System.Drawing.Color.DarkMagenta,
            System.Drawing.Color.DarkOliveGreen,
            System.Drawing.Color.DarkSlateBlue,
            System.Drawing.Color.DeepPink,
            System.Drawing.Color.DeepSkyBlue,
            System.Drawing.Color.DodgerBlue,
            System.Drawing.Color.Firebrick,
            System.Drawing.Color.Fuchsia,
            System.Drawing.Color.Lavender,
            System.Drawing.Color.LightCoral,
            System.Drawing.Color.Maroon,
        };

        public static Color GetColor(int i)
        {
            // Indices wrap around the palette: 23 maps to 23 % 21 = 2, Indigo; a negative index
            // leaves a negative remainder and ElementAt throws.
            return Colors.ElementAt(i % Colors.Length);
        }
    }
}
