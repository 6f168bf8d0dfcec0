/*
 * Checks ExpiringCache's expiry. Items taken out with GetItem(key, true) or Remove never reach the
 * expiry handler. An item left past its timeout is handed to the handler. A disposed cache keeps
 * nothing that is added to it.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace Talrotro.Api.FavoriteFieldsProxyService.Tests
{
    public class ExpiringCacheTests
    {
        [Fact]
        public void OnlyItemsNotTakenOutExpireToTheirHandler()
        {
            List<string> expired = new List<string>();
            using (ExpiringCache<string, string> cache = new ExpiringCache<string, string>(delegate(string item) { lock (expired) { expired.Add(item); } }))
            {
                cache.AddItem("a", "taken", 200);
                cache.AddItem("b", "removed", 200);
                cache.AddItem("c", "left", 200);
                Assert.Equal("taken", cache.GetItem("a", true));
                Assert.True(cache.Remove("b"));

                // Waits well past the 200 ms timeouts so expiry has run. The handler may run on
                // another thread, which is why the list is locked.
                Thread.Sleep(1500);

                lock (expired)
                {
                    Assert.Equal(new string[] { "left" }, expired);
                }
                // The expired item has left the cache as well as reaching the handler.
                Assert.Null(cache.GetItem("c", true));
            }
        }

        [Fact]
        public void NothingIsAddedAfterDispose()
        {
            ExpiringCache<string, string> cache = new ExpiringCache<string, string>(delegate(string item) { });
            cache.Dispose();

            // Were the first item kept, the same key again would throw.
            cache.AddItem("a", "item", 1000);
            cache.AddItem("a", "item", 1000);

            // A disposed cache gives null from GetAllItems.
            Assert.Null(cache.GetAllItems(false));
        }
    }
}
