using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Resources;
using Simulation2;

namespace Scenery
{
    internal static class RenderBootstrapper
    {
        private static GameHost host;

        public static void Initialize(string[] args)
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            if (args == null)
                return;
            foreach (string arg in args)
            {
                int separator = arg.IndexOf('=');
                if (separator <= 0)
                    continue;
                string name = arg.Substring(0, separator).TrimStart('-');
                if (name.StartsWith(StringTable.SdlVariablePrefix(), StringComparison.Ordinal) || name.StartsWith(StringTable.MesaVariablePrefix(), StringComparison.Ordinal) || name.StartsWith(StringTable.LibGlVariablePrefix(), StringComparison.Ordinal))
                    Environment.SetEnvironmentVariable(name, arg.Substring(separator + 1));
            }
        }

        public static void Initialize(GameHost gameHost)
        {
            bool first = host == null;
            host = gameHost;
            CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture;
            if (first)
                AppDomain.CurrentDomain.UnhandledException += WriteCrashLog;
        }

        private static void WriteCrashLog(object sender, UnhandledExceptionEventArgs e)
        {
            StringBuilder report = new StringBuilder();
            report.AppendLine(DateTime.Now.ToString(CultureInfo.InvariantCulture));
            try
            {
                report.AppendLine(host.GetRouteName());
                report.AppendLine(host.GetVehicleName());
            }
            catch (Exception)
            {
            }
            report.AppendLine(e.ExceptionObject.ToString());
            try
            {
                string path = StringTable.CrashLogFile();
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllText(path, report.ToString(), Encoding.UTF8);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
