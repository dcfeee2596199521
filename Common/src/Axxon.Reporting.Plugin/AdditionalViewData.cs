using System.Collections.Generic;

namespace Axxon.Reporting.Plugin
{
    /// <summary>
    /// What a report hands its editor: lists, trees and list-making functions by view data key.
    /// </summary>
    public class AdditionalViewData : Dictionary<string, object>
    {
    }
}
