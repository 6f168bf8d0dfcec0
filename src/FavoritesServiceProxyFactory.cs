/*
 * Builds the favorite-fields proxy from application configuration. GetFavoriteFieldsServiceProxy
 * reads a name-value settings collection inside a using scope opened by
 * AppSettingsWrapper.Set(null). It turns those settings into service information and a timeout and
 * constructs the BAS-backed proxy. The scope ends when the method returns, after the proxy is
 * built.
 */
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DataModel.Basv;
using Talrotro.Util;
using Talrotro.Api.FavoriteFieldsProxyService.Utils;
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using BASRouterType = Talrotro.Api.FavoriteFieldsProxyService.FavoriteFieldsProxyConfig.BASRouterType;

namespace Talrotro.Api.FavoriteFieldsProxyService
{
    public static class FavoritesServiceProxyFactory
    {
        public static IFavoriteFieldsServiceProxy GetFavoriteFieldsServiceProxy()
        {
            using (AppSettingsWrapper.Set(null))
            {
                var config = FieldServiceConfig.GetFavoriteFieldsServiceProxyConfiguration();

                int timeout;
                return new FavoriteFieldsProxyBasv(GetServiceInformation(config, out timeout), timeout);
            }
        }
        #region Internal

        private static IServiceInformation GetServiceInformation(NameValueCollection config, out int requestTimeout)
        {
            // Defaults apply per key: a missing key or an unparsable value leaves the matching
            // default in place.
            requestTimeout = 15000;
            // set defaults
            string basServiceName = "flstrpaassvc";
            byte basServiceVersionMajor = 1;
            byte basServiceVersionMinor = 4;
            BASRouterType basRouter = BASRouterType.Node;
            try
            {
                #region INTERNAL
                string val = string.Empty;
                
                if ((val = config.Get("FavoriteFieldsServiceProxyBASServiceName")) != null)
                {
                    basServiceName = val;
                }

                if ((val = config.Get("FavoriteFieldsServiceProxyRequestTimeout")) != null)
                {
                    // A value that cannot be parsed keeps the default.
                    requestTimeout = int.TryParse(val, out int timeout) ? timeout : requestTimeout;
                }

                if ((val = config.Get("FavoriteFieldsServiceProxyBASServiceVersionMajor")) != null)
                {
                    // A failed byte parse, for example "300", also keeps the default.
                    basServiceVersionMajor = byte.TryParse(val, out byte versionMajor) ? versionMajor : basServiceVersionMajor;
                }
                if ((val = config.Get("FavoriteFieldsServiceProxyBASServiceVersionMinor")) != null)
                {
                    basServiceVersionMinor = byte.TryParse(val, out byte versionMinor) ? versionMinor : basServiceVersionMinor;
                }
                if ((val = config.Get("FavoriteFieldsServiceProxyBASRouter")) != null)
                {
                    // Enum.Parse ignores case but throws on an unknown name. Because the router is
                    // read last, the catch then keeps every value parsed above, and only the
                    // router stays Node.
                    basRouter = (BASRouterType)Enum.Parse(typeof(BASRouterType), val, true);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Goes to LoggerFacade's configured log file only when its trace level is Error or
                // more verbose; with the level at its default of Off, nothing is written.
                LoggerFacade.SafeWrite(TraceLevel.Error, "Failed to read data from the configuration file", ex);
            }

            // A null config throws at the first Get, the exception is caught, and every setting
            // keeps its default.
            return new ServiceInformation(basRouter, basServiceName, basServiceVersionMajor, basServiceVersionMinor);
        }
        #endregion
    }
}
