/*
 * A settable property bag describing one HTTP response; all properties but Location and Ip share
 * names and types with those of System.Net.HttpWebResponse. Nothing here fills or checks the
 * values, so each keeps its default until a caller sets it.
 */
using System;
using System.Net;

namespace Tellaria.Net
{
    public class ResponseInfo
    {
        public string CharacterSet { get; set; }
        public string ContentEncoding { get; set; }
        public long ContentLength { get; set; }
        public string ContentType { get; set; }
        public CookieCollection Cookies { get; set; }
        public WebHeaderCollection Headers { get; set; }
        public bool IsFromCache { get; set; }
        public bool IsMutuallyAuthenticated { get; set; }
        public DateTime LastModified { get; set; }
        public string Method { get; set; }
        public Version ProtocolVersion { get; set; }
        public Uri ResponseUri { get; set; }
        public string Server { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string StatusDescription { get; set; }
        public string Location { get; set; }
        public string Ip { get; set; }
    }
}
