// Stand-in for the vendor's Atom VPN SDK (not the real SDK, which drives a VPN tunnel on
// Windows). It opens no tunnel: it keeps a small inventory, "dials" for a moment on a
// background thread and raises the same events the SDK raises, so the program runs end to end.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Atom.Core.Models;
using Atom.SDK.Core;
using Atom.SDK.Core.Models;

namespace Atom.SDK.Net
{
    public class AtomManager
    {
        private static readonly string[] CountryNames = { "United States", "United Kingdom", "Germany", "Netherlands", "Poland" };
        private static readonly string[] ProtocolNames = { "TCP", "UDP", "IKEV" };
        private readonly List<SplitApplication> splitApplications = new List<SplitApplication>();
        private CancellationTokenSource dial;

        public event EventHandler<ConnectedEventArgs> Connected;
        public event EventHandler<DisconnectedEventArgs> Disconnected;
        public event EventHandler<DialErrorEventArgs> DialError;
        public event EventHandler<StateChangedEventArgs> StateChanged;
        public event EventHandler<ErrorEventArgs> Redialing;

        private AtomManager() { }

        public static AtomManager Initialize(string key)
        {
            return new AtomManager();
        }

        public Credentials Credentials { get; set; }
        public string UUID { get; set; }
        public bool IsBusy { get; private set; }

        public List<Country> GetCountries()
        {
            var countries = new List<Country>();
            for (int i = 0; i < CountryNames.Length; i++)
                countries.Add(new Country { Id = i + 1, Name = CountryNames[i], CountrySlug = CountryNames[i].ToLowerInvariant().Replace(' ', '-'), CustomAttributes = new Dictionary<string, string>() });
            return countries;
        }

        public List<Protocol> GetProtocols()
        {
            return new List<Protocol>(Array.ConvertAll(ProtocolNames, name => new Protocol { Name = name }));
        }

        /// <summary>
        /// Dials for the given country or channel; Connected follows unless Cancel comes first.
        /// </summary>
        public void Connect(VPNProperties properties)
        {
            if (string.IsNullOrEmpty(UUID) && Credentials == null)
            {
                DialError?.Invoke(this, new DialErrorEventArgs());
                return;
            }
            var cancel = new CancellationTokenSource();
            dial = cancel;
            IsBusy = true;
            StateChanged?.Invoke(this, new StateChangedEventArgs());
            Task.Delay(1500, cancel.Token).ContinueWith(t =>
            {
                IsBusy = false;
                Connected?.Invoke(this, new ConnectedEventArgs());
                StateChanged?.Invoke(this, new StateChangedEventArgs());
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        public void Cancel()
        {
            dial?.Cancel();
            IsBusy = false;
        }

        public void Disconnect()
        {
            Cancel();
            Disconnected?.Invoke(this, new DisconnectedEventArgs());
            StateChanged?.Invoke(this, new StateChangedEventArgs());
        }

        public void ApplySplitTunneling(params SplitApplication[] applications)
        {
            splitApplications.AddRange(applications);
        }

        public void RemoveAllSplitTunnelingApplications()
        {
            splitApplications.Clear();
        }
    }
}
