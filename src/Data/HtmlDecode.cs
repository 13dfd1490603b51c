/*
 * Turns HTML entities in an address back into characters, so &amp; becomes &.
 */
using System.Net;

namespace belreren
{
    public static class HtmlDecode
    {
        public static string DecodeUrlString(string url) => WebUtility.HtmlDecode(url);
    }
}
