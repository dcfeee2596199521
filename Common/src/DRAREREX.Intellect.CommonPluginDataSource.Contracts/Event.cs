namespace DRAREREX.Intellect.CommonPluginDataSource.Contracts
{
    /// <summary>
    /// An event (action) an object type of the platform raises, with its display name.
    /// </summary>
    public class Event
    {
        public string ObjectType { get; set; }

        public string Action { get; set; }

        public string Name { get; set; }
    }
}
