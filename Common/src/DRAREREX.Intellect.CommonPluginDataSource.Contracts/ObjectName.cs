namespace DRAREREX.Intellect.CommonPluginDataSource.Contracts
{
    /// <summary>
    /// An object of the platform: its type, its id within the type and its name.
    /// </summary>
    public class ObjectName
    {
        public string Objtype { get; set; }

        public string Objid { get; set; }

        public string Name { get; set; }
    }
}
