// Stand-in for the device plug-in that opens the OS settings page of this app: prints that it opened.
using System;

public static class ApplicationSettinsPlugin
{
	public static void OpenApplicationSetting()
	{
		Console.WriteLine("[device] open application settings");
	}
}
