/*
 * Drives the main VPN window: it loads countries, channels and protocols into AtomController at
 * load time, lets the user pick a country or a streaming channel, and starts, cancels or ends the
 * connection. AtomController holds the shared state: the selected items, LastSelectedType and the
 * IsConnected and IsChannelConnected flags, which the SDK's Connected and Disconnected handlers
 * set. Those handlers queue UpdateConnectStatus on the dispatcher, which redraws the button,
 * labels and loader from the flags and starts the elapsed-time counter. Minimizing hides the
 * window behind a tray icon, and clicking that icon restores the last non-minimized state.
 */
using Atom.SDK.Core;
using Atom.SDK.Core.Models;
using MelsaFen.Win.Assets.Languages;
using MelsaFen.Win.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.IO;
using Microsoft.Win32;
using System.Drawing;
using WinForms = System.Windows.Forms;

namespace MelsaFen.Win.Forms
{
	public partial class ConnectionWin : Window
	{
		WinForms.Timer _timer;
		/// <summary>
		/// Static start time of the current connection, read by elapsedTimer_Tick to show elapsed time.
		/// </summary>
		private static DateTime start;
		/// <summary>
		/// Tray icon that stands in for the window while it is minimized and hidden.
		/// </summary>
		WinForms.NotifyIcon m_notifyIcon = null;
		private static bool lastConnectionState = false;
		/// <summary>
		/// Lazily created single window returned by Instance; padlock guards the check-and-create
		/// so two threads cannot each build a window.
		/// </summary>
		static ConnectionWin instance = null;
		/// <summary>
		/// Drives the elapsed-time label; each connected-state redraw replaces it with a new timer.
		/// </summary>
		private DispatcherTimer elapsedTimer = new DispatcherTimer();
		static readonly object padlock = new object();
		public static ConnectionWin Instance
		{
			get
			{
				lock (padlock)
				{
					if (instance == null)
					{
						instance = new ConnectionWin();
					}
					return instance;
				}
			}
		}
		/// <summary>
		/// Last non-minimized state, set only in OnStateChanged's non-minimized branch, so a tray
		/// click restores Normal or Maximized and never Minimized.
		/// </summary>
		System.Windows.WindowState m_storedWindowState = System.Windows.WindowState.Normal;
		public ConnectionWin()
		{
			InitializeComponent();

			// The balloon text is localized here and again on every state change, so a language
			// switch made later still shows in the next balloon. The icon file path resolves
			// against the process's current directory.
			m_notifyIcon = new WinForms.NotifyIcon();
			m_notifyIcon.BalloonTipText = AtomLanguage.GetValue("TheMelsaFenHasBeenMinimisedClickTheTrayIconToShow.");
			m_notifyIcon.BalloonTipTitle = "TorviRa VPN";
			m_notifyIcon.Text = "TorviRa VPN";
			m_notifyIcon.Icon = new System.Drawing.Icon("win-32.ico");
			m_notifyIcon.Click += new EventHandler(m_notifyIcon_Click);

			// Called before the window is shown, so neither list panel is visible yet and the menu
			// button is the one left showing.
			SetTopMenuAndBackButton();

			AtomController.IsProtocolSelected = false;
		}		

		void OnClose(object sender, System.ComponentModel.CancelEventArgs args)
		{
			return;
		}

		void OnStateChanged(object sender, EventArgs args)
		{
			// Refreshed before the minimize check so the balloon shown just below uses the current
			// language.
			if (m_notifyIcon != null)
			{
				m_notifyIcon.BalloonTipText = AtomLanguage.GetValue("TheMelsaFenHasBeenMinimisedClickTheTrayIconToShow.");
				m_notifyIcon.BalloonTipTitle = "TorviRa VPN";
				m_notifyIcon.Text = "TorviRa VPN";
			}
			if (WindowState == System.Windows.WindowState.Minimized)
			{
				// Hiding the window raises IsVisibleChanged, which leads to ShowTrayIcon(true)
				// while the state is still Minimized.
				Hide();
				if (m_notifyIcon != null) m_notifyIcon.ShowBalloonTip(1000);
			}
			else
			{
				m_storedWindowState = WindowState;
			}
		}

		void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			CheckTrayIcon();
		}
				
