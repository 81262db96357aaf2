// Stands in for the licence server (ELS) that QuaviRa's ProductInterface calls
// (015 ELS/ProductInterface.cs: SOAP 1.1, RPC style, namespace http://www.minonex.com/ELS/ProductInterface).
// The real server can't be had. This one answers every call (CallHome, GetVersion,
// GenerateKeyAndEncryptData, CallHomeReflector) with a SOAP fault: it always refuses.
// ELSConnector takes the fault as "no licence from the server" (ResponseCode 2, ELSTimeOutException),
// which NewLicenseManager handles as a failed call home (grace period, failure mail).
//
// Run: mono ELSStandIn.exe <port>   (listens on http://127.0.0.1:<port>/ until stopped)
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace ELSStandIn
{
	public class ElsStandIn : IDisposable
	{
		public const string Refusal = "Licence refused by the ELS stand-in";
		private readonly HttpListener listener = new HttpListener();
		private int calls;

		/// <summary>How many calls it has refused.</summary>
		public int Calls { get { return calls; } }

		/// <summary>What it refused, one line a call, for its console.</summary>
		public event Action<string> Refused;

		public ElsStandIn(int port)
		{
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				try { Answer(context); }
				catch (Exception) { }
			}
		}

		private void Answer(HttpListenerContext context)
		{
			string action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
			string method = action.Substring(action.LastIndexOf('/') + 1);
			using (StreamReader reader = new StreamReader(context.Request.InputStream))
				reader.ReadToEnd();
			Interlocked.Increment(ref calls);
			if (Refused != null)
				Refused(string.Format("{0:u} refused {1} {2}", DateTime.Now, context.Request.Url.AbsolutePath, method));

			string fault = "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
				+ "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault>"
				+ "<faultcode>soap:Server</faultcode>"
				+ "<faultstring>" + Refusal + " (" + System.Security.SecurityElement.Escape(method) + ")</faultstring>"
				+ "</soap:Fault></soap:Body></soap:Envelope>";
			byte[] body = Encoding.UTF8.GetBytes(fault);
			context.Response.StatusCode = 500;
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		public void Dispose()
		{
			listener.Close();
		}

		static int Main(string[] args)
		{
			int port;
			if (args.Length != 1 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("Usage: ELSStandIn <port>");
				return 1;
			}
			using (ElsStandIn server = new ElsStandIn(port))
			{
				server.Refused += Console.WriteLine;
				Console.WriteLine("ELS stand-in refusing every call on http://127.0.0.1:{0}/", port);
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}
}
