using System.Data.SqlClient;
using System.Linq;
using DRAREREX.Intellect.DataTypes;

namespace Axxon.Reporting.Plugin.Helpers
{
    public static class IntellectCamera
    {
        /// <summary>
        /// The camera's IP address as the platform's database holds it, or defaultIp when the camera
        /// has none there.
        /// </summary>
        public static string GetIntellectCameraIpAddress(string cameraId, string defaultIp)
        {
            using (var context = new DRAREREX_DBContext(DBSettings.PSIMDB))
            {
                return context.Database.SqlQuery<string>("SELECT ip FROM OBJ_CAM WHERE id = @id", new SqlParameter("id", cameraId))
                    .FirstOrDefault() ?? defaultIp;
            }
        }
    }
}
