// Stand-in for the maker's data model library: it hands out the favorite fields proxy's settings,
// the appSettings of the source that Talrotro.Util.AppSettingsWrapper holds.
using System.Collections.Specialized;
using Talrotro.Util;

namespace Talrotro.OfficeTools.DataModel
{
    public static class FieldServiceConfig
    {
        public static NameValueCollection GetFavoriteFieldsServiceProxyConfiguration()
        {
            return AppSettingsWrapper.AppSettings;
        }
    }
}
