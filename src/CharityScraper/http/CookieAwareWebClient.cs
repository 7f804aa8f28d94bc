/*
 * WebClient subclass that keeps one CookieContainer across all its requests, so cookies from one
 * response are sent on later ones, and applies a timeout of 60000 ms by default plus Range and
 * optional Accept headers to each request it creates.
 */
using System;
using System.Net;

namespace CharityScraper.http
{
    public class CookieAwareWebClient : WebClient
    {
        private CookieContainer m_container = new CookieContainer();

        public CookieAwareWebClient() : this(60000)
        {
        }

        public CookieAwareWebClient(int timeout)
        {
            Timeout = timeout;
        }

        public int Timeout { get; set; }

        public CookieContainer Cookies
        {
            get { return m_container; }
            set { m_container = value; }
        }

        public string Accept { get; set; }

        public long Range { get; set; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            if (request != null)
            {
                request.Timeout = Timeout;
            }
            HttpWebRequest httpRequest = request as HttpWebRequest;
            if (httpRequest != null)
            {
                httpRequest.CookieContainer = m_container;
                // Always adds a Range header; with the default Range of 0 it asks for the content
                // from byte 0 onward.
                httpRequest.AddRange(Range);
                if (Accept != null)
                    httpRequest.Accept = Accept;
            }
            return request;
        }
    }
}
