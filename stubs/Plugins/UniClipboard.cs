// Stand-in for the UniClipboard plug-in: text put on the device clipboard is printed.
using System;

public static class UniClipboard
{
	public static void SetText(string str)
	{
		Console.WriteLine("[clipboard] " + str);
	}
}
