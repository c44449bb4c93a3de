/*
 * Builds an HttpClient for the documents service, with a five-minute timeout and a bearer header
 * taken from LoginService.token when that token has an access token and has not expired.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace ExcelAddIn1
{
    public class CustomHttpClient : HttpClient
    {
        public CustomHttpClient()
        {
            BaseAddress = new Uri(Environment.GetEnvironmentVariable("DOCS_SERVICE_URL") ?? "https://www.docs-service.example:8080/");
            Timeout = TimeSpan.FromMinutes(5);
            // An expires value that DateTime.Parse cannot read throws FormatException from this
            // constructor; a missing, empty or expired token leaves requests without an
            // Authorization header.
            if (LoginService.token != null && !String.IsNullOrEmpty(LoginService.token.access_token) && DateTime.Parse(LoginService.token.expires) >= DateTime.Now)
            {
                DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", LoginService.token.access_token);
            }
            // ServicePointManager settings are process-wide, so every construction resets them for
            // all connections.
            ServicePointManager.ServerCertificateValidationCallback = ValidateRemoteCertificate;
            ServicePointManager.DefaultConnectionLimit = 10;
        }


        private static bool ValidateRemoteCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors policyErrors)
        {
            return policyErrors == SslPolicyErrors.None;
        }
    }
}
