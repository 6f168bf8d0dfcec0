/*
 * Runs the factory's proxy end to end against the in-memory BAS node. Before each test the
 * application's appSettings are rewritten to choose the router, the timeout and the versions. Each
 * test calls WriteSettings before the factory call, so the proxy is built from the new settings,
 * and disposes the proxy at the end. The tests cover storing and reading fields, the callback
 * path, a timeout on a router that never answers, and bad settings that are logged or replaced by
 * defaults.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Talrotro.Api.FavoriteFieldsProxyService;
using Talrotro.Api.FavoriteFieldsProxyService.Utils;
using Xunit;

// The factory's tests change the application's settings and LoggerFacade's static settings.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talrotro.Api.FavoriteFieldsProxyService.Tests
{
    public class FavoritesServiceProxyFactoryTests
    {
        [Fact]
        public void StoredFieldsAreReadBackForTheirUserOnly()
        {
            // With no settings at all, the defaults must address the node's hosted service, or no
            // reply would come.
            WriteSettings();
            using (IFavoriteFieldsServiceProxy proxy = FavoritesServiceProxyFactory.GetFavoriteFieldsServiceProxy())
            {
                // Storing returns only after its reply, so the read that follows sees the stored
                // fields.
                Send(proxy, new Request { UserId = "ann", Fields = new string[] { "Name", "City" } });

                object callbackState = null;
                Response callbackResponse = null;
                ManualResetEvent callbackDone = new ManualResetEvent(false);
                object state = new object();
                // The callback gets the state passed here and ends its own request, so that path
                // is tested as well as the blocking one.
                IAsyncResult ar = proxy.BeginRequest(new Request { UserId = "ann" }, delegate(IAsyncResult result)
                {
                    callbackState = result.AsyncState;
                    callbackResponse = proxy.EndRequest(result);
                    callbackDone.Set();
                }, state);

                // The five-second bound makes a lost reply fail the test instead of hanging it.
                Assert.True(callbackDone.WaitOne(5000));
                Assert.Same(state, callbackState);
                Assert.Equal(new string[] { "Name", "City" }, callbackResponse.Fields);
                // Ending the same result again, after its callback, returns the same response
                // object.
                Assert.Same(callbackResponse, proxy.EndRequest(ar));
                // Nothing was stored for bob, so the node answers with an empty field list.
                Assert.Empty(Send(proxy, new Request { UserId = "bob" }).Fields);
            }
        }

        [Fact]
        public void RouterIsMatchedIgnoringCaseAndARequestNoServiceAnswersTimesOut()
        {
            // "prod" names the Prod router, where the local node does not answer.
            WriteSettings("FavoriteFieldsServiceProxyBASRouter", "prod", "FavoriteFieldsServiceProxyRequestTimeout", "300");
            using (IFavoriteFieldsServiceProxy proxy = FavoritesServiceProxyFactory.GetFavoriteFieldsServiceProxy())
            {
                // With a 300 ms timeout the unanswered request expires, and ending it throws
                // FavoriteFieldsProxyException.
                Assert.Throws<FavoriteFieldsProxyException>(() => Send(proxy, new Request { UserId = "ann" }));
            }
        }

        [Fact]
        public void UnknownRouterIsLoggedAtErrorAndNodeIsKept()
        {
            string logFile = Path.GetTempFileName();
            // LoggerFacade's settings are static, so these lines send the factory's configuration
            // error, logged at Error level, into this file.
            LoggerFacade.LogTraceLevel = TraceLevel.Error;
            LoggerFacade.LogResource = logFile;
            WriteSettings("FavoriteFieldsServiceProxyBASRouter", "Mars");
            using (IFavoriteFieldsServiceProxy proxy = FavoritesServiceProxyFactory.GetFavoriteFieldsServiceProxy())
            {
                // An unknown router does not fail the caller: the request still reaches the node
                // and gets its answer.
                Assert.Equal("cy", Send(proxy, new Request { UserId = "cy" }).UserId);
            }
            string log = File.ReadAllText(logFile);
            File.Delete(logFile);
            // The logged line carries the Error tag and the rejected value.
            Assert.Contains("[Error] Failed to read data from the configuration file", log);
            Assert.Contains("Mars", log);
        }

        [Fact]
        public void UnparseableNumbersKeepTheirDefaults()
        {
            // 300 exceeds a byte's 255, and "abc" and "x" are not numbers, so each setting keeps
            // its default. The reply shows that the defaults still address the node.
            WriteSettings("FavoriteFieldsServiceProxyRequestTimeout", "abc",
                          "FavoriteFieldsServiceProxyBASServiceVersionMajor", "300",
                          "FavoriteFieldsServiceProxyBASServiceVersionMinor", "x");
            using (IFavoriteFieldsServiceProxy proxy = FavoritesServiceProxyFactory.GetFavoriteFieldsServiceProxy())
            {
                Assert.Equal("dee", Send(proxy, new Request { UserId = "dee" }).UserId);
            }
        }

        private static Response Send(IFavoriteFieldsServiceProxy proxy, Request request)
        {
            // Begins with no callback or state, then ends at once, which waits for the reply.
            return proxy.EndRequest(proxy.BeginRequest(request, null, null));
        }

        /// <summary>
        /// Replaces the application's appSettings with the given key and value pairs
        /// </summary>
        private static void WriteSettings(params string[] keysAndValues)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Clearing first stops settings from an earlier test from carrying over.
            config.AppSettings.Settings.Clear();
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                config.AppSettings.Settings.Add(keysAndValues[i], keysAndValues[i + 1]);
            }
            config.Save(ConfigurationSaveMode.Modified);
            // Refreshing drops the cached appSettings section so that later reads see the saved
            // file.
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
