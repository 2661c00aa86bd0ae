using System.Configuration;

namespace common
{
    public class ToolsNorrarelConfig
    {
        /// <summary>
        /// appSettings IsCheckWhiteList of the calling program's config file; only "true" turns
        /// the whitelist check on.
        /// </summary>
        public static bool IsCheckWhiteList()
        {
            return ConfigurationManager.AppSettings["IsCheckWhiteList"] == "true";
        }
    }
}
