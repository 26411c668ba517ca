using Hashing;
using Xunit;

namespace JalnoNex.Tests
{
    public class HashTests
    {
        [Fact]
        public void ComputesFnv1aOfConfigKeys()
        {
            Assert.Equal(0x811C9DC5u, Fnv1aHash.ComputeHash(""));
            Assert.Equal(0xE40C292Cu, Fnv1aHash.ComputeHash("a"));
            Assert.Equal(0xBF9CF968u, Fnv1aHash.ComputeHash("foobar"));
        }

        [Fact]
        public void NullHashesToZero()
        {
            Assert.Equal(0u, Fnv1aHash.ComputeHash(null));
        }
    }
}
