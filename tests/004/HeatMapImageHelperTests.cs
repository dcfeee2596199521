/*
 * Checks the heat map helpers. GetHeatMapColor refuses values just outside 0..1 and
 * transformations without a mapping. ToHeatMapImage turns one byte per cell into a bitmap of the
 * given width and height, filled row by row, with 0 fully transparent and 100 a translucent red.
 */
using System;
using System.Drawing;
using DRAREREX.Intellect.CustomerBehavior.Models;
using DRAREREX.Reporting.CustomerBehaviorPlugin.Models.Helpers;
using Xunit;

namespace Tests.CustomerBehavior
{
    public class HeatMapImageHelperTests
    {
        [Fact]
        public void ValueOutsideZeroToOneIsRefused()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => HeatMapImageHelper.GetHeatMapColor(DataTransformationFunction.Linear, 1.01));
            Assert.Throws<ArgumentOutOfRangeException>(() => HeatMapImageHelper.GetHeatMapColor(DataTransformationFunction.Linear, -0.01));
        }

        [Fact]
        public void UnmappedTransformationThrows()
        {
            Assert.Throws<NotSupportedException>(() => HeatMapImageHelper.GetHeatMapColor(DataTransformationFunction.InQuart, 0.5));
        }

        [Fact]
        public void EmptyValuesGiveTransparentImageOfTheAskedSize()
        {
            // No values at all give a fully transparent image instead of a size mismatch.
            using (var image = (Bitmap)new byte[0].ToHeatMapImage(DataTransformationFunction.Linear, 7, 5))
            {
                Assert.Equal(new Size(7, 5), image.Size);
                Assert.Equal(0, image.GetPixel(3, 2).A);
            }
        }

        [Fact]
        public void SizeThatDoesNotMatchValuesIsRefused()
        {
            // Six values cannot fill 2x2 cells.
            Assert.Throws<InvalidOperationException>(() => new byte[6].ToHeatMapImage(DataTransformationFunction.Linear, 2, 2));
        }

        [Fact]
        public void ValuesAreLaidOutRowByRowFromColdToHot()
        {
            // With width 3, the values 0, 100, 50 fill the top row left to right, and the next
            // three fill the second row.
            using (var image = (Bitmap)new byte[] { 0, 100, 50, 100, 100, 100 }.ToHeatMapImage(DataTransformationFunction.Linear, 3, 2))
            {
                Assert.Equal(0, image.GetPixel(0, 0).A);
                var hot = image.GetPixel(1, 0);
                // A full value is drawn with alpha 190, not opaque.
                Assert.Equal(190, hot.A);
                Assert.True(hot.R > 200 && hot.G < 60 && hot.B < 60);
                var middle = image.GetPixel(2, 0);
                Assert.True(middle.G > middle.R && middle.G > middle.B);
            }
        }

        [Fact]
        public void ColoursCycleByIndex()
        {
            // Index 22 gives green, as the colours repeat by index.
            Assert.Equal(Color.Green, HeatMapImageHelper.GetColor(22));
        }
    }
}
