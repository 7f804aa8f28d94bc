/*
 * Two static helpers that send one HTTP/1.0 request with a fixed browser user agent unless one is
 * given, read the whole body as a string, and copy response cookies with trimmed names and values
 * into the caller's container. postData sends a UTF-8 JSON body, while getData sends a GET with an
 * optional container. Any exception, including an error status raised by GetResponse, is appended
 * to error.txt and returned as an empty string. An empty result can therefore mean failure or an
 * empty body.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace CharityScraper.http
{
    public class HTTP
    {
        private const string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; Trident/4.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0; .NET4.0C; .NET4.0E; InfoPath.3)";

        public static string postData(string url, string post, CookieContainer ck, string userAgent = "", bool saveCookie = true)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.UserAgent = string.IsNullOrEmpty(userAgent) ? DefaultUserAgent : userAgent;
                request.Method = "POST";
                request.ProtocolVersion = HttpVersion.Version10;
                request.KeepAlive = true;
                request.Headers.Add("Keep-Alive: 300");
                request.ContentType = "application/json; charset=utf-8";
                request.Accept = "application/json, text/javascript, */*";
                request.CookieContainer = ck;
                // Case-sensitive substring test: a URL containing "register" gets the AJAX header,
                // one containing only "Register" does not.
                if (url.Contains("register"))
                    request.Headers.Add("X-Requested-With: XMLHttpRequest");

                byte[] body = Encoding.UTF8.GetBytes(post);
                // Length in bytes, not characters: a body of "ā" is one character but two UTF-8
                // bytes.
                request.ContentLength = body.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(body, 0, body.Length);
                requestStream.Flush();
                requestStream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // Each cookie is re-added with trimmed name and value; CookieContainer.Add
                // replaces an existing entry with the same name, path and domain.
                if (saveCookie)
                {
                    foreach (Cookie cookie in response.Cookies)
                    {
                        ck.Add(new Cookie(cookie.Name.Trim(), cookie.Value.Trim(), cookie.Path, cookie.Domain));
                    }
                }

                StreamReader reader = new StreamReader(response.GetResponseStream());
                string result = reader.ReadToEnd();
                reader.Close();
                reader.Dispose();
                response.Close();
                requestStream.Dispose();
                return result;
            }
            catch (Exception ex)
            {
                // The log path is relative, so the file lands in the process working directory,
                // and only the message is kept, not the stack trace.
                File.AppendAllText("error.txt", ex.Message + Environment.NewLine);
                return "";
            }
        }

        public static string getData(string url, CookieContainer ck = null, string userAgent = "")
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.UserAgent = string.IsNullOrEmpty(userAgent) ? DefaultUserAgent : userAgent;
                request.Method = "GET";
                request.ProtocolVersion = HttpVersion.Version10;
                request.KeepAlive = true;
                request.Headers.Add("Keep-Alive: 300");
                // Without a container no cookies are sent and none are copied back.
                if (ck != null)
                    request.CookieContainer = ck;

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                if (ck != null)
                {
                    foreach (Cookie cookie in response.Cookies)
                    {
                        ck.Add(new Cookie(cookie.Name.Trim(), cookie.Value.Trim(), cookie.Path, cookie.Domain));
                    }
                }

                StreamReader reader = new StreamReader(response.GetResponseStream());
                string result = reader.ReadToEnd();
                reader.Close();
                reader.Dispose();
                response.Close();
                return result;
            }
            catch (Exception ex)
            {
                File.AppendAllText("error.txt", ex.Message + Environment.NewLine);
                return "";
            }
        }
    }
}
