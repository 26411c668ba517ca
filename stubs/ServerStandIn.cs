// Stand-in for the game's online server, which is not rebuilt here.
// GameHost sends its status messages (POST) and queries (GET) to the address in the `server` setting of
// Data/settings.ini; when that address names this machine (localhost), this stand-in listens there,
// appends every request to Data/server.log and answers each query with an empty reply.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

internal static class ServerStandIn
{
	private static HttpListener listener;

	public static void StartIfLocal(string address)
	{
		if (listener != null || !address.StartsWith("localhost:", StringComparison.OrdinalIgnoreCase))
			return;
		try
		{
			listener = new HttpListener();
			listener.Prefixes.Add("http://" + address + "/");
			listener.Start();
		}
		catch (HttpListenerException)
		{
			listener = null;
			return;
		}
		new Thread(Serve) { IsBackground = true }.Start();
	}

	private static void Serve()
	{
		string log = Path.Combine(AppContext.BaseDirectory, "Data", "server.log");
		while (listener.IsListening)
		{
			HttpListenerContext call = listener.GetContext();
			using (StreamReader body = new StreamReader(call.Request.InputStream, Encoding.UTF8))
				File.AppendAllText(log, call.Request.HttpMethod + " " + call.Request.RawUrl + " " + body.ReadToEnd() + Environment.NewLine);
			call.Response.ContentLength64 = 0;
			call.Response.Close();
		}
	}
}
