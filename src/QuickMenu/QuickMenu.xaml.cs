/*
 * Runs a phone quick-menu page with two pivot items: one holds switches for the phone radio,
 * Bluetooth, Wi-Fi, data connection and battery savings, and the other lists installed
 * applications, which the user can pin. Radio switches disable all five toggles, apply the change
 * on a separate thread, and re-enable them through the Dispatcher. The app list is built on a
 * BackgroundWorker and pushed into the ListBox on the UI thread. Pins are stored as "QuickMenu_"
 * plus the app name in IsolatedStorageSettings. Pinned apps sort first.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace QuickMenu
{
	public sealed partial class QuickMenu : PhoneApplicationPage
	{
		object lockObject = new object();
		/// <summary>
		/// Its only work is AddApps, started once from the constructor, so the app list fills in
		/// after the page appears.
		/// </summary>
		System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
		/// <summary>
		/// True while taps in the app list toggle pins instead of launching apps; it changes only
		/// through SetIsEditingAppList.
		/// </summary>
		private bool _editingAppList;

		#region Constructor
		public QuickMenu()
		{

			InitializeComponent();
			backgroundWorker.DoWork += backgroundWorker_DoWork;
			togglePhone.ManipulationStarted += NoHitTest_ManipulationStarted;
			toggleBT.ManipulationStarted += NoHitTest_ManipulationStarted;
			toggleWifi.ManipulationStarted += NoHitTest_ManipulationStarted;
			toggleDataConnection.ManipulationStarted += NoHitTest_ManipulationStarted;
			toggleBatterySavings.ManipulationStarted += NoHitTest_ManipulationStarted;
			Touch.FrameReported += Touch_FrameReported;
			// interoperate.Initialize runs before RefreshToggles, which reads radio, data and
			// battery states from interoperate.Instance.
			interoperate.Initialize();
			btnEditAppList.Opacity = 0;
			// The states are read before SetLocale so the On/Off captions match the switches.
			RefreshToggles();
			SetLocale();
			SetPivotEnabled(true, true);
			quickMenu.Opacity = 0;
			backgroundWorker.RunWorkerAsync();
			imgSearch.Opacity = 0;

		}
		#endregion

		/// <summary>
		/// Every launch path calls this right after starting its target, ending the handler by
		/// throwing an exception with the message "Exit".
		/// </summary>
		private void ExitApplication()
		{
			throw new Exception("Exit");
		}

		void SetLocaleToggles()
		{
			toggleButtonHelper(togglePhone);
			toggleButtonHelper(toggleBT);
			toggleButtonHelper(toggleWifi);
			toggleButtonHelper(toggleDataConnection);
			toggleButtonHelper(toggleBatterySavings);
		}
		void toggleButtonHelper(ToggleSwitch tSwitch)
		{
			// An unset IsChecked (null) counts as off.
			tSwitch.Content = ((tSwitch.IsChecked ?? false) ? Localization.On : Localization.Off);
		}

		void SetLocale()
		{
			tBlckSearch.Opacity = 0;
			// Setting locales
			TextBlock tBlockForLocale = new TextBlock();
			tBlockForLocale.Text = Localization.Title;
			tBlockForLocale.FontSize = 40;
			tBlockForLocale.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
			pivotItem1.Header = tBlockForLocale;
			tBlockForLocale = new TextBlock();
			tBlockForLocale.Text = Localization.Applications;
			tBlockForLocale.FontSize = 40;
			tBlockForLocale.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
			pivotItem2.Header = tBlockForLocale;
			SetLocaleToggles();
		}

		void RefreshToggles()
		{
			int phone = 0, wifi = 0, bluetooth = 0, batSavings = 0, dataConn = 0;
			// The out arguments come back in the order wifi, phone, bluetooth; any value above
			// zero means on.
			interoperate.Instance.GetRadioStates(out wifi, out phone, out bluetooth);
			togglePhone.IsChecked = (phone > 0);
			toggleBT.IsChecked = (bluetooth > 0);
			toggleWifi.IsChecked = (wifi > 0);
			interoperate.Instance.GetBatterySavingsMode(out batSavings);
			interoperate.Instance.GetDataEnabled(out dataConn);
			toggleDataConnection.IsChecked = (dataConn > 0);
			toggleBatterySavings.IsChecked = (batSavings > 0);

		}

		/// <summary>
		/// enabled true opens the pivot and enables all five toggles, false closes and disables
		/// them; scroll additionally plays the matching scroll animation.
		/// </summary>
		void SetPivotEnabled(bool enabled, bool scroll)
		{
			if (enabled)
				animatePivotOpen.Begin();
			else
				animatePivotClose.Begin();

			toggleWifi.IsEnabled
			= toggleBT.IsEnabled
			= togglePhone.IsEnabled
 = toggleDataConnection.IsEnabled
 = toggleBatterySavings.IsEnabled
			= enabled;
			if (scroll)
			{
				if (enabled)
				{
					animatePivotScrollLeft.Begin();
				}
				else
				{
					animatePivotScrollRight.Begin();
				}

			}
		}

		public List<appInfo> GetApps()
		{
			try
			{

				// Any exception in here makes the method return null, and AddApps then leaves the
				// current list unchanged.
				List<DatabaseSchema.Application> apps = DatabaseSchema.GetDatabaseSchema();

				List<appInfo> result = new List<appInfo>();

				bool anyAppPinned = false;

				foreach (DatabaseSchema.Application application in apps)
				{
					appInfo item = new appInfo();
					item.imgSource = application.GetApplicationImage();
					string name = String.Empty, uri = String.Empty;
					application.GetPropertiesForUI(out name, out uri);
					item.appName = name;
					item.appUri = uri;
						if (IsolatedStorageSettings.ApplicationSettings.Contains("QuickMenu_" + name))
						{
							item.selectedState = true;
							anyAppPinned = true;
						}
					result.Add(item);
				}
				// When anything is pinned, an extra entry with imgSource "Edit" and a null appName
				// is added; listBox1_Tap recognizes it by that null name.
				if (anyAppPinned) {
					appInfo item = new appInfo();
					item.selectedState = false;
					item.imgSource = "Edit";
					item.appName = null;
					result.Add(item);
				}
				// Pinned items sort ahead of unpinned ones. For example, pinned "Mail" with
				// unpinned "Alarms" and the Edit entry gives Mail first, then Alarms and Edit
				// ordered by imgSource.
				result.Sort(new appInfo_Comparer());
				return result;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Can be called from the worker thread, so the list is built on the calling thread and
		/// only the ListBox changes are marshalled to its Dispatcher.
		/// </summary>
		public void AddApps()
		{
			List<appInfo> results = GetApps();
			if (results != null)
			{
				lstBoxCustomApps.Dispatcher.BeginInvoke(delegate()
				{
					lstBoxCustomApps.Items.Clear();
					foreach (appInfo item in results)
					{
						lstBoxCustomApps.Items.Add(item);
					}
				});
			}
		}

		private void Touch_FrameReported(object sender, TouchFrameEventArgs e)
		{
			// Hit testing on the pivot returns only once the primary touch point reports Up, as
			// checked against every toggle.
			if (e.GetPrimaryTouchPoint(togglePhone).Action == TouchAction.Up && e.GetPrimaryTouchPoint(toggleBT).Action == TouchAction.Up && e.GetPrimaryTouchPoint(toggleWifi).Action == TouchAction.Up && e.GetPrimaryTouchPoint(toggleDataConnection).Action == TouchAction.Up && e.GetPrimaryTouchPoint(toggleBatterySavings).Action == TouchAction.Up)
			{
				_quickMenuPivot.IsHitTestVisible = true;
			}
		}

		/// <summary>
		/// While a toggle is being dragged, the pivot ignores hits so the swipe does not change
		/// pivot items.
		/// </summary>
		private void NoHitTest_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
		{
			_quickMenuPivot.IsHitTestVisible = false;
		}

		void ApplyRadioRequest(object obj)
		{
			// The argument is always the RadioRequest that SetRadioState passes to Thread.Start.
			RadioRequest request = obj as RadioRequest;
			interoperate.Instance.SetRadioState(request.Radio, request.Value, 0);
			// Runs off the UI thread, so re-enabling the pivot and toggles is dispatched back.
			Dispatcher.BeginInvoke(() => SetPivotEnabled(true, true));
		}

		/// <summary>
		/// Sets the passed radio on a worker thread; the pivot and toggles are locked until the
		/// worker thread finishes and ApplyRadioRequest unlocks them.
		/// </summary>
		private void SetRadioState(interoperate.radios radio, int value)
		{
			try
			{
				Monitor.Enter(lockObject);
				// Disabling the toggles here keeps another switch from starting a second request
				// before this one is applied.
				SetPivotEnabled(false, true);
				// The device's SetRadioState runs off the UI thread so the page keeps animating; the
				// unlock is marshalled back through the Dispatcher.
				Thread radioThread = new Thread(ApplyRadioRequest);
				RadioRequest request = new RadioRequest();
				request.Radio = radio;
				request.Value = value;
				radioThread.Start(request);
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}

		private void togglePhone_Click(object sender, RoutedEventArgs e)
		{
			SetRadioState(interoperate.radios.Phone, (togglePhone.IsChecked ?? false) ? 1 : 0);
			// SetLocale runs again so the switch caption shows the new On/Off state.
			SetLocale();
		}

		private void toggleBT_Click(object sender, RoutedEventArgs e)
		{
			// Bluetooth passes 3 for on, while the phone radio and Wi-Fi pass 1.
			SetRadioState(interoperate.radios.Bluetooth, (toggleBT.IsChecked ?? false) ? 3 : 0);
			SetLocale();
		}

		private void toggleWifi_Click(object sender, RoutedEventArgs e)
		{
			SetRadioState(interoperate.radios.WiFi, (toggleWifi.IsChecked ?? false) ? 1 : 0);
			SetLocale();
		}

		private void toggleBT_DoubleTap(object sender, GestureEventArgs e)
		{
			// A double tap opens the system Bluetooth settings and then leaves through
			// ExitApplication.
			ConnectionSettingsTask settingsTask = new ConnectionSettingsTask();
			settingsTask.ConnectionSettingsType = ConnectionSettingsType.Bluetooth;
			settingsTask.Show();
			ExitApplication();
		}

		private void togglePhone_DoubleTap(object sender, GestureEventArgs e)
		{
			ConnectionSettingsTask settingsTask = new ConnectionSettingsTask();
			settingsTask.ConnectionSettingsType = ConnectionSettingsType.Cellular;
			settingsTask.Show();
			ExitApplication();
		}

		private void toggleWifi_DoubleTap(object sender, GestureEventArgs e)
		{
			ConnectionSettingsTask settingsTask = new ConnectionSettingsTask();
			settingsTask.ConnectionSettingsType = ConnectionSettingsType.WiFi;
			settingsTask.Show();
			ExitApplication();
		}

		private void stkCalendar_Tap(object sender, GestureEventArgs e)
		{
			animateFade.Begin();
			interoperate.Instance.LaunchSessionByUri("/CalendarHost.xap");
			ExitApplication();
		}

		private void stkCalculator_Tap(object sender, GestureEventArgs e)
		{
			animateFade.Begin();
			interoperate.Instance.LaunchSessionByUri("/CalculatorHost.xap");
			ExitApplication();
		}

		/// <summary>
		/// Runs on its own thread, so the 2000 ms wait before ExitApplication does not stall the UI
		/// thread while animateFadeIn plays.
		/// </summary>
		private void LaunchSearch(object obj)
		{
			interoperate.Instance.LaunchSessionByUri("/UniFTU_SearchBox;component/Settings.xaml");
			Thread.Sleep(2000);
			ExitApplication();
		}

		private void SearchEvent()
		{
			SetPivotEnabled(false, false);
			animateFadeIn.Begin();

			Thread searchThread = new Thread(LaunchSearch);
			searchThread.Start();
		}


		private void imgSearch_Tap(object sender, GestureEventArgs e)
		{
			// The constructor sets the opacity to 0, so taps do nothing until the image is made
			// visible.
			if (imgSearch.Opacity > 0)
			{
				SearchEvent();
			}
		}


		// Run the asynchronous event

		void backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			AddApps();
		}

		#region Load
		private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
		{
			groupLabelFadeIn.Begin();
			animateSlideUp.Begin();
			animatePivotOpen.Begin();
			quickMenuFadeIn.Begin();

		}
		#endregion

		private void listBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

		}

		private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Pivot pivot = sender as Pivot;
			// The edit button is shown and usable only on the applications pivot item; leaving
			// that item also ends edit mode.
			if (pivot.SelectedItem == pivotItem2)
			{
				animateShowEditButton.Begin();
				btnEditAppList.IsEnabled = true;

			}
			else
			{
				animateHideEditButton.Begin();
				btnEditAppList.IsEnabled = false;
				if (IsEditingAppList())
				{
					SetIsEditingAppList(false);
				}
			}
		}

		private void listBox1_Tap(object sender, GestureEventArgs e)
		{
			appInfo item = lstBoxCustomApps.SelectedItem as appInfo;
			if (item != null)
			{
				if (item.appName == null)
				{
					// this item is the edit button, so unset previous selection and quit
					lstBoxCustomApps.SelectedIndex = -1;
					return;
				}
				// Outside edit mode a tap launches the app by its URI and exits; inside edit mode it
				// toggles the pin instead.
				if (!IsEditingAppList())
				{
					interoperate.Instance.LaunchSessionByUri(item.appUri);
					ExitApplication();
					return;
				}
				// Pinning stores the key with an empty string value; only the key's presence
				// matters to GetApps.
				if (IsolatedStorageSettings.ApplicationSettings.Contains("QuickMenu_" + item.appName))
				{
					IsolatedStorageSettings.ApplicationSettings.Remove("QuickMenu_" + item.appName);
				}
				else
				{
					IsolatedStorageSettings.ApplicationSettings.Add("QuickMenu_" + item.appName, "");
				}
				// Rebuilding the list re-sorts it, so a newly pinned app moves up and the Edit
				// entry appears or disappears as needed.
				AddApps();

			}
		}

		private bool IsEditingAppList()
		{
			return _editingAppList;
		}

		/// <summary>
		/// Keeps the flag and the edit-button animation in step; callers should use this instead of
		/// setting the field directly.
		/// </summary>
		private void SetIsEditingAppList(bool val)
		{
			_editingAppList = val;
			if (val)
			{
				animateEnableEditButton.Begin();
			}
			else
			{
				animateDisableEditButton.Begin();
			}
		}

		private void mnuEdit_Click(object sender, RoutedEventArgs e)
		{
			SetIsEditingAppList(true);
		}

		private void btnEditAppListOk_Click(object sender, RoutedEventArgs e)
		{
			SetIsEditingAppList(false);
		}

		private void toggleDataConnection_Click(object sender, RoutedEventArgs e)
		{
			// A failed data-connection change puts the switch back to the device's state.
			try
			{
				interoperate.Instance.SetDataEnabled((toggleDataConnection.IsChecked ?? false) ? 1 : 0);
			}
			catch (Exception)
			{
				// If the call throws, the switches are reloaded from the device, so this toggle
				// goes back to the real state.
				RefreshToggles();
			}
			SetLocale();
		}

		private void toggleBatterySavings_Click(object sender, RoutedEventArgs e)
		{
			// Uses the same pattern as the data switch: on failure, RefreshToggles restores the
			// device state.
			try
			{
				interoperate.Instance.SetBatterySavingsMode((toggleBatterySavings.IsChecked ?? false) ? 1 : 0);
			}
			catch (Exception)
			{
				RefreshToggles();
			}
			SetLocale();
		}

		public sealed class appInfo
		{
			/// <summary>
			/// Set when the app has a pin key; appInfo_Comparer uses it to sort pinned apps first.
			/// </summary>
			public bool selectedState;
			public string imgSource = string.Empty;
			public string appName = string.Empty;
			public string appUri = string.Empty;

			public override string ToString()
			{
				// The list shows this text for an item unless a template overrides it; the Edit
				// entry returns "Edit".
				return imgSource;
			}
		}

		public sealed class appInfo_Comparer : IComparer<appInfo>
		{
			/// <summary>
			/// Returns -1 when only x is pinned, 1 when only y is, otherwise the culture-aware
			/// comparison of imgSource; a null imgSource on x would throw.
			/// </summary>
			public int Compare(appInfo x, appInfo y)
			{
				if (x.selectedState && !y.selectedState)
				{
					return -1;
				}
				if (!x.selectedState && y.selectedState)
				{
					return 1;
				}
				return x.imgSource.CompareTo(y.imgSource);
			}
		}

		/// <summary>
		/// Carries the radio and its value in one object, because the thread start method takes a
		/// single argument.
		/// </summary>
		private sealed class RadioRequest
		{
			public interoperate.radios Radio;
			public int Value;
		}

	}
}
