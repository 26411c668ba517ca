using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Simulation2;

namespace Scenery
{
    internal static class RenderBootstrapper
    {
        public static void Initialize(string[] args)
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        }

        public static void Initialize(GameHost gameHost)
        {
            CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture;
        }
    }
}
