/*
 * Wraps one Atom SDK AtomManager behind static methods and also calls the provider's REST
 * endpoints directly over HTTP. Init or ConfigureSystem must create the manager before the
 * credential, UUID, country, protocol, connect and split-tunnel calls; SetCredential, Connect and
 * Logout return quietly when it is missing. The HTTP helpers build URLs from settings read once
 * from the app config, and GetAccessToken stores the token it receives in the static AccessToken.
 * Connection state, the chosen country, protocol and channel, and the window whose connect button
 * is repainted are all static members shared across the app.
 */
using Atom.Core.Models;
using Atom.SDK.Core;
using Atom.SDK.Core.Models;
using Atom.SDK.Net;
using MelsaFen.Win.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MelsaFen.Win.Helpers
{
    /// <summary>
    /// AtomController class to manage the Atom manager functions
    /// </summary>
    public class AtomController
    {
        /// <summary>
        /// Set to true and false by the Connected and Disconnected handlers below.
        /// </summary>
        public static bool IsConnected { get; set; }
        public static bool IsChannelConnected { get; set; }
        public static bool IsProtocolSelected { get; set; }
        /// <summary>
        /// The window whose btnConnect background the connection handlers repaint. Until SetWindow
        /// runs it is null, and the handlers then only update IsConnected.
        /// </summary>
        static Forms.ConnectionWin CurrentWindow;
        public static void SetWindow(Forms.ConnectionWin obj) 
        { 
            CurrentWindow = obj;
        }
        /// <summary>
        /// Shared lists and selections for the UI. Nothing in this class fills them, so they stay
        /// null until callers assign them.
        /// </summary>
        public static List<Country> countriesList { get; set; }
        public static List<MyCountry> myCountriesList { get; set; }
        public static List<Channel> channelsList { get; set; }
        public static List<Protocol> protocolList { get; set; }
        public static Boolean isSplitTunnelingOn { get; set; } = false;
        public static Country selectedCountry { get; set; }
        public static MyCountry selectedMyCountry { get; set; }
        public static Protocol selectedProtocol { get; set; }
        public static string selectedProtocolString { get; set; }
        public static Channel selectedChannel { get; set; }
        public static lastSelectedType LastSelectedType { get; set; }

        /// <summary>
        /// Created lazily on first access; the lock keeps two threads from each building an
        /// instance.
        /// </summary>
        public static AtomController Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new AtomController();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Null until Init or ConfigureSystem runs.
        /// </summary>
        public AtomManager AtomManagerInstance { get; private set; }
        public static string Key = "YOUR_ATOM_SECRET_KEY";
        private static AtomController instance = null;
        private static readonly object padlock = new object();
        /// <summary>
        /// Must run before any method below that uses the manager.
        /// </summary>
        public static void Init(String key = "YOUR_ATOM_SECRET_KEY")
        {
            Instance.AtomManagerInstance = AtomManager.Initialize(key);
        }
        public static void SetCredential(string username,string password)
        {
            if (Instance.AtomManagerInstance == null)
                return;
            Instance.AtomManagerInstance.Credentials = new Credentials(username, password);
        }
        /// <summary>
        /// Unlike SetCredential, this has no null check, so calling it before Init throws
        /// NullReferenceException. GetCountries, GetProtocol and ApplySplitTunneling behave the
        /// same way.
        /// </summary>
        public static void SetUUID(string uuid)
        {
            Instance.AtomManagerInstance.UUID = uuid;
        }
        public static List<Country> GetCountries()
        {
            return Instance.AtomManagerInstance.GetCountries();
        }
        public static List<Protocol> GetProtocol()
        {
            return Instance.AtomManagerInstance.GetProtocols();
        }
        public static void Connect(VPNProperties obj)
        {
            if (Instance.AtomManagerInstance == null)
                return;
            Instance.AtomManagerInstance.Connect(obj);
        }
        public static void ApplySplitTunneling(params SplitApplication[] obj)
        {
            Instance.AtomManagerInstance.ApplySplitTunneling(obj);
        }
        public static void Logout()
        {
            if (Instance.AtomManagerInstance == null)
                return;
            Instance.AtomManagerInstance.Disconnect();
        }
        /// <summary>
        /// Calls ChannelUrl as configured, without BaseUrl, and authenticates with the
        /// X-AccessToken header. Network and parse errors are not caught here and reach the caller.
        /// </summary>
        public static RootObject GetChannels(string token)
        {
            using var proxy = new WebClient();
            proxy.Headers["Content-type"] = "application/json";
            proxy.Headers["X-AccessToken"] = token;
            proxy.Encoding = System.Text.Encoding.UTF8;
            var response = proxy.DownloadString(ChannelUrl);
            return JsonConvertor.Deserialize<RootObject>(response);
        }
        /// <summary>
        /// Returns the raw JSON text without deserializing it; exceptions reach the caller as in
        /// GetChannels.
        /// </summary>
        public static string GetCountriesAPI(GenerateAccountModel obj)
        {
            using var proxy = new WebClient();
            proxy.Headers["Content-type"] = "application/json";
            proxy.Headers["X-AccessToken"] = obj.AccessToken;
            proxy.Encoding = System.Text.Encoding.UTF8;
            return proxy.DownloadString(BaseUrl + GetCountriesUrl);
        }
        /// <summary>
        /// Builds a two-field multipart body by hand, username then password, under a fixed
        /// boundary that must match the one in the content-type header. Any failure, including an
        /// unparsable reply, is logged and gives null.
        /// </summary>
        public static LoginModel Login(LoginModel obj)
        {
            try
            {
                var client = new RestSharp.RestClient(LoginUrl);
                var request = new RestSharp.RestRequest(RestSharp.Method.POST);
                request.AddHeader("content-type", "multipart/form-data; boundary=----WebKitFormBoundary7MA4YWxkTrZu0gW");
                request.AddParameter("multipart/form-data; boundary=----WebKitFormBoundary7MA4YWxkTrZu0gW", "------WebKitFormBoundary7MA4YWxkTrZu0gW\r\nContent-Disposition: form-data; name=\"username\"\r\n\r\n" + obj.username + "\r\n------WebKitFormBoundary7MA4YWxkTrZu0gW\r\nContent-Disposition: form-data; name=\"password\"\r\n\r\n" + obj.password + "\r\n------WebKitFormBoundary7MA4YWxkTrZu0gW--", RestSharp.ParameterType.RequestBody);
                RestSharp.IRestResponse response = client.Execute(request);
                return JsonConvertor.Deserialize<LoginModel>(response.Content);
            }
            catch (Exception ex)
            {
                AtomLogger.LogException(ex);
                return null;
            }
        }
        /// <summary>
        /// Serializes the whole model as the JSON body, AccessToken included, and also sends the
        /// token in the header. Any failure is logged and returns null.
        /// </summary>
        public static RootObject GenerateVPNAccount(GenerateAccountModel obj)
        {
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string requestBody = serializer.Serialize(obj);
                using var proxy = new WebClient();
                proxy.Headers["Content-type"] = "application/json";
                proxy.Headers["X-AccessToken"] = obj.AccessToken;
                proxy.Encoding = System.Text.Encoding.UTF8;
                var response = proxy.UploadString(BaseUrl + GenerateVPNAccountUrl, requestBody);
                return JsonConvertor.Deserialize<RootObject>(response);
            }
            catch (Exception ex)
            {
                AtomLogger.LogException(ex);
                return null;
            }
        }
        /// <summary>
        /// Posts the key to the token endpoint and caches body.accessToken in the static
        /// AccessToken for later calls. If the reply has no body, the dereference throws before the
        /// assignment, so the error is logged, null is returned and the previous token stays.
        /// </summary>
        public static RootObject GetAccessToken(String key = "YOUR_ATOM_SECRET_KEY")
        {

            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string requestBody = serializer.Serialize(new { Key = key, Secret = "secret" });
                using var proxy = new WebClient();
                proxy.Headers["Content-type"] = "application/json";
                proxy.Encoding = System.Text.Encoding.UTF8;
                var response = proxy.UploadString(BaseUrl + tokenUrl, requestBody);
                var reply = JsonConvertor.Deserialize<RootObject>(response);
                AccessToken = reply.body.accessToken;
                return reply;
            }
            catch (Exception ex)
            {
                AtomLogger.LogException(ex);
                return null;
            }
        }
        /// <summary>
        /// Initializes the manager, sets a fixed UUID and the credentials, then connects straight
        /// to the first country and first protocol the SDK returns. An empty list throws
        /// ArgumentOutOfRangeException, which is not caught here.
        /// </summary>
        public static void ConfigureSystem(string key,string userName,string password)
        {
            Instance.AtomManagerInstance = AtomManager.Initialize(key);
            Instance.AtomManagerInstance.UUID = "102";
            var _countries = Instance.AtomManagerInstance.GetCountries();
            Instance.AtomManagerInstance.Credentials = new Credentials(userName, password);
            VPNProperties obj = new VPNProperties(Instance.AtomManagerInstance.GetCountries()[0], Instance.AtomManagerInstance.GetProtocols()[0] );
            Instance.AtomManagerInstance.Connect(obj);
        }
        private static void AtomManagerInstance_Redialing(object sender, Atom.SDK.Core.ErrorEventArgs e)
        {}

        private static void AtomManagerInstance_StateChanged(object sender, StateChangedEventArgs e)
        {
        }

        /// <summary>
        /// Clears IsConnected, then hands the button repaint to the window's UI thread with
        /// BeginInvoke rather than touching the control from the event's thread.
        /// </summary>
        private static void AtomManagerInstance_Disconnected(object sender, DisconnectedEventArgs e)
        {
            IsConnected = false;
            var imageBrush = new ImageBrush();
            imageBrush.ImageSource = new BitmapImage(new Uri("Assets\\Icons\\ic-tap-connect.png", UriKind.Relative));
            // Freezing lets the UI thread use a brush that was created on another thread.
            imageBrush.Freeze();
            CurrentWindow?.Dispatcher.BeginInvoke(new Action(() => CurrentWindow.btnConnect.Background = imageBrush));
        }

        private static void AtomManagerInstance_DialError(object sender, Atom.SDK.Core.DialErrorEventArgs e)
        {
        }

        /// <summary>
        /// Mirrors the Disconnected handler: it sets IsConnected and shows the connected icon.
        /// </summary>
        private static void AtomManagerInstance_Connected(object sender, ConnectedEventArgs e)
        {

            IsConnected = true;
            var imageBrush = new ImageBrush();
            imageBrush.ImageSource = new BitmapImage(new Uri("Assets\\Icons\\ic-tap-connected.png", UriKind.Relative));
            imageBrush.Freeze();
            CurrentWindow?.Dispatcher.BeginInvoke(new Action(() => CurrentWindow.btnConnect.Background = imageBrush));
        }

        public static string AccessToken;
        /// <summary>
        /// These URLs are read once from the executable's app settings when the type initializes. A
        /// missing key makes GetValue log the error and return an empty string, and the affected
        /// URL then lacks its host part.
        /// </summary>
        private static string BaseUrl = VpnHelper.GetValue("BaseUrl");
        private static string tokenUrl = "/auth/v1/accessToken";
        private static string GenerateVPNAccountUrl = "/vam/v1/generate";
        private static string GetCountriesUrl = "/inventory/v1/getCountries";
        private static string LoginUrl = VpnHelper.GetValue("LoginUrl");
        private static string ChannelUrl = VpnHelper.GetValue("ChannelUrl");
        /// <summary>
        /// Apps chosen for split tunneling; starts as an empty list rather than null.
        /// </summary>
        public static List<SelectedApps> selectedApp = new List<SelectedApps>();
        public static LoginModel loginUser;
    }
}
