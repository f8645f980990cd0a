/*
 * Holds one channel entry as deserialized from the channel API reply in Body.channels. Flags such
 * as is_free and is_new arrive as strings, and failover as an untyped object.
 */
namespace MelsaFen.Win.Helpers
{
    public class Channel
    {
        public int id { get; set; }
        public string name { get; set; }
        public string channel_url { get; set; }
        public int order { get; set; }
        public string icon_url { get; set; }
        public string package_name_android_tv { get; set; }
        public string package_name_android { get; set; }
        public string package_name_amazon_fs { get; set; }
        public string is_free { get; set; }
        public string is_new { get; set; }
        public object failover { get; set; }
        public string selectedIcon { get; set; }
    }
}
