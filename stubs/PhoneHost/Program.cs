// The start, doing the phone's part: it navigates to the page and shows it, then turns each typed
// line into touch input on it and shows it again, until the app exits.
using System;
using System.Threading;
using Microsoft.Phone.Controls;

// The page exits the app by leaving its Exit exception unhandled, from a worker thread too.
AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
{
	if (e.ExceptionObject is Exception { Message: "Exit" })
	{
		Console.WriteLine("The app exited.");
		Environment.Exit(0);
	}
};
TouchScreen screen = new TouchScreen(new QuickMenu.QuickMenu());
for (string line = string.Empty; line != null; line = Console.ReadLine())
{
	try
	{
		screen.Input(line);
	}
	catch (Exception error) when (error.Message != "Exit")
	{
		Console.WriteLine(error.Message);
	}
	// The page's worker threads get a moment to answer before the page is shown.
	Thread.Sleep(100);
	Console.WriteLine(screen.Picture());
}
