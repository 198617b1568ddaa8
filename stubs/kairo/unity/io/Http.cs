// Stand-in for the connection to the game's server: requests go to the in-process GameServer; env GAME_SERVER_DOWN=1 makes every request fail.
using System;
using System.Collections.Generic;
using System.IO;

namespace kairo.unity.io
{
	public static class Http
	{
		/// No connection could be made (no response code).
		public const int ERROR_NO_CONNECTION = -1;
		public const int ERROR_NOT_FOUND = 404;

		private static readonly object lock_ = new object();
		private static string host_;
		private static int errorCode_;
		private static string errorText_ = string.Empty;

		/// The server host requests go to (set through Lib.SetHost).
		public static void SetHost(string host)
		{
			lock (lock_)
			{
				host_ = host;
			}
		}

		public static string GetHost()
		{
			return host_;
		}

		/// The error of the last failed request (0 after a success): ERROR_NO_CONNECTION or an
		/// HTTP status.
		public static int GetErrorCode()
		{
			return errorCode_;
		}

		/// The message for the last failed request (empty after a success).
		public static string GetErrorText()
		{
			return errorText_;
		}

		/// Sends a request to CGI cgi with parameters "key=value&..." (values URL-escaped) and
		/// returns the reply text. Throws IOException when the server cannot be reached or
		/// answers with an error; GetErrorCode/GetErrorText then tell which.
		public static string Connect(string cgi, string query)
		{
			lock (lock_)
			{
				if (host_ == null || Environment.GetEnvironmentVariable("GAME_SERVER_DOWN") == "1")
				{
					return Fail(ERROR_NO_CONNECTION, "通信に失敗しました");
				}
				string reply = GameServer.Handle(cgi, ParseQuery(query));
				if (reply == null)
				{
					return Fail(ERROR_NOT_FOUND, "通信エラー(" + ERROR_NOT_FOUND + ")");
				}
				errorCode_ = 0;
				errorText_ = string.Empty;
				return reply;
			}
		}

		private static string Fail(int code, string text)
		{
			errorCode_ = code;
			errorText_ = text;
			throw new IOException(text);
		}

		/// Builds "key=value&..." with the values URL-escaped.
		public static string Query(params string[] keyValues)
		{
			List<string> parts = new List<string>();
			for (int i = 0; i + 1 < keyValues.Length; i += 2)
			{
				parts.Add(keyValues[i] + "=" + Uri.EscapeDataString(keyValues[i + 1] ?? string.Empty));
			}
			return string.Join("&", parts);
		}

		private static Dictionary<string, string> ParseQuery(string query)
		{
			Dictionary<string, string> p = new Dictionary<string, string>();
			if (string.IsNullOrEmpty(query))
			{
				return p;
			}
			foreach (string kv in query.Split('&'))
			{
				int eq = kv.IndexOf('=');
				if (eq < 0)
				{
					p[kv] = string.Empty;
				}
				else
				{
					p[kv.Substring(0, eq)] = Uri.UnescapeDataString(kv.Substring(eq + 1));
				}
			}
			return p;
		}
	}
}
