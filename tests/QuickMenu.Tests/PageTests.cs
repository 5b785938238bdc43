using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Xunit;

namespace QuickMenu.Tests
{
	// One class: the tests share the device stand-in, the settings, the database file and the console.
	public sealed class PageTests
	{
		QuickMenu page;
		TouchScreen screen;
		StringWriter console = new StringWriter();

		public PageTests()
		{
			// xUnit builds a new instance for each test, so console holds only what that test
			// printed.
			Console.SetOut(console);
			// Initialize creates the device only once per process, so radio, data and saver states
			// carry over from test to test. Tests that depend on them set them first.
			interoperate.Initialize();
		}

		void Open()
		{
			page = new QuickMenu();
			screen = new TouchScreen(page);
		}

		T Find<T>(string name)
		{
			return (T)page.FindName(name);
		}

		/// <summary>
		/// The page ends the app with an exception whose message is Exit. Assert.Throws matches
		/// only the exact Exception type, not a subclass.
		/// </summary>
		void Exits(string input)
		{
			Assert.Equal("Exit", Assert.Throws<Exception>(() => screen.Input(input)).Message);
		}

		/// <summary>
		/// The phone toggle being enabled again is taken as the sign that the worker thread has
		/// answered. The test fails after 5 seconds.
		/// </summary>
		void WaitForRadios()
		{
			Assert.True(SpinWait.SpinUntil(() => Find<ToggleSwitch>("togglePhone").IsEnabled, 5000));
		}

		// Applications A, B and C with images listed out of order, none pinned; the page is opened
		// once the list is filled.
		void OpenWithApplications()
		{
			File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Applications.xml"),
				"<Applications><Application Name='B' Uri='/b.xap' Image='B.png'/><Application Name='C' Uri='/c.xap' Image='C.png'/><Application Name='A' Uri='/a.xap' Image='A.png'/></Applications>");
			foreach (string name in new[] { "A", "B", "C" })
			{
				// Pins are settings keys QuickMenu_ plus the name, and they persist in the
				// settings file. Removing a key that is absent does no harm.
				IsolatedStorageSettings.ApplicationSettings.Remove("QuickMenu_" + name);
			}
			Open();
			Assert.True(SpinWait.SpinUntil(() => Items().Length == 3, 5000));
		}

		string[] Items()
		{
			// Items are compared by their ToString text, which the assertions expect to be each
			// row's image name.
			return Find<ListBox>("lstBoxCustomApps").Items.Select(item => item.ToString()).ToArray();
		}

		[Fact]
		public void OpeningShowsDeviceStatesHeadersAndMenu()
		{
			interoperate.Instance.SetRadioState(interoperate.radios.Phone, 1, 0);
			interoperate.Instance.SetRadioState(interoperate.radios.WiFi, 0, 0);
			// Bluetooth is given 3 yet expected to show On, while data 0 shows Off.
			interoperate.Instance.SetRadioState(interoperate.radios.Bluetooth, 3, 0);
			interoperate.Instance.SetDataEnabled(0);
			interoperate.Instance.SetBatterySavingsMode(1);
			Open();
			string picture = screen.Picture();
			Assert.Contains("togglePhone Content=On IsChecked=True", picture);
			Assert.Contains("toggleBT Content=On IsChecked=True", picture);
			Assert.Contains("toggleWifi Content=Off IsChecked=False", picture);
			Assert.Contains("toggleDataConnection Content=Off IsChecked=False", picture);
			Assert.Contains("toggleBatterySavings Content=On IsChecked=True", picture);
			Assert.Contains("pivotItem1 Header=Settings", picture);
			Assert.Contains("pivotItem2 Header=Applications", picture);
			Assert.Equal(1, Find<Grid>("quickMenu").Opacity);
			Assert.Equal(1, Find<Image>("imgSearch").Opacity);
		}

