// Stand-in for UnityEngine.Networking (Unity engine): UnityWebRequest. Real HTTP, handed on to HttpClient on a background task;
// isDone turns true when the answer (or the failure) is in, so coroutines and Update loops poll it as in Unity.
// Certificates are validated as usual; a host may also trust given server certificates (the game-server stand-in's
// self-signed one): TrustedServerCertificates, or a PEM file named by the environment variable SPACECOMMANDER_SERVER_CERT.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal byte[] bytes;
		public byte[] data => bytes;
		public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);
	}

	public class DownloadHandlerBuffer : DownloadHandler { }

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
		public override bool isDone => webRequest.isDone;
		/// <summary>
		/// Jumps from 0 to 1 on completion, unlike Unity, which reports fractional progress while
		/// the request runs.
		/// </summary>
		public override float progress => isDone ? 1f : 0f;
	}

	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = ValidateCertificate })
			{ Timeout = Timeout.InfiniteTimeSpan };

		// Host setting: server certificates trusted even though no authority signed them.
		public static readonly List<X509Certificate2> TrustedServerCertificates = new List<X509Certificate2>();
		public const string TrustedCertificateVariable = "SPACECOMMANDER_SERVER_CERT";

		/// <summary>
		/// Unity decides extra trust per request through a certificateHandler. Here one callback on
		/// the shared client decides for every request, and it accepts a failed chain only for a
		/// certificate byte-for-byte equal to a trusted one.
		/// </summary>
		static bool ValidateCertificate(HttpRequestMessage msg, X509Certificate2 cert, X509Chain chain, SslPolicyErrors errors)
		{
			if (errors == SslPolicyErrors.None) return true;
			if (cert == null) return false;
			lock (TrustedServerCertificates)
				foreach (X509Certificate2 t in TrustedServerCertificates)
					if (t.RawData.AsSpan().SequenceEqual(cert.RawData)) return true;
			string pem = Environment.GetEnvironmentVariable(TrustedCertificateVariable);
			if (string.IsNullOrEmpty(pem) || !System.IO.File.Exists(pem)) return false;
			using X509Certificate2 fromFile = X509Certificate2.CreateFromPemFile(pem);
			return fromFile.RawData.AsSpan().SequenceEqual(cert.RawData);
		}

		public string url;
		public string method;
		public DownloadHandler downloadHandler;
		// Seconds; 0 waits as long as it takes.
		public int timeout;

		byte[] body;
		string contentType;
		readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;

		public bool isDone => done;
		public string error { get; private set; }
		public long responseCode { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get; private set; }

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			UnityWebRequest r = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer() };
			r.body = formData.data;
			r.contentType = formData.headers["Content-Type"];
			return r;
		}

		public void SetRequestHeader(string name, string value)
		{
			if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = value;
			else headers[name] = value;
		}

		/// <summary>
		/// Each call starts a new send on the same object, where Unity throws if a request is sent
		/// a second time.
		/// </summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			Task.Run(Send);
			return new UnityWebRequestAsyncOperation { webRequest = this };
		}

		async Task Send()
		{
			try
			{
				using HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), url);
				if (body != null)
				{
					msg.Content = new ByteArrayContent(body);
					if (contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				foreach (KeyValuePair<string, string> h in headers) msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
				using CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(cancel.Token);
				if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
				using HttpResponseMessage res = await client.SendAsync(msg, cts.Token);
				byte[] data = await res.Content.ReadAsByteArrayAsync(cts.Token);
				if (downloadHandler != null) downloadHandler.bytes = data;
				responseCode = (long)res.StatusCode;
				if (responseCode >= 400)
				{
					isHttpError = true;
					error = "HTTP/" + res.Version.ToString(2) + " " + responseCode + " " + res.ReasonPhrase;
				}
			}
			catch (OperationCanceledException)
			{
				isNetworkError = true;
				error = cancel.IsCancellationRequested ? "Request aborted" : "Request timeout";
			}
			catch (Exception e)
			{
				isNetworkError = true;
				error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
			}
			done = true;
		}

		public void Abort() => cancel.Cancel();

		public void Dispose() => cancel.Cancel();
	}
}
