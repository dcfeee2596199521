using System.Collections.Generic;

namespace DRAREREX.Intellect.CommonPluginDataSource.Contracts
{
    /// <summary>
    /// The platform's data the report plug-ins share.
    /// </summary>
    public interface IStorage
    {
        /// <summary>
        /// The platform's persons (users and operators).
        /// </summary>
        IEnumerable<IPerson> GetIntellectUsers();
    }
}
