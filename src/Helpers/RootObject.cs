/*
 * Models the header-and-body JSON envelope returned by the token, account-generation and channel
 * calls in AtomController. JavaScriptSerializer leaves any Body field missing from a reply at its
 * default.
 */
using System.Collections.Generic;

namespace MelsaFen.Win.Helpers
{
    public class Header
    {
        public int code { get; set; }
        public string message { get; set; }
        public int response_code { get; set; }
    }

    public class Body
    {
        public string accessToken { get; set; }
        public string refreshToken { get; set; }
        public int expiry { get; set; }
        public string resellerId { get; set; }
        public string resellerUid { get; set; }
        public string vpnUsername { get; set; }
        public string vpnPassword { get; set; }

        public List<Channel> channels { get; set; }

         
    }

    public class RootObject
    {
        public Header header { get; set; }
        public Body body { get; set; }
    }
}
