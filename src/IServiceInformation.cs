using BASRouterType = Talrotro.Api.FavoriteFieldsProxyService.FavoriteFieldsProxyConfig.BASRouterType;

namespace Talrotro.OfficeTools.DataModel.Basv
{
    /// <summary>
    /// The address of a BAS service
    /// </summary>
    public interface IServiceInformation
    {
        BASRouterType Router { get; }

        string ServiceName { get; }

        byte VersionMajor { get; }

        byte VersionMinor { get; }
    }
}
