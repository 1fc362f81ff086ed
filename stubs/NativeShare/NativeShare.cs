// Stand-in for the NativeShare plugin (a plain stand-in for the OS share sheet: it prints what would be shared).
using System;

public class NativeShare
{
	/// <summary>The file path of the last share, or null.</summary>
	public static string LastShare { get; private set; }

	public void Share(string body, string filePath, string url, string subject, string mimeType = "image/png", bool chooser = false, string chooserText = "")
	{
		Console.WriteLine("Share: " + body + " " + filePath + " " + url + " " + subject);
		LastShare = filePath;
	}

	/// <summary>Forgets the last share (tests call it between tests).</summary>
	public static void Reset()
	{
		LastShare = null;
	}
}
