// Stand-in for the game's time service: a tiny HTTP server on 127.0.0.1 that answers every GET with
// the current UTC time, as `{"statusCode":200,"body":{"serverTime":"yyyy-MM-ddTHH:mm:ss"}}`.
// Usage: dotnet run --project stubs/TimeServer -- PORT
using System;
using System.Globalization;
using System.Net;
using System.Text;

static class Program {
	public static void Main(string[] args) {
		string port = args.Length > 0 ? args[0] : "8080";
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("Time server on http://127.0.0.1:" + port + "/");
		while (true) {
			HttpListenerContext context = listener.GetContext();
			string time = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
			byte[] body = Encoding.UTF8.GetBytes("{\"statusCode\":200,\"body\":{\"serverTime\":\"" + time + "\"}}");
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}
}
