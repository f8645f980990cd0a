// Stand-in for the vendor's Atom VPN SDK (not the real SDK): the inventory models that the
// program reads. See AtomManager.cs.
using System.Collections.Generic;

namespace Atom.Core.Models
{
    public class Country
    {
        public int Id { get; set; }
        public string CountrySlug { get; set; }
        public Dictionary<string, string> CustomAttributes { get; set; }
        public string Name { get; set; }
    }

    public class Protocol
    {
        public string Name { get; set; }
    }

    public class Channel
    {
        public int Id { get; set; }
        public string ChannelUrl { get; set; }
        public string IconUrl { get; set; }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
    }
}
