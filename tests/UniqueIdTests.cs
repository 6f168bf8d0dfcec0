/*
 * Checks UniqueId's equality against a copy, against its Guid and against the Guid's 32-digit
 * lowercase string. It also checks that == and != accept null on either side.
 */
using System;
using Talrotro.Api.FavoriteFieldsProxyService.Utils;
using Xunit;

namespace Talrotro.Api.FavoriteFieldsProxyService.Tests
{
    public class UniqueIdTests
    {
        [Fact]
        public void EqualsItsGuidAndItsLowercaseString()
        {
            Guid guid = Guid.NewGuid();
            UniqueId id = new UniqueId(guid.ToByteArray());

            Assert.True(id == new UniqueId(id));
            Assert.True(id.Equals(guid));
            Assert.True(id.Equals(guid.ToString("N")));
            // The string comparison is case-sensitive, so the uppercase form is not equal.
            Assert.False(id.Equals(guid.ToString("N").ToUpperInvariant()));
            Assert.False(id.Equals(new UniqueId()));
            // The hash code is the Guid's, so equal values hash alike.
            Assert.Equal(guid.GetHashCode(), id.GetHashCode());

            UniqueId none = null;
            Assert.True(none == null);
            Assert.False(none != null);
            Assert.True(none != id);
            // A null UniqueId is not equal to a Guid.
            Assert.False(none == guid);
        }
    }
}
