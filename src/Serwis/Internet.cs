/*
 * Static helpers send one HTTP request each and hand back the response body as a Stream. Post, Put
 * and Get only choose the method and the body form, then delegate to one of two Request overloads.
 * The overloads differ in taking the body as bytes or as a stream, and in how they report
 * failures.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace Serwis
{
    public class Internet
    {
        public static Stream Request(string URI, string method, byte[] content = null, WebHeaderCollection header = null, string contentType = "", bool showException = false) {

            try
            {
                // These ServicePointManager settings apply to the whole process and are set again
                // on every call, so they force TLS 1.2 for all later requests as well.
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                var request = (HttpWebRequest)WebRequest.Create(URI);
                request.Method = method;

                // A supplied collection replaces the request's headers entirely rather than being
                // merged into them.
                if (header != null)
                    request.Headers = header;

                if (contentType.Length > 0)
                    request.ContentType = contentType;

                // The body is written and its stream closed before GetResponse, which is the call
                // that sends the request.
                if (content != null)
                {
                    Stream requestStream = request.GetRequestStream();
                    requestStream.Write(content, 0, content.Length);
                    requestStream.Close();
                }

                return ((HttpWebResponse)request.GetResponse()).GetResponseStream();
            }
            catch (WebException e)
            {
                // Only WebException is caught here. With showException the server's error body is
                // returned so callers can read its message; otherwise the caller gets null.
                if (showException)
                    return e.Response.GetResponseStream();
                else 
                    return null;
            }


        }

        public static Stream Request(string URI, string method, Stream stream, WebHeaderCollection header = null, string contentType = "")
        {

            try
            {
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                var request = (HttpWebRequest)WebRequest.Create(URI);
                request.Method = method;

                if (header != null)
                    request.Headers = header;

                if (contentType.Length > 0)
                    request.ContentType = contentType;

                 Stream requestStream = request.GetRequestStream();
                 // The whole stream is sent from its start whatever its current position, so it
                 // must be seekable. Any exception in this overload yields null.
                 stream.Seek(0, SeekOrigin.Begin);
                 stream.CopyTo(requestStream);
                 requestStream.Close();

                return ((HttpWebResponse)request.GetResponse()).GetResponseStream();
            }
            catch (Exception)
            {
                return null;
            }


        }

        public static Stream Post(string URI, string content, string contentType = "" , WebHeaderCollection header = null)
        {
            // GetBytes adds no byte order mark, so the body is plain UTF-8.
            return Request(URI, "POST", UTF8Encoding.UTF8.GetBytes(content), header, contentType);
        }

        public static Stream Post(string URI, Stream content, string contentType = "", WebHeaderCollection header = null)
        {
            return Request(URI, "POST", content, header, contentType);
        }

        public static Stream Put(string URI, string content, string contentType = "", WebHeaderCollection header = null)
        {
            return Request(URI, "PUT", UTF8Encoding.UTF8.GetBytes(content), header, contentType);
        }

        public static Stream Put(string URI, Stream content, string contentType = "", WebHeaderCollection header = null)
        {
            return Request(URI, "PUT", content, header, contentType);
        }

        public static Stream Get(string URI, WebHeaderCollection header = null)
        {
            
            // The cast selects the byte[] overload, since a bare null would match both Request
            // overloads. No body or content type is set.
            return Request(URI, "GET", (byte[])null, header);
        }

    }
}
