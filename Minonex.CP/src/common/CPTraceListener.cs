/*
 * Trace listener that writes to a stream or file. When a line is written during an HTTP request,
 * it first prefixes the line with the handling page's request and session IDs, the URL path and
 * the HTTP method.
 */
using System.Web;
using System.IO;
using System.Globalization;
using System.Diagnostics;

namespace Minonex.CP.common
{
  public class CPTraceListener : TextWriterTraceListener
  {
    public CPTraceListener(Stream stream, string name)
		:base(stream, name)
    {
    }

    // The constructor web.config's listener entry calls (initializeData: the file).
    public CPTraceListener(string fileName)
		:base(fileName)
    {
    }

    public override void WriteLine(string message)
    {
      HttpContext current = HttpContext.Current;

      if (current != null)
      {
        // Both IDs stay 0 when the handler is not a BaseWebForm, so such lines start with 00000
        // 00000.
        int sessionID = 0;
        int requestID = 0;
       
        Minonex.Lib.UI.BaseWebForm webForm = current.Handler as Minonex.Lib.UI.BaseWebForm;
        if (webForm != null)
        {
          requestID = webForm.RequestID;
          sessionID = webForm.SessionID;
        }
        // d5 zero-pads each ID to five digits: request 42, session 7, path /a.aspx and GET give
        // "00042 00007 /a.aspx GET " before the message. Outside a request the message is written
        // unchanged.
        message = string.Format(CultureInfo.CurrentCulture, "{0:d5} {1:d5} {2} {3} {4}", requestID, sessionID, current.Request.Url.AbsolutePath, current.Request.RequestType, message);
      }
      base.WriteLine(message);
    }
  }
}