		[Fact]
		public void RadioTogglesSwitchTheDeviceOnceItAnswered()
		{
			interoperate.Instance.SetRadioState(interoperate.radios.Phone, 1, 0);
			interoperate.Instance.SetRadioState(interoperate.radios.WiFi, 1, 0);
			interoperate.Instance.SetRadioState(interoperate.radios.Bluetooth, 0, 0);
			Open();
			// Holding the device keeps it from answering.
			lock (interoperate.Instance)
			{
				screen.Input("tap toggleBT");
				Assert.False(Find<ToggleSwitch>("toggleWifi").IsEnabled);
				screen.Input("tap togglePhone");
				Assert.Equal(true, Find<ToggleSwitch>("togglePhone").IsChecked);
			}
			WaitForRadios();
			screen.Input("tap togglePhone");
			WaitForRadios();
			screen.Input("tap toggleWifi");
			WaitForRadios();
			interoperate.Instance.GetRadioStates(out int wifi, out int phone, out int bluetooth);
			// Bluetooth switched on is expected as 3, not 1. Phone and Wi-Fi, each tapped once
			// from 1, give 0.
			Assert.Equal((0, 0, 3), (wifi, phone, bluetooth));
			Assert.Contains("toggleBT Content=On", screen.Picture());
			Assert.Contains("togglePhone Content=Off", screen.Picture());
		}

		[Fact]
		public void DataAndSaverTogglesSetTheDevice()
		{
			interoperate.Instance.SetDataEnabled(1);
			interoperate.Instance.SetBatterySavingsMode(0);
			Open();
			// No wait here: the data and saver states are expected to change before Input returns.
			screen.Input("tap toggleDataConnection");
			screen.Input("tap toggleBatterySavings");
			interoperate.Instance.GetDataEnabled(out int data);
			interoperate.Instance.GetBatterySavingsMode(out int saver);
			Assert.Equal((0, 1), (data, saver));
			Assert.Contains("toggleDataConnection Content=Off", screen.Picture());
			Assert.Contains("toggleBatterySavings Content=On", screen.Picture());
		}

		[Theory]
		[InlineData("doubletap togglePhone", "Opened the Cellular settings page")]
		[InlineData("doubletap toggleBT", "Opened the Bluetooth settings page")]
		[InlineData("doubletap toggleWifi", "Opened the WiFi settings page")]
		[InlineData("tap stkCalendar", "Launched /CalendarHost.xap")]
		[InlineData("tap stkCalculator", "Launched /CalculatorHost.xap")]
		public void SettingsPagesAndLaunchersExitTheApp(string input, string shown)
		{
			// Each of these inputs is expected to end the app after printing the settings page or
			// the launched Uri.
			Open();
			Exits(input);
			Assert.Contains(shown, console.ToString());
		}

		[Fact]
		public void HiddenSearchImageIgnoresTaps()
		{
			Open();
			// An image with Opacity 0 is expected to ignore taps: nothing is launched and the
			// pivot's opacity stays 1.
			Find<Image>("imgSearch").Opacity = 0;
			screen.Input("tap imgSearch");
			Assert.Equal(1, Find<Pivot>("_quickMenuPivot").Opacity);
			Assert.DoesNotContain("Launched", console.ToString());
		}