		void m_notifyIcon_Click(object sender, EventArgs e)
		{
			try
			{
				Instance.Show();
				WindowState = m_storedWindowState;
				if (WindowState == System.Windows.WindowState.Normal || WindowState == System.Windows.WindowState.Maximized) m_notifyIcon.Visible = false;
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}
		
		void CheckTrayIcon()
		{
			// Icon visible exactly when the window is not: hidden and minimized gives a tray icon.
			ShowTrayIcon(!IsVisible);
		}

		void ShowTrayIcon(bool show)
		{
			// Only acts while minimized, so hiding the window to open another screen (Hide in the
			// menu handler) leaves the tray icon unchanged.
			if (m_notifyIcon != null && WindowState == System.Windows.WindowState.Minimized)
				m_notifyIcon.Visible = show;
		}

		private void connectStatusUpdate_Timer(object sender, EventArgs e)
        {
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Re-centres the window whenever monitors or resolution change.
				Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);

				_timer = new WinForms.Timer();
				_timer.Interval = (1000 * 2);
				_timer.Tick += new EventHandler(connectStatusUpdate_Timer);
				_timer.Start();


				VpnHelper.SetScreenStartPosition(this);
				setConnectBtnImage();
				hidePop();
				// The SDK reports connection results through these events; Connected and
				// Disconnected update AtomController's flags and the UI.
				AtomController.Instance.AtomManagerInstance.Connected += AtomManagerInstance_Connected;
				AtomController.Instance.AtomManagerInstance.DialError += AtomManagerInstance_DialError;
				AtomController.Instance.AtomManagerInstance.Disconnected += AtomManagerInstance_Disconnected;
				AtomController.Instance.AtomManagerInstance.StateChanged += AtomManagerInstance_StateChanged;
				AtomController.Instance.AtomManagerInstance.Redialing += AtomManagerInstance_Redialing;

				var token = AtomController.GetAccessToken("YOUR_SECRET_KEY");
				// With no token, neither AccessToken nor channelsList is set here, so channelsList
				// keeps its earlier value.
				if (token != null)
				{
					AtomController.AccessToken = token.body.accessToken;
					AtomController.channelsList = AtomController.GetChannels(AtomController.AccessToken).body.channels;
				}
				AtomController.countriesList = AtomController.GetCountries();
				// Keeps a country chosen earlier and only defaults to the first one when nothing
				// is selected and the list has entries.
				if (AtomController.selectedCountry == null && AtomController.countriesList.Count > 0)
				{
					AtomController.selectedCountry = AtomController.countriesList[0];
				}
				AtomController.protocolList = AtomController.GetProtocol();
				if (AtomController.selectedProtocol == null && AtomController.protocolList.Count > 0)
					AtomController.selectedProtocol = AtomController.protocolList[0];

				// The window always starts in country mode, whatever was connected before.
				AtomController.LastSelectedType = lastSelectedType.isCountry;

				#region CustomList

				// Wraps each SDK country in MyCountry so the list can carry a selection icon and a
				// flag image; every entry starts with the grey (unselected) icon.
				List<MyCountry> myList = new List<MyCountry>();
				foreach (Atom.Core.Models.Country o in AtomController.countriesList)
                {
					MyCountry m = new MyCountry()
					{
						Id = o.Id,
						CountrySlug = o.CountrySlug,
						CustomAttributes = o.CustomAttributes,
						Name = o.Name,
						selectedIcon = System.Environment.CurrentDirectory + @"//Assets//Icons//Switch locationscreengrey.png"
					};
					myList.Add(m);
				}
				try
				{
					// A null channelsList makes this loop throw; the catch logs it so the country
					// setup below still runs.
					foreach (Channel o in AtomController.channelsList)
						o.selectedIcon = System.Environment.CurrentDirectory + @"//Assets//Icons//ic-play-unactiveic-connect-active-ldpi.png";
					if (AtomController.channelsList.Count > 0)
						AtomController.selectedChannel = AtomController.channelsList[0];

				}
				catch (Exception ex)
                {
					AtomLogger.LogException(ex);
				}
				// Runs outside the inner try, so a missing flag folder throws to the outer catch
				// and skips the rest of the country setup.
				string[] dirs = Directory.GetFiles(System.Environment.CurrentDirectory + "/Assets/Icons/Countries");
				try
				{
					foreach (string dir in dirs)
					{
						// Flags are matched by file name, ignoring case and extension: a file
						// "France.png" gives "france", which matches a country named "France".
						// Countries without a matching file keep a null ImagePath, and
						// setBottomInfo then shows no image.
						MyCountry s = myList.Find(o => o.Name.ToLower().Equals(Path.GetFileNameWithoutExtension(dir).ToLower()));
						if (s != null)
						{
							s.ImagePath = dir;
						}
					}
					AtomController.myCountriesList = myList;
					// Indexing [0] throws on an empty country list. The inner catch then logs it, and
					// the location list and bottom info are left unset. Without channels no channel
					// is selected.
					AtomController.selectedMyCountry = AtomController.myCountriesList[0];
					AtomController.selectedChannel = AtomController.channelsList?.FirstOrDefault();
					lstLocation.ItemsSource = AtomController.myCountriesList;

					//bottom country info

					setBottomInfo(lastSelectedType.isCountry);
				}
				catch (Exception ex)
                {
					AtomLogger.LogException(ex);
				}
				#endregion

			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}
		private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
		{
			VpnHelper.SetScreenStartPosition(this);
		}
		private void setConnectBtnImage()
		{
			// Tap-to-connect image, the disconnected look of the button.
			ImageBrush myBrush = new ImageBrush();
			myBrush.ImageSource =
			  new System.Windows.Media.Imaging.BitmapImage(new Uri("Assets\\Icons\\ic-tap-connect.png", UriKind.Relative));
			btnConnect.Background = myBrush;
		}

