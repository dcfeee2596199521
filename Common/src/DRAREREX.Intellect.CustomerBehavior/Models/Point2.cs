namespace DRAREREX.Intellect.CustomerBehavior.Models
{
    /// <summary>
    /// A point in fractions of the image size: 0 is the left (top) edge, 1 the right (bottom) one.
    /// </summary>
    public class Point2
    {
        public float X { get; set; }

        public float Y { get; set; }
    }
}
