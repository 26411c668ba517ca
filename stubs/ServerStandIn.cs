// Stand-in for the game's online server, which is not rebuilt here.
// GameHost sends its status messages (POST) and queries (GET) to the address in the `server` setting of
// Data/settings.ini; when that address names this machine (localhost), this stand-in listens there and
// appends every request to Data/server.log. As the server does, it keeps the state a vehicle posts at a drive's
// end (STATE:, for the vehicle the drive's LOADED: report named) and answers that vehicle's skin query
// (skin?vehicle= / skin?unit=) with it, or with the state of a fresh vehicle (the game's own default) for a
// vehicle it never heard of; every other query gets an empty reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Resources;

internal static class ServerStandIn
{
	private static HttpListener listener;
	private static readonly Dictionary<string, string> states = new Dictionary<string, string>();
	private static string vehicle = "";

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
			string report;
			using (StreamReader body = new StreamReader(call.Request.InputStream, Encoding.UTF8))
				report = body.ReadToEnd();
			File.AppendAllText(log, call.Request.HttpMethod + " " + call.Request.RawUrl + " " + report + Environment.NewLine);
			Keep(report);
			byte[] reply = Encoding.UTF8.GetBytes(Answer(call.Request.RawUrl.TrimStart('/')));
			call.Response.ContentLength64 = reply.Length;
			call.Response.OutputStream.Write(reply, 0, reply.Length);
			call.Response.Close();
		}
	}

	private static void Keep(string report)
	{
		string[] fields = report.Split('_');
		if (report.StartsWith(StringTable.LookupString1783(), StringComparison.Ordinal))
			vehicle = report.Substring(report.IndexOf('_') + 1);
		else if (report.StartsWith(StringTable.LookupString1767(), StringComparison.Ordinal))
			states[vehicle] = fields[0] == StringTable.LookupString1767() + "2" ? string.Join("|", fields, 1, 9) : fields[1];
	}

	private static string Answer(string query)
	{
		string state;
		foreach (string skin in new[] { StringTable.LookupString1777(), StringTable.LookupString1778() })
			if (query.StartsWith(skin, StringComparison.Ordinal))
				return states.TryGetValue(Uri.UnescapeDataString(query.Substring(skin.Length)), out state) ? state : StringTable.LookupString1776();
		return "";
	}
}
