namespace MelsaFen.Win.Helpers
{
    /// <summary>
    /// Serialized whole as the generate request body, so every property, AccessToken included, is
    /// sent as a JSON field.
    /// </summary>
    public class GenerateAccountModel
    {
        public string AccessToken { get; set; }
        public string uuid { get; set; }
        /// <summary>
        /// VPN username
        /// </summary>
        public string vpnUsername { get; set; }
        /// <summary>
        /// VPN password
        /// </summary>
        public string vpnPassword { get; set; }
        /// <summary>
        /// reseller id
        /// </summary>
        public int iResellerId { get; set; } = 0;
    }
}
