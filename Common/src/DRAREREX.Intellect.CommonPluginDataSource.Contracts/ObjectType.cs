namespace DRAREREX.Intellect.CommonPluginDataSource.Contracts
{
    /// <summary>
    /// An object type of the platform with its display name.
    /// </summary>
    public class ObjectType
    {
        public string Objtype { get; set; }

        public string Name { get; set; }
    }
}
