/*
 * Plain config record: a string key with a float value, version, timeout and retry count.
 */
using System.Runtime.InteropServices;

namespace Scenery
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal class ConfigEntry
    {
        public string Key;
        public float Value;
        public int Version;
        public float Timeout;
        public int Retries;
    }
}
