using System;
using System.Net.Mail;
using System.Text;
using Microsoft.Win32;
using Minonex.Lib.Backend;

namespace Minonex.Lib.WVH
{
	/// <summary>
	/// One plain-text mail, sent by SMTP to the host and port of the registry values SmtpServer and
	/// SmtpPort under HKLM\SOFTWARE\Minonex\WEBppliance (127.0.0.1:25 without them). To and CC hold one
	/// address or several, separated by ';' (as the engine joins them) or ','.
	/// </summary>
	public class SendMail
	{
		private const string SettingsKey = @"SOFTWARE\Minonex\WEBppliance";
		private readonly string from, to, subject, body, encoding;
		private string cc;

		/// <param name="encoding">A charset name such as "utf-8" or "iso-8859-1"; empty means UTF-8.</param>
		public SendMail(string from, string to, string subject, string body, string encoding)
		{
			this.from = from;
			this.to = to;
			this.subject = subject;
			this.body = body;
			this.encoding = encoding;
		}

		/// <summary>Copies go to these addresses too.</summary>
		public void SetCC(string addresses)
		{
			cc = addresses;
		}

		public void Send()
		{
			Encoding enc = string.IsNullOrEmpty(encoding) ? Encoding.UTF8 : Encoding.GetEncoding(encoding);
			using (MailMessage message = new MailMessage { From = new MailAddress(from) })
			{
				message.To.Add(to.Replace(';', ','));
				if (!string.IsNullOrEmpty(cc))
					message.CC.Add(cc.Replace(';', ','));
				message.Subject = subject;
				message.SubjectEncoding = enc;
				message.Body = body;
				message.BodyEncoding = enc;
				string host = RegistryManager.GetValue(Registry.LocalMachine, SettingsKey, "SmtpServer");
				string port = RegistryManager.GetValue(Registry.LocalMachine, SettingsKey, "SmtpPort");
				using (SmtpClient client = new SmtpClient(string.IsNullOrEmpty(host) ? "127.0.0.1" : host,
					string.IsNullOrEmpty(port) ? 25 : int.Parse(port)))
				{
					client.Send(message);
				}
			}
		}
	}
}
