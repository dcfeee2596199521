using System;

namespace DRAREREX.Intellect.CommonPluginDataSource.Contracts
{
    /// <summary>
    /// A person of the platform; the one whose Id is "*" is the administrator.
    /// </summary>
    public interface IPerson
    {
        Guid Guid { get; }

        string Id { get; }

        string FullName { get; }
    }
}
