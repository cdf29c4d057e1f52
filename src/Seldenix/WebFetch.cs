using System;
using System.Net;

namespace Seldenix {
    public class WebFetch {
        /// <summary>
        /// The text of the page at url, "" when the request fails. The system's proxy settings
        /// (http_proxy) apply.
        /// </summary>
        public static string GetWebPage(string url) {
            try {
                using (WebClient client = new WebClient())
                    return client.DownloadString(url);
            } catch (Exception) {
                return "";
            }
        }
    }
}
