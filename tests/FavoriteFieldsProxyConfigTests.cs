/*
 * Checks a FavoriteFieldsProxyConfig built from explicit values. An empty log path is replaced by
 * a path under the temp folder, and ToString writes each setting as an element that holds its
 * value.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Talrotro.Api.FavoriteFieldsProxyService.Tests
{
    public class FavoriteFieldsProxyConfigTests
    {
        [Fact]
        public void EmptyLogPathFallsBackToTheTempFolderAndToStringListsEverySetting()
        {
            // The arguments, matched by the expected output below, are: timeout 500, trace level
            // Info, log path "", service id 7, version 3.1, router Beta, compression on and config
            // URI "uri".
            FavoriteFieldsProxyConfig config = new FavoriteFieldsProxyConfig(500, TraceLevel.Info, "", 7, 3, 1, FavoriteFieldsProxyConfig.BASRouterType.Beta, true, "uri");

            Assert.StartsWith(Path.GetTempPath(), config.LogResource);
            string text = config.ToString();
            // The boolean appears as True and the enums by name, the default string forms of those
            // values.
            foreach (string setting in new string[] { "<LogTraceLevel>Info</LogTraceLevel>", "<LogResource>" + config.LogResource + "</LogResource>",
                                                      "<BASServiceId>7</BASServiceId>", "<BASVersionMajor>3</BASVersionMajor>",
                                                      "<BASVersionMinor>1</BASVersionMinor>", "<BASRouter>Beta</BASRouter>",
                                                      "<CompressionOn>True</CompressionOn>", "<TalrotroApiConfigURI>uri</TalrotroApiConfigURI>",
                                                      "<RequestTimeout>500</RequestTimeout>" })
            {
                Assert.Contains(setting, text);
            }
        }
    }
}
