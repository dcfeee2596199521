using System;
using System.Drawing;

namespace DRAREREX.Reporting.Utility
{
    /// <summary>
    /// A colour given by hue, saturation and luminosity, each on the 0..240 scale (hue 0 is red,
    /// 80 green, 160 blue); converts to an opaque System.Drawing.Color.
    /// </summary>
    public class HSLColor
    {
        private const double SCALE = 240.0;

        private readonly double _hue;
        private readonly double _saturation;
        private readonly double _luminosity;

        public HSLColor(double hue, double saturation, double luminosity)
        {
            _hue = hue / SCALE;
            _saturation = saturation / SCALE;
            _luminosity = luminosity / SCALE;
        }

        public static implicit operator Color(HSLColor hsl)
        {
            var q = hsl._luminosity < 0.5
                ? hsl._luminosity * (1 + hsl._saturation)
                : hsl._luminosity + hsl._saturation - hsl._luminosity * hsl._saturation;
            var p = 2 * hsl._luminosity - q;
            return Color.FromArgb(toByte(p, q, hsl._hue + 1.0 / 3), toByte(p, q, hsl._hue), toByte(p, q, hsl._hue - 1.0 / 3));
        }

        /// <summary>
        /// One RGB component for the hue shifted by a third of the circle.
        /// </summary>
        private static int toByte(double p, double q, double hue)
        {
            hue = hue < 0 ? hue + 1 : hue > 1 ? hue - 1 : hue;
            var value = hue < 1.0 / 6 ? p + (q - p) * 6 * hue
                : hue < 0.5 ? q
                : hue < 2.0 / 3 ? p + (q - p) * (2.0 / 3 - hue) * 6
                : p;
            return (int)Math.Round(Math.Max(0, Math.Min(1, value)) * 255);
        }
    }
}
