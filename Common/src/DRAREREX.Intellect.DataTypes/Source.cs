namespace DRAREREX.Intellect.DataTypes
{
    /// <summary>
    /// An object of the platform: its id and name as its OBJ_ table holds them.
    /// </summary>
    public class Source
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
