namespace DRAREREX.Intellect.CustomerBehavior.Models
{
    /// <summary>
    /// The easing curve that maps a heat-map value 0..1 to its colour.
    /// </summary>
    public enum DataTransformationFunction
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint
    }
}
