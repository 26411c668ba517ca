using System;
using System.IO;
using Simulation2;
using Xunit;

namespace JalnoNex.Tests
{
    [Collection("cwd")]
    public class TextResourcesTests
    {
        [Fact]
        public void ShippedTextsTranslateKnownKeysAndPassUnknownOnes()
        {
            var texts = new TextResources();
            texts.Initialize(null, null);
            Assert.Equal("Načítám data, čekejte prosím...", texts.Translate("cab_wait"));
            Assert.Equal(8, texts.Translate("cab_boot").Split('|').Length);
            Assert.Equal("Přeskočte zastávku", texts.Translate("Přeskočte zastávku"));
            Assert.Equal("", texts.Translate(null));
        }

        [Fact]
        public void UpdateOverridesAndSurvivesTheNextStart()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Data", "texts.txt");
            string original = File.ReadAllText(file);
            try
            {
                var texts = new TextResources();
                texts.Initialize(null, null);
                texts.ApplyUpdate("# note\r\ncab_wait=Čekejte\\nprosím\r\nnew_key = Nový\\\\text\r\n=ignored\r\n");
                Assert.Equal("Čekejte\nprosím", texts.Translate("cab_wait"));
                var restarted = new TextResources();
                restarted.Initialize(null, null);
                Assert.Equal("Čekejte\nprosím", restarted.Translate("cab_wait"));
                Assert.Equal(" Nový\\text", restarted.Translate("new_key"));
                Assert.Equal("Přihlášení řidiče", restarted.Translate("cab_login_title"));
            }
            finally
            {
                File.WriteAllText(file, original);
            }
        }
    }
}
