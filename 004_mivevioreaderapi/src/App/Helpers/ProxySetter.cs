/*
 * Applies proxy settings to WebRequest.DefaultWebProxy, which affects every later request in the
 * process. SetProxy does nothing when UseProxy is false, and it then leaves any proxy set earlier
 * in place. With a ProxyUrl it installs a WebProxy that carries explicit credentials only when
 * both user and password are non-empty. Otherwise it uses the system proxy and gives it the
 * default network credentials if it has none.
 */
using System.Net;

namespace mivevio.reader.api.App.Helpers
{
    public class ProxySetter
    {
        public bool IsSet { get; set; }
        public bool UseProxy { get; set; }

        public void SetProxy()
        {
            if (UseProxy) {
                ConfigureProxySettings();
                if (CustomProxy != null) {
                    WebRequest.DefaultWebProxy = CustomProxy;
                } else {
                    IWebProxy wp = WebRequest.GetSystemWebProxy();
                    if (wp.Credentials == null) {
                        wp.Credentials = CredentialCache.DefaultNetworkCredentials;
                    }
                    WebRequest.DefaultWebProxy = wp;
                }
            }
        }

        public string ProxyUrl { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPassword { get; set; }
        public string ProxyDomain { get; set; }
        WebProxy CustomProxy;

        private void ConfigureProxySettings()
        {
            // An empty ProxyUrl leaves CustomProxy null.
            CustomProxy = null;
            // CustomProxy is rebuilt on every call, so a changed ProxyUrl takes effect on the next
            // SetProxy.
            if (!string.IsNullOrEmpty(ProxyUrl)) {
                CustomProxy = new WebProxy(ProxyUrl);
                if (!string.IsNullOrEmpty(ProxyUser) && !string.IsNullOrEmpty(ProxyPassword)) {
                    // A null ProxyDomain is passed as an empty string.
                    CustomProxy.Credentials = new NetworkCredential(ProxyUser, ProxyPassword, ProxyDomain ?? string.Empty);
                } else {
                    CustomProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
            }
        }
    }
}
