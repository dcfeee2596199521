using System.ServiceModel;
using Axxon.Reporting.Plugin.Settings;

namespace Reporting.WebUI.ReportViewer.Settings
{
    /// <summary>
    /// Представляет службу конфигурации.
    /// </summary>
    [ServiceContract]
    [ServiceKnownType("GetKnownTypes", typeof(PluginKnownTypeProvider))]
    public interface IConfigurationService
    {
        /// <summary>
        /// Применяет новые конфигурационные данные указанного плагина.
        /// </summary>
        /// <param name="pluginName">Имя плагина.</param>
        /// <param name="configuration">Конфигурационные данные.</param>
        [OperationContract]
        void Apply(string pluginName, PluginConfiguration configuration);
    }
}
