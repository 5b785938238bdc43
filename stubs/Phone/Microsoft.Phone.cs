// Stand-in for the Windows Phone SDK and its toolkit: the page, pivot and toggle switch controls
// (Microsoft.Phone.Controls) and the connection settings task (Microsoft.Phone.Tasks).
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Microsoft.Phone.Controls
{
	public class PhoneApplicationPage : ContentControl
	{
		public List<object> Resources { get; } = new List<object>();
	}

	public class Pivot : Selector
	{
		public Pivot() => SelectedIndex = 0;
	}

	public class PivotItem : ContentControl
	{
		public object Header { get; set; }
	}

	public class ToggleSwitch : ButtonBase
	{
		public bool? IsChecked { get; set; } = false;
	}
}

namespace Microsoft.Phone.Tasks
{
	public enum ConnectionSettingsType { WiFi, Bluetooth, Cellular }

	public sealed class ConnectionSettingsTask
	{
		public ConnectionSettingsType ConnectionSettingsType { get; set; }

		// The phone's settings app is not here: the page it would open is reported on standard output.
		public void Show() => Console.WriteLine("Opened the " + ConnectionSettingsType + " settings page");
	}
}
