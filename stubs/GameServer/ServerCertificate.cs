// Stand-in for the game's servers: the self-signed TLS certificate made at each start for 127.0.0.1 and localhost.
using System;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SpaceCommander.GameServer
{
	public static class ServerCertificate
	{
		public static X509Certificate2 Create()
		{
			using RSA key = RSA.Create(2048);
			CertificateRequest request = new CertificateRequest("CN=SpaceCommander GameServer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
			names.AddIpAddress(IPAddress.Loopback);
			names.AddDnsName("localhost");
			request.CertificateExtensions.Add(names.Build());
			request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
			request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
			DateTimeOffset now = DateTimeOffset.UtcNow;
			using X509Certificate2 made = request.CreateSelfSigned(now.AddMinutes(-5), now.AddYears(1));
			// through PKCS#12 so that TLS on every platform can use the private key
			return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pkcs12), null);
		}
	}
}