		#region Button
		/// <summary>
		/// Passes true so that pressing the button while a connection is in progress only cancels
		/// it and does not start another.
		/// </summary>
		private void BtnConnect_Click(object sender, RoutedEventArgs e)
		{
			VpnConnection(true);
		}
		/// <summary>
		/// Toggles the connection for the current selection. If either flag says connected, it logs
		/// out. Otherwise, if the loader is visible (a connect is running), it cancels that; with
		/// isForDisconnect true it stops there, with false (a list double-click) it goes on to
		/// connect the newly chosen item. A new connection fetches a token if none is held, sets
		/// the user's UUID, shows the connecting state and hands VPNProperties to
		/// AtomController.Connect. The outer catch logs any failure and puts back the
		/// tap-to-connect text.
		/// </summary>
		void VpnConnection(bool isForDisconnect  = false)
        {
			try
			{
				switch (AtomController.LastSelectedType)
				{
					case lastSelectedType.isCountry:
						// Both flags are checked because the previous connection may have been of
						// the other type.
						if (AtomController.IsConnected || AtomController.IsChannelConnected)
						{
							AtomController.Logout();
						}
						else
						{
							if (gifLoader.IsVisible)
							{
								AtomController.Instance.AtomManagerInstance.Cancel();
								AtomController.IsConnected = false;
								// Queued on the dispatcher so the redraw runs after this handler
								// returns, reading the flag just cleared.
								this.Dispatcher.BeginInvoke(new ThreadStart(() => UpdateConnectStatus()));
								lastConnectionState = !lastConnectionState;
								if (isForDisconnect)
									return;
							}
							if (AtomController.AccessToken == null)
							{
								var token = AtomController.GetAccessToken("YOUR_SECRET_KEY");
								AtomController.AccessToken = token.body.accessToken;
							}
							var u = AtomController.loginUser;
							lastConnectionState = !lastConnectionState;
							AtomController.SetUUID(u.uu_id);


							lblTimer.Visibility = System.Windows.Visibility.Visible;
							lblTimer.Text = AtomLanguage.GetValue("Connecting");// "connecting";
							gifLoader.Visibility = System.Windows.Visibility.Visible;

							// With no protocol string set, the protocol list is searched for "tcp"
							// ignoring case; Find gives null when no entry has that name, and that
							// null is passed on to VPNProperties.
							if (AtomController.selectedProtocolString == string.Empty || AtomController.selectedProtocolString == "" || AtomController.selectedProtocolString == null)
							{
								if (AtomController.protocolList.Count > 0)
								{
									AtomController.selectedProtocol = AtomController.protocolList.Find(o => o.Name.ToLower() == "tcp");
								}
							}


							VPNProperties properties = new VPNProperties(AtomController.selectedCountry, AtomController.selectedProtocol);

							try
							{
								// Split tunneling is only marked on the properties here; the app
								// list is applied after the Connected event by
								// addSplitTunnelingDetails. When it is off, or marking it throws,
								// any applications registered earlier are removed first.
								if (AtomController.isSplitTunnelingOn)
								{
									properties.UseSplitTunneling = true;
								}
								else
									AtomController.Instance.AtomManagerInstance.RemoveAllSplitTunnelingApplications();
							}
							catch (Exception ex)
							{
								AtomController.Instance.AtomManagerInstance.RemoveAllSplitTunnelingApplications();
								AtomLogger.LogException(ex);
							}

							AtomController.Connect(properties);
							AtomController.SetWindow(this);
						}
						break;
					case lastSelectedType.isChannel:
						if (AtomController.IsConnected || AtomController.IsChannelConnected)
						{
							AtomController.Logout();
						}
						else
						{
							if (gifLoader.IsVisible)
							{
								AtomController.Instance.AtomManagerInstance.Cancel();
								AtomController.IsChannelConnected = false;
								this.Dispatcher.BeginInvoke(new ThreadStart(() => UpdateConnectStatus()));
								lastConnectionState = !lastConnectionState;
								if (isForDisconnect)
									return;
							}
							if (AtomController.AccessToken == null)
							{
								var token = AtomController.GetAccessToken("YOUR_SECRET_KEY");
								AtomController.AccessToken = token.body.accessToken;
							}

							var u = AtomController.loginUser;
							lastConnectionState = !lastConnectionState;
							AtomController.SetUUID(u.uu_id);

							lblTimer.Visibility = System.Windows.Visibility.Visible;
							lblTimer.Text = AtomLanguage.GetValue("Connecting");// "connecting";
							gifLoader.Visibility = System.Windows.Visibility.Visible;

							// Matches the app's channel by name and copies it into the SDK's
							// channel model, always marked active. If no name matches, channel is null;
							// the outer catch logs the error and puts back the tap-to-connect
							// text.
							Channel channel = AtomController.channelsList.Find(o => o.name == AtomController.selectedChannel.name);
							// The channel branch builds properties from the channel and protocol
							// only; no split-tunneling handling is done in this branch.
							Atom.Core.Models.Channel atomChannel = new Atom.Core.Models.Channel()
							{
								Id = channel.id,
								ChannelUrl = channel.channel_url,
								IconUrl = channel.icon_url,
								IsActive = true,
								Name = channel.name,
								Order = channel.order
							};

							VPNProperties properties = new VPNProperties(atomChannel, AtomController.selectedProtocol);

							AtomController.Connect(properties);
							AtomController.SetWindow(this);
						}
						break;
				}
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
				lblTimer.Text = AtomLanguage.GetValue("TaptoConnect");// "Tap to Connect";
			}
		}
		/// <summary>
		/// Turns each selected app into a SplitApplication carrying its full executable path and
		/// applies them all at once; an empty selection passes an empty array. Called from the
		/// Connected handler, so it runs only after a tunnel is up.
		/// </summary>
		static void addSplitTunnelingDetails()
        {
			try
			{
				List<SplitApplication> split = new List<SplitApplication>();
				foreach (SelectedApps ap in AtomController.selectedApp)
				{
					split.Add(new SplitApplication()
					{
						CompleteExePath = ap.FullPath
					});
				}
				AtomController.ApplySplitTunneling(split.ToArray());
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}
		/// <summary>
		/// Redraws for a channel connection. The text comparison acts as a guard: once the label
		/// reads the localized "SECURED", later calls skip the connected branch and do not restart
		/// the timer. Any other case, including country mode, falls to the disconnected look.
		/// </summary>
		public void UpdateConnectStatusForChannel()
		{

			try
			{
				if (AtomController.LastSelectedType == lastSelectedType.isChannel && lblSecured.Text != AtomLanguage.GetValue("SECURED"))
				{
					ImageBrush myBrush = new ImageBrush();
					myBrush.ImageSource =
					  new System.Windows.Media.Imaging.BitmapImage(new Uri("Assets\\Icons\\ic-tap-connected.png", UriKind.Relative));
					btnConnect.Background = myBrush;
					lastConnectionState = !lastConnectionState;

					lblSecured.Text = AtomLanguage.GetValue("SECURED");
					lblTimer.Visibility = System.Windows.Visibility.Visible;
					lblConnected.Visibility = System.Windows.Visibility.Visible;
					lblCountry.Text = AtomController.selectedChannel.name;
					lblCountry.Visibility = System.Windows.Visibility.Visible;

					// A zero interval at Background priority ticks whenever the dispatcher is
					// idle, so the label tracks the clock closely; start is reset so the count
					// begins at 00:00:00.
					elapsedTimer = new DispatcherTimer(new TimeSpan(0, 0, 0), DispatcherPriority.Background, elapsedTimer_Tick, Dispatcher.CurrentDispatcher);
					elapsedTimer.IsEnabled = true;
					start = DateTime.Now;

					lblConnectTo.Visibility = System.Windows.Visibility.Hidden;
					gifLoader.Visibility = System.Windows.Visibility.Collapsed;

				}
				else
				{
					ImageBrush myBrush = new ImageBrush();
					myBrush.ImageSource =
					  new System.Windows.Media.Imaging.BitmapImage(new Uri("Assets\\Icons\\ic-tap-connect.png", UriKind.Relative));
					btnConnect.Background = myBrush;
					lastConnectionState = !lastConnectionState;

					lblCountry.Visibility = System.Windows.Visibility.Hidden;
					lblConnected.Visibility = System.Windows.Visibility.Hidden;
					lblSecured.Text = AtomLanguage.GetValue("NOTSECURED");
					elapsedTimer.IsEnabled = false;
					lblTimer.Text = AtomLanguage.GetValue("TaptoConnect");

					lblConnectTo.Visibility = System.Windows.Visibility.Visible;
					gifLoader.Visibility = System.Windows.Visibility.Collapsed;


				}
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}


		}

		
		/// <summary>
		/// Shows the connected look for a country without touching the elapsed timer.
		/// </summary>
		public void locationConnectedStatus()
        {
			ImageBrush myBrush = new ImageBrush();
			myBrush.ImageSource =
			  new System.Windows.Media.Imaging.BitmapImage(new Uri("Assets\\Icons\\ic-tap-connected.png", UriKind.Relative));
			btnConnect.Background = myBrush;
			lastConnectionState = !lastConnectionState;

			lblSecured.Text = AtomLanguage.GetValue("SECURED");
			lblTimer.Visibility = System.Windows.Visibility.Visible;
			lblConnected.Visibility = System.Windows.Visibility.Visible;
			lblCountry.Text = AtomController.selectedCountry.Name;
			lblCountry.Visibility = System.Windows.Visibility.Visible;

			lblConnectTo.Visibility = System.Windows.Visibility.Hidden;
			gifLoader.Visibility = System.Windows.Visibility.Collapsed;
		}
		/// <summary>
		/// Shows the disconnected look and stops the elapsed timer; IsEnabled false and Stop() both
		/// halt it.
		/// </summary>
		public void locationDisconnectStatus()
        {
			ImageBrush myBrush = new ImageBrush();
			myBrush.ImageSource =
			  new System.Windows.Media.Imaging.BitmapImage(new Uri("Assets\\Icons\\ic-tap-connect.png", UriKind.Relative));
			btnConnect.Background = myBrush;
			lastConnectionState = !lastConnectionState;

			lblCountry.Visibility = System.Windows.Visibility.Hidden;
			lblConnected.Visibility = System.Windows.Visibility.Hidden;
			lblSecured.Text = AtomLanguage.GetValue("NOTSECURED");
			lblTimer.Text = AtomLanguage.GetValue("TaptoConnect");

			lblConnectTo.Visibility = System.Windows.Visibility.Visible;
			gifLoader.Visibility = System.Windows.Visibility.Collapsed;

			lblTimer.Visibility = System.Windows.Visibility.Visible;
			elapsedTimer.IsEnabled = false;
			elapsedTimer.Stop();
		}
		/// <summary>
		/// Central redraw, reached through the dispatcher from the SDK events and from a cancel. It
		/// picks the flag that matches LastSelectedType: connected shows the connected image,
		/// SECURED, the item's name and a fresh timer; disconnected shows tap-to-connect and stops
		/// the timer. The final IsBusy check runs last so an SDK operation still in progress
		/// overrides the text with "Connecting" and keeps the loader visible.
		/// </summary>
		public void UpdateConnectStatus()
		{
			try
			{
				if (AtomController.LastSelectedType == lastSelectedType.isCountry)
				{
					if (AtomController.IsConnected)
					{
						ImageBrush myBrush = new ImageBrush();
						myBrush.ImageSource =
						  new System.Windows.Media.Imaging.BitmapImage(new Uri("Assets\\Icons\\ic-tap-connected.png", UriKind.Relative));
						btnConnect.Background = myBrush;
						lastConnectionState = !lastConnectionState;

						lblSecured.Text = AtomLanguage.GetValue("SECURED");
						lblTimer.Visibility = System.Windows.Visibility.Visible;
						lblConnected.Visibility = System.Windows.Visibility.Visible;
						lblCountry.Text = AtomController.selectedCountry.Name;
						lblCountry.Visibility = System.Windows.Visibility.Visible;

						elapsedTimer = new DispatcherTimer(new TimeSpan(0, 0, 0), DispatcherPriority.Background, elapsedTimer_Tick, Dispatcher.CurrentDispatcher);
						elapsedTimer.IsEnabled = true;
						start = DateTime.Now;

						lblConnectTo.Visibility = System.Windows.Visibility.Hidden;
						gifLoader.Visibility = System.Windows.Visibility.Collapsed;
					}
					else
					{
						ImageBrush myBrush = new ImageBrush();
						myBrush.ImageSource =
						  new System.Windows.Media.Imaging.BitmapImage(new Uri("Assets\\Icons\\ic-tap-connect.png", UriKind.Relative));
						btnConnect.Background = myBrush;
						lastConnectionState = !lastConnectionState;

						lblCountry.Visibility = System.Windows.Visibility.Hidden;
						lblConnected.Visibility = System.Windows.Visibility.Hidden;
						lblSecured.Text = AtomLanguage.GetValue("NOTSECURED");
						lblTimer.Text = AtomLanguage.GetValue("TaptoConnect");

						lblConnectTo.Visibility = System.Windows.Visibility.Visible;
						gifLoader.Visibility = System.Windows.Visibility.Collapsed;

						lblTimer.Visibility = System.Windows.Visibility.Visible;
						elapsedTimer.IsEnabled = false;
						elapsedTimer.Stop();
					}
				}
				else if (AtomController.LastSelectedType == lastSelectedType.isChannel)
				{
					if (AtomController.IsChannelConnected)
					{
						ImageBrush myBrush = new ImageBrush();
						myBrush.ImageSource =
						  new System.Windows.Media.Imaging.BitmapImage(new Uri("Assets\\Icons\\ic-tap-connected.png", UriKind.Relative));
						btnConnect.Background = myBrush;
						lastConnectionState = !lastConnectionState;

						lblSecured.Text = AtomLanguage.GetValue("SECURED");
						lblTimer.Visibility = System.Windows.Visibility.Visible;
						lblConnected.Visibility = System.Windows.Visibility.Visible;
						lblCountry.Text = AtomController.selectedChannel.name;
						lblCountry.Visibility = System.Windows.Visibility.Visible;

						elapsedTimer = new DispatcherTimer(new TimeSpan(0, 0, 0), DispatcherPriority.Background, elapsedTimer_Tick, Dispatcher.CurrentDispatcher);
						elapsedTimer.IsEnabled = true;
						start = DateTime.Now;

						lblConnectTo.Visibility = System.Windows.Visibility.Hidden;
						gifLoader.Visibility = System.Windows.Visibility.Collapsed;

						//launch the player

						var messageBoxResult = MessageBox.Show(AtomLanguage.GetValue("DoYouWantToProceed").Replace("ABC", AtomController.selectedChannel.name), AtomLanguage.GetValue("Channel"), MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
						if (messageBoxResult == MessageBoxResult.Yes)
                        {
							Process.Start(AtomController.selectedChannel.channel_url);
						}
					}
					else
					{
						ImageBrush myBrush = new ImageBrush();
						myBrush.ImageSource =
						  new System.Windows.Media.Imaging.BitmapImage(new Uri("Assets\\Icons\\ic-tap-connect.png", UriKind.Relative));
						btnConnect.Background = myBrush;
						lastConnectionState = !lastConnectionState;

						lblCountry.Visibility = System.Windows.Visibility.Hidden;
						lblConnected.Visibility = System.Windows.Visibility.Hidden;
						lblSecured.Text = AtomLanguage.GetValue("NOTSECURED");
						elapsedTimer.IsEnabled = false;
						lblTimer.Text = AtomLanguage.GetValue("TaptoConnect");

						lblConnectTo.Visibility = System.Windows.Visibility.Visible;
						gifLoader.Visibility = System.Windows.Visibility.Collapsed;

						elapsedTimer.Stop();
					}
				}

				if (AtomController.Instance.AtomManagerInstance.IsBusy)
				{
					lblTimer.Text = AtomLanguage.GetValue("Connecting");
					gifLoader.Visibility = System.Windows.Visibility.Visible;
				}
				else
				{
					gifLoader.Visibility = System.Windows.Visibility.Collapsed;
				}
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}
		/// <summary>
		/// Re-localizes only the texts, with no image, timer or visibility change, so it can run on
		/// every activation without restarting the elapsed count. While connected the timer label
		/// is left alone because the timer rewrites it.
		/// </summary>
		public void UpdateConnectStatusForLanguageChange()
		{
			try
			{
				if (AtomController.LastSelectedType == lastSelectedType.isCountry)
				{
					if (AtomController.IsConnected)
					{
						lblSecured.Text = AtomLanguage.GetValue("SECURED");
					}
					else
					{
						lblSecured.Text = AtomLanguage.GetValue("NOTSECURED");
						lblTimer.Text = AtomLanguage.GetValue("TaptoConnect");
					}
				}
				else if (AtomController.LastSelectedType == lastSelectedType.isChannel)
				{
					if (AtomController.IsChannelConnected)
					{
						lblSecured.Text = AtomLanguage.GetValue("SECURED");
					}
					else
					{
						lblSecured.Text = AtomLanguage.GetValue("NOTSECURED");
						lblTimer.Text = AtomLanguage.GetValue("TaptoConnect");
					}
				}

				if (AtomController.Instance.AtomManagerInstance.IsBusy)
				{
					lblTimer.Text = AtomLanguage.GetValue("Connecting");
					gifLoader.Visibility = System.Windows.Visibility.Visible;
				}
				else
				{
					gifLoader.Visibility = System.Windows.Visibility.Collapsed;
				}
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}
		
		void elapsedTimer_Tick(object sender, EventArgs e)
		{
			// Uses the TimeSpan hours field, so the count runs to 23:59:59 and days are not shown:
			// 1 h 2 min 5 s shows "01:02:05". The fixed culture keeps the format the same in every
			// UI language.
			lblTimer.Text = (DateTime.Now - start).ToString(@"hh\:mm\:ss", new System.Globalization.CultureInfo("en-US"));
		}

		private void BtnMinimize_Click(object sender, RoutedEventArgs e)
		{
			// Goes through OnStateChanged, which hides the window and shows the tray balloon.
			WindowState = System.Windows.WindowState.Minimized;
		}

		private void BtnClose_Click(object sender, RoutedEventArgs e)
		{			
			hidePop();
			if (MessageBox.Show(AtomLanguage.GetValue("DoYouWantToCloseTheMelsaFen"), AtomLanguage.GetValue("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
			{
				// Ends an active tunnel of either type before Environment.Exit, which ends the
				// process at once without closing other windows.
				if (AtomController.IsConnected || AtomController.IsChannelConnected)				
					AtomController.Logout();
				Environment.Exit(0);
			}
		}
		void hidePop()
        {
			gridPopup.Visibility = System.Windows.Visibility.Hidden;
			// Clearing the selection means a later mouse-up that does not pick a new item matches
			// no case in LvMenu_MouseLeftButtonUp.
			lvMenu.SelectedIndex = -1;
		}

		private void BtnMenuConnection_Click(object sender, RoutedEventArgs e)
		{
			if (gridPopup.Visibility == System.Windows.Visibility.Hidden)
				gridPopup.Visibility = System.Windows.Visibility.Visible;
			else
				hidePop();
		}

		private void LvMenu_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// Menu item order sets the action: 0 split tunneling, 1 protocol, 2 language, 3
				// about, 4 logout. The language window opens on top and this window stays shown;
				// the others hide it.
				switch (lvMenu.SelectedIndex)
				{
					case 0:
						hidePop();
						new SplitTunnelingDefault().Show();
						Hide();
						break;
					case 1:
						hidePop();
						new ProtocolWin().Show();
						Hide();
						break;
					case 2:
						hidePop();
						LanguageWin lw = new LanguageWin();
						lw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
						lw.Show();
						break;
					case 3:
						hidePop();
						new AboutWin().Show();
						Hide();
						break;
					case 4:
						hidePop();
						var messageBoxResult = MessageBox.Show(AtomLanguage.GetValue("AreYouSureToLogout"), AtomLanguage.GetValue("Confirmation"), System.Windows.MessageBoxButton.YesNo);
						if (messageBoxResult == MessageBoxResult.Yes)
						{
							// Only swaps to the login window; no AtomController.Logout call is
							// made in this branch.
							new LoginWin().Show();
							Hide();
						}
						break;
				}
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}

		private void AtomManagerInstance_Redialing(object sender, Atom.SDK.Core.ErrorEventArgs e)
		{
		}

		private void AtomManagerInstance_StateChanged(object sender, StateChangedEventArgs e)
		{
		}

		private void AtomManagerInstance_Disconnected(object sender, DisconnectedEventArgs e)
		{
			// Both flags are cleared whatever type was connected, then the redraw is queued so
			// controls are changed on the window's dispatcher.
			try
			{
				AtomController.IsConnected = false;
				AtomController.IsChannelConnected = false;
				lastConnectionState = false;
				this.Dispatcher.BeginInvoke(new ThreadStart(() => UpdateConnectStatus()));
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}

		private void AtomManagerInstance_DialError(object sender, DialErrorEventArgs e)

		{
		}

		private void AtomManagerInstance_Connected(object sender, ConnectedEventArgs e)
		{
            try
            {
			// Clears both flags, then sets only the one matching LastSelectedType, so at most one
			// is true after a connect.
			AtomController.IsConnected = false;
			AtomController.IsChannelConnected = false;
            if (AtomController.LastSelectedType == lastSelectedType.isCountry)
				AtomController.IsConnected = true;            
            if (AtomController.LastSelectedType == lastSelectedType.isChannel)
                AtomController.IsChannelConnected = true;
            lastConnectionState = false;
			this.Dispatcher.BeginInvoke(new ThreadStart(() => UpdateConnectStatus()));
				// Split tunneling is applied after the redraw is queued, once the tunnel is up.
				if (AtomController.isSplitTunnelingOn)
				{
					addSplitTunnelingDetails();
				}
			}
			catch (Exception ex)
            {
				AtomLogger.LogException(ex);
			}

		}
		#endregion

		#region Menu
		private void BtnStreaming_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				hidePop();
				ShowHide((sender as Button).Name);
				ShowStreamingGrid();
				SetTopMenuAndBackButton();
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}

		/// <summary>
		/// Switches between three views by the sender's Name: the locations panel, the streaming
		/// panel, or (for any other value, including null) the main connect screen. The chosen tab
		/// gets the #FAD336 highlight and the other tab's highlight is cleared.
		/// </summary>
		private void ShowHide(string btn)
		{
			if (btn == btnLocations.Name)
			{
				dpLocation.Visibility = System.Windows.Visibility.Visible;
                btnLocations.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FAD336");
				btnStreaming.Background = null;
				dpStreaming.Visibility = System.Windows.Visibility.Hidden;
				btnConnectDetail.Visibility = System.Windows.Visibility.Hidden;
			}
			else if (btn == btnStreaming.Name)
			{
				dpStreaming.Visibility = System.Windows.Visibility.Visible;
                btnStreaming.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FAD336");
                btnLocations.Background = null;
				dpLocation.Visibility = System.Windows.Visibility.Hidden;
				btnConnectDetail.Visibility = System.Windows.Visibility.Hidden;
			}
			else
			{
				btnConnectDetail.Visibility = System.Windows.Visibility.Visible;
				btnStreaming.Background = null;
				btnLocations.Background = null;
				dpLocation.Visibility = System.Windows.Visibility.Hidden;
				dpStreaming.Visibility = System.Windows.Visibility.Hidden;
			}
		}
		private void ShowStreamingGrid()
		{
			try
			{
				// Setting ItemsSource to the same list object is no change, so it is cleared first
				// to force a rebind that shows updated selectedIcon values.
				lstStreaming.ItemsSource = null;
				lstStreaming.ItemsSource = AtomController.channelsList;
				lstStreaming.Visibility = System.Windows.Visibility.Visible;
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}
		private void ShowLocationGrid()
		{
			try
			{
				lstLocation.ItemsSource = AtomController.myCountriesList;
				lstLocation.Visibility = System.Windows.Visibility.Visible;
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}
		/// <summary>
		/// Reads IsVisible, so it must run after ShowHide or after the panels' Visibility is
		/// changed; while a list panel shows, the back button replaces the menu button.
		/// </summary>
		private void SetTopMenuAndBackButton()
		{
			if (dpLocation.IsVisible || dpStreaming.IsVisible)
            {
				btnBackOnCon.Visibility = System.Windows.Visibility.Visible;
				BtnMenuConnection.Visibility = System.Windows.Visibility.Collapsed;
			}
			else
			{
				btnBackOnCon.Visibility = System.Windows.Visibility.Hidden;
				BtnMenuConnection.Visibility = System.Windows.Visibility.Visible;
			}
		}
		private void BtnLocations_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				hidePop();
				ShowHide((sender as Button).Name);
				ShowLocationGrid();
				SetTopMenuAndBackButton();
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}
		#endregion
		
		#region Main Screen
		/// <summary>
		/// Moves the active icon from the previous country to the double-clicked one, returns to
		/// the main screen in country mode, logs out of any current tunnel and connects to the new
		/// country. Find returns null when the previous name is missing from the list, and the
		/// catch logs the resulting exception.
		/// </summary>
		private void lstLocation_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				hidePop();
				MyCountry selection = AtomController.selectedMyCountry;
				AtomController.myCountriesList.Find(o => o.Name == selection.Name).selectedIcon = System.Environment.CurrentDirectory + @"//Assets//Icons//Switch locationscreengrey.png";
				AtomController.selectedMyCountry = (MyCountry)lstLocation.SelectedItem;
				// The same selected item is stored both as the app's MyCountry and as the SDK
				// Country passed to VPNProperties.
				AtomController.selectedCountry = (Atom.Core.Models.Country)lstLocation.SelectedItem;
				AtomController.myCountriesList.Find(o => o.Name == AtomController.selectedMyCountry.Name).selectedIcon = System.Environment.CurrentDirectory + @"//Assets//Icons//Switch locationscreen.png";
				ShowHide(null);
				AtomController.LastSelectedType = lastSelectedType.isCountry;

				if (AtomController.IsConnected || AtomController.IsChannelConnected)
					AtomController.Logout();

				// Rebinding to the full list also undoes any filter result held in ItemsSource;
				// the filter text is cleared below to match.
				lstLocation.ItemsSource = null;
				lstLocation.ItemsSource = AtomController.myCountriesList;

				setBottomInfo(lastSelectedType.isCountry);
				SetTopMenuAndBackButton();
				txtFilterLOc.Text = string.Empty;
				// false means a connect still in progress is cancelled and the new country is
				// connected anyway.
				VpnConnection(false);
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}
		/// <summary>
		/// Fills the bottom bar with the selected item's name and image: a channel's icon is loaded
		/// from its URL, a country's flag from its local file path; with no path the image is
		/// cleared.
		/// </summary>
		private void setBottomInfo(lastSelectedType o)
		{
			try
			{
				hidePop();
				if (o == lastSelectedType.isChannel)
				{
					lblIconText.Text = AtomController.selectedChannel.name;
					if (AtomController.selectedChannel != null && AtomController.selectedChannel.icon_url != null)
						imgIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(AtomController.selectedChannel.icon_url));
					else
						imgIcon.Source = null;
				}
				else if (o == lastSelectedType.isCountry)
				{
					lblIconText.Text = AtomController.selectedMyCountry.Name;
					if (AtomController.selectedMyCountry != null && AtomController.selectedMyCountry.ImagePath != null)
						imgIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(AtomController.selectedMyCountry.ImagePath));
					else
						imgIcon.Source = null;
				}
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}
		/// <summary>
		/// Channel counterpart of the country double-click: moves the active play icon to the
		/// chosen channel, switches to channel mode, logs out of any tunnel and connects to the
		/// channel.
		/// </summary>
		private void lstStreaming_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				hidePop();
				Channel selection = AtomController.selectedChannel;
				AtomController.channelsList.Find(o => o.name == selection.name).selectedIcon = System.Environment.CurrentDirectory + @"//Assets//Icons//ic-play-unactiveic-connect-active-ldpi.png";
				AtomController.selectedChannel = (Channel)lstStreaming.SelectedItem;
				AtomController.channelsList.Find(o => o.name == AtomController.selectedChannel.name).selectedIcon = System.Environment.CurrentDirectory + @"//Assets//Icons//ic-play-activeic-connect-active-mdpi.png";

				lstStreaming.ItemsSource = null;
				lstStreaming.ItemsSource = AtomController.channelsList;

				AtomController.LastSelectedType = lastSelectedType.isChannel;
				setBottomInfo(lastSelectedType.isChannel);

				if (AtomController.IsConnected || AtomController.IsChannelConnected)
					AtomController.Logout();
				ShowHide(null);
				SetTopMenuAndBackButton();
				VpnConnection(false);
				txtFilter.Text = string.Empty;
			}
			catch (Exception ex)
            {
				AtomLogger.LogException(ex);
			}
		}
		
		private void CmbCountry_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

		}

		/// <summary>
		/// Clicking the bottom bar opens the list for the current mode by invoking the tab button
		/// through its automation peer, which raises its Click. The tab's handler then receives the
		/// button as sender, so ShowHide matches its Name.
		/// </summary>
		private void StackPanelDP_MouseUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				hidePop();
				switch (AtomController.LastSelectedType)
                {
					case lastSelectedType.isChannel:
						ButtonAutomationPeer streamingPeer =
						new ButtonAutomationPeer(btnStreaming);
						IInvokeProvider streamingInvokeProv =
						streamingPeer.GetPattern(PatternInterface.Invoke) as
						IInvokeProvider;
						streamingInvokeProv.Invoke();
						break;
					case lastSelectedType.isCountry:
						ButtonAutomationPeer locationsPeer =
						new ButtonAutomationPeer(btnLocations);
						IInvokeProvider locationsInvokeProv =
						locationsPeer.GetPattern(PatternInterface.Invoke) as
						IInvokeProvider;
						locationsInvokeProv.Invoke();
						break;
				}

			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}
		private void TxtFilterLOc_KeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				hidePop();
				string txt = txtFilterLOc.Text;
				// Empty text restores the full list; otherwise a new list is built of entries
				// whose names contain the text, ignoring case: "an" matches "France" and "Canada".
				if (txt == null || txt == string.Empty)
					lstLocation.ItemsSource = AtomController.myCountriesList;
				else
					lstLocation.ItemsSource = AtomController.myCountriesList.FindAll(o => o.Name.ToLower().Contains(txt.ToLower()));
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}
		private void TxtFilter_KeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				hidePop();
				string txt = txtFilter.Text;
				// Same filtering as the location list, applied to channel names.
				if (txt == null || txt == string.Empty)
					lstStreaming.ItemsSource = AtomController.channelsList;
				else
					lstStreaming.ItemsSource = AtomController.channelsList.FindAll(o => o.name.ToLower().Contains(txt.ToLower()));
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}
		#endregion

		private void GridPopup_LostFocus(object sender, RoutedEventArgs e)
        {
			hidePop();
		}

		private void Window_MouseUp(object sender, MouseButtonEventArgs e)
		{
			hidePop();
		}

        private void BtnBackOnCon_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Panels are hidden before SetTopMenuAndBackButton so it sees them invisible and
				// brings back the menu button.
				dpStreaming.Visibility = System.Windows.Visibility.Hidden;
				dpLocation.Visibility = System.Windows.Visibility.Hidden;
				SetTopMenuAndBackButton();
				ShowHide(null);				
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}

		private void Window_Activated(object sender, EventArgs e)
		{
			try
			{
				// Runs on every activation, so returning from the language window shows the new
				// language; queued so it runs after activation completes.
				this.Dispatcher.BeginInvoke(new ThreadStart(() => UpdateConnectStatusForLanguageChange()));
			}
			catch (Exception ex)
			{
				AtomLogger.LogException(ex);
			}
		}
	}
}
