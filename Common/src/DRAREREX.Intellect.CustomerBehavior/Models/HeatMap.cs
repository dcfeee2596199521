namespace DRAREREX.Intellect.CustomerBehavior.Models
{
    /// <summary>
    /// A detector's heat map: percentages 0..100 row by row (index x + y * Width); empty when
    /// there is no data.
    /// </summary>
    public class HeatMap
    {
        public byte[] Values { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
