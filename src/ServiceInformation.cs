/*
 * Holds the router, service name and major and minor version that address one BAS service. All
 * four are set once in the constructor and only read afterwards, through IServiceInformation.
 * BasvProxyConnector reads them to address each Send and to word its timeout error.
 */
using BASRouterType = Talrotro.Api.FavoriteFieldsProxyService.FavoriteFieldsProxyConfig.BASRouterType;

namespace Talrotro.OfficeTools.DataModel.Basv
{
    public sealed class ServiceInformation : IServiceInformation
    {
        // BAS router to use
        private readonly BASRouterType _router;
        private readonly string _serviceName;
        /// <summary>
        /// Each version part is a byte, so it ranges from 0 to 255.
        /// </summary>
        private readonly byte _versionMajor;
        private readonly byte _versionMinor;

        public ServiceInformation(BASRouterType router, string serviceName, byte versionMajor, byte versionMinor)
        {
            _router = router;
            _serviceName = serviceName;
            _versionMajor = versionMajor;
            _versionMinor = versionMinor;
        }

        public BASRouterType Router
        {
            get { return _router; }
        }

        public string ServiceName
        {
            get { return _serviceName; }
        }

        public byte VersionMajor
        {
            get { return _versionMajor; }
        }

        public byte VersionMinor
        {
            get { return _versionMinor; }
        }
    }
}