		[Fact]
		public void SearchLaunchesItsSessionAndEndsTheApp()
		{
			// Runs in its own process because the host's handler calls Environment.Exit, which
			// would end the test run. Closing input ends the host's loop in any case, so the
			// last-line check is what shows the exit came from the tap.
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "PhoneHost.dll");
			start.WorkingDirectory = AppContext.BaseDirectory;
			start.RedirectStandardInput = true;
			start.RedirectStandardOutput = true;
			using (Process host = Process.Start(start))
			{
				host.StandardInput.WriteLine("tap imgSearch");
				host.StandardInput.Close();
				string output = host.StandardOutput.ReadToEnd();
				Assert.True(host.WaitForExit(30000));
				Assert.Equal(0, host.ExitCode);
				Assert.Contains("Launched /UniFTU_SearchBox;component/Settings.xaml", output);
				Assert.EndsWith("The app exited." + Environment.NewLine, output);
			}
		}

		[Fact]
		public void ListShowsDatabaseRowsPinnedFirst()
		{
			OpenWithApplications();
			Assert.Equal(new[] { "A.png", "B.png", "C.png" }, Items());
			IsolatedStorageSettings.ApplicationSettings.Add("QuickMenu_C", "");
			Open();
			// Pinning C puts it first and adds an Edit item, giving 4 items.
			Assert.True(SpinWait.SpinUntil(() => Items().Length == 4, 5000));
			Assert.Equal(new[] { "C.png", "A.png", "B.png", "Edit" }, Items());
			IsolatedStorageSettings.ApplicationSettings.Remove("QuickMenu_C");
		}

		[Fact]
		public void MissingDatabaseLeavesListEmpty()
		{
			// File.Delete does not throw when the file is already gone. With no item count to wait
			// for, a fixed sleep gives the loader time.
			File.Delete(Path.Combine(AppContext.BaseDirectory, "Applications.xml"));
			Open();
			Thread.Sleep(500);
			Assert.Empty(Items());
			screen.Input("swipe 1");
			Assert.Equal(1, Find<Button>("btnEditAppList").Opacity);
		}

		[Fact]
		public void TappedApplicationLaunchesByItsUri()
		{
			OpenWithApplications();
			// Index 1 of the sorted list is B, so /b.xap.
			Exits("tap lstBoxCustomApps 1");
			Assert.Contains("Launched /b.xap", console.ToString());
		}

		[Fact]
		public void EditModePinsAndUnpinsUntilOkOrPageTurn()
		{
			OpenWithApplications();
			screen.Input("swipe 1");
			Assert.Equal(1, Find<Button>("btnEditAppList").Opacity);
			screen.Input("tap btnEditAppList");
			// In edit mode a tap pins instead of launching: index 2 is C, which then moves to
			// index 0, so the next tap on 0 unpins it.
			screen.Input("tap lstBoxCustomApps 2");
			Assert.True(IsolatedStorageSettings.ApplicationSettings.Contains("QuickMenu_C"));
			Assert.Equal(new[] { "C.png", "A.png", "B.png", "Edit" }, Items());
			screen.Input("tap lstBoxCustomApps 0");
			Assert.False(IsolatedStorageSettings.ApplicationSettings.Contains("QuickMenu_C"));
			Assert.Equal(new[] { "A.png", "B.png", "C.png" }, Items());
			screen.Input("tap btnEditAppListOk");
			Assert.Equal(0, Find<Button>("btnEditAppListOk").Opacity);
			// After OK, index 0 (A) launches. Turning the page at 945 also leaves edit mode, so
			// the launch at 948 makes two launches of /a.xap.
			Exits("tap lstBoxCustomApps 0");
			screen.Input("tap btnEditAppList");
			screen.Input("swipe 0");
			Assert.Equal(0, Find<Button>("btnEditAppList").Opacity);
			screen.Input("swipe 1");
			Exits("tap lstBoxCustomApps 0");
			Assert.Equal(2, console.ToString().Split("Launched /a.xap").Length - 1);
		}

		[Fact]
		public void DragOnToggleHoldsPivotUntilLift()
		{
			Open();
			// A drag that starts on a toggle is expected to make the pivot ignore swipes until the
			// lift reports TouchAction.Up.
			screen.Input("drag togglePhone");
			screen.Input("swipe 1");
			Assert.Equal(0, Find<Pivot>("_quickMenuPivot").SelectedIndex);
			screen.Input("lift");
			screen.Input("swipe 1");
			Assert.Equal(1, Find<Pivot>("_quickMenuPivot").SelectedIndex);
		}
	}
}
