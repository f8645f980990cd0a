// Stand-in for the vendor's Atom VPN SDK (not the real SDK): event arguments and connection
// settings that the program hands to AtomManager. See AtomManager.cs.
using System;
using Atom.Core.Models;

namespace Atom.SDK.Core
{
    public class ErrorEventArgs : EventArgs { }

    public class DialErrorEventArgs : ErrorEventArgs { }

    public class ConnectedEventArgs : EventArgs { }

    public class DisconnectedEventArgs : EventArgs { }

    public class StateChangedEventArgs : EventArgs { }
}

namespace Atom.SDK.Core.Models
{
    public class VPNProperties
    {
        public VPNProperties(Country country, Protocol protocol)
        {
            Country = country;
            Protocol = protocol;
        }

        public VPNProperties(Channel channel, Protocol protocol)
        {
            Channel = channel;
            Protocol = protocol;
        }

        public Country Country { get; }
        public Channel Channel { get; }
        public Protocol Protocol { get; }
        public bool UseSplitTunneling { get; set; }
    }

    public class Credentials
    {
        public Credentials(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; }
        public string Password { get; }
    }

    public class SplitApplication
    {
        public string CompleteExePath { get; set; }
    }
}
