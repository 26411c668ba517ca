using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Hashing;
using Resources;
using Xunit;

namespace JalnoNex.Tests
{
    [CollectionDefinition("string table cache", DisableParallelization = true)]
    public class StringTableCacheCollection
    {
    }

    [Collection("string table cache")]
    public class StringTableTests
    {
        internal static string RepoFile(string path)
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "JalnoNex.csproj")))
                dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, path);
        }

        [Fact]
        public void EveryAccessorReturnsItsOwnEntryOfTheData()
        {
            string[] entries = File.ReadAllText(RepoFile("src/JalnoNex/StringTable.txt")).Split('\n');
            MethodInfo[] accessors = typeof(StringTable).GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.ReturnType == typeof(string) && m.GetParameters().Length == 0).ToArray();
            Assert.Equal(entries.Length - 1, StringTable.Cache.Length);
            Assert.Equal(StringTable.Cache.Length, accessors.Length);
            var seen = new bool[StringTable.Cache.Length];
            foreach (MethodInfo accessor in accessors)
            {
                Array.Clear(StringTable.Cache);
                string value = (string)accessor.Invoke(null, null);
                int index = Array.FindIndex(StringTable.Cache, s => s != null);
                Assert.False(seen[index], accessor.Name + " shares index " + index);
                seen[index] = true;
                Assert.Equal(Regex.Unescape(entries[index]), value);
            }
        }

        [Theory]
        [InlineData("src/Simulation/DrivingScreen.Loading.cs")]
        [InlineData("src/Scenery/Signal2.cs")]
        public void HashedSwitchCasesMatchTheirKeys(string file)
        {
            var cases = Regex.Matches(File.ReadAllText(RepoFile(file)),
                @"case (\d+)U?:\s*(?:\{\s*)?if\s*\(!?\(?\s*[\w\[\]]+ == (?:global::)?(?:Resources\.)?StringTable\.(\w+)\(\)");
            Assert.NotEmpty(cases);
            foreach (Match c in cases)
            {
                string key = (string)typeof(StringTable).GetMethod(c.Groups[2].Value).Invoke(null, null);
                Assert.True(uint.Parse(c.Groups[1].Value) == Fnv1aHash.ComputeHash(key), c.Groups[2].Value + " = \"" + key + "\"");
            }
        }
    }
}
