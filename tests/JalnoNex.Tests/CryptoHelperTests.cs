using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace JalnoNex.Tests
{
    public class CryptoHelperTests
    {
        [Fact]
        public void EncodesIntoOneFieldThatInflatesBack()
        {
            string scene = "m/1/2/3\nv/4/5/6_7;8&9:10";
            string encoded = new CryptoHelper().Encode(scene);

            Assert.DoesNotContain('_', encoded);
            Assert.DoesNotContain(';', encoded);
            Assert.DoesNotContain('&', encoded);
            Assert.DoesNotContain(':', encoded);
            Assert.DoesNotContain('/', encoded);
            Assert.DoesNotContain('\n', encoded);

            string base64 = encoded.Replace('-', '+').Replace('.', '/');
            base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
            using (var input = new MemoryStream(Convert.FromBase64String(base64)))
            using (var inflate = new DeflateStream(input, CompressionMode.Decompress))
            using (var reader = new StreamReader(inflate, Encoding.UTF8))
                Assert.Equal(scene, reader.ReadToEnd());
        }
    }
}
