// Stand-in for the phone's native radio and shell bridge: the device's states are held in memory,
// and each change and session launch is reported on standard output.
using System;

public sealed class interoperate
{
	public enum radios { Phone, WiFi, Bluetooth }

	int wifi = 1, phone = 1, bluetooth = 0, dataEnabled = 1, batterySavings = 0;

	public static interoperate Instance { get; private set; }

	public static void Initialize()
	{
		if (Instance == null)
		{
			Instance = new interoperate();
		}
	}

	// The radios are switched from worker threads: each call holds the device while it reads or
	// switches them.
	public void GetRadioStates(out int wifi, out int phone, out int bluetooth)
	{
		lock (this)
		{
			wifi = this.wifi;
			phone = this.phone;
			bluetooth = this.bluetooth;
		}
	}

	public void SetRadioState(radios radio, int value, int reserved)
	{
		lock (this)
		{
			if (radio == radios.Phone)
				phone = value;
			else if (radio == radios.WiFi)
				wifi = value;
			else
				bluetooth = value;
		}
		Console.WriteLine("Device: " + radio + " radio " + value);
	}

	public void GetDataEnabled(out int value) => value = dataEnabled;

	public void SetDataEnabled(int value)
	{
		dataEnabled = value;
		Console.WriteLine("Device: data connection " + value);
	}

	public void GetBatterySavingsMode(out int value) => value = batterySavings;

	public void SetBatterySavingsMode(int value)
	{
		batterySavings = value;
		Console.WriteLine("Device: battery saver " + value);
	}

	public void LaunchSessionByUri(string uri) => Console.WriteLine("Launched " + uri);
}
