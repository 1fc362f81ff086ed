// Stand-in for the ScreenshotManager gallery plugin (a plain stand-in: the gallery is a folder per album under persistentDataPath).
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

public static class ScreenshotManager
{
	/// <summary>
	/// On the next frame (the caller captures the screen right after this call), copies
	/// persistentDataPath/fileName, if it exists, to
	/// persistentDataPath/albumName/(fileName without extension).fileType.
	/// </summary>
	public static void SaveScreenshot(string fileName, string albumName = "MyScreenshots", string fileType = "jpg")
	{
		string root = Application.persistentDataPath;
		string source = Path.Combine(root, fileName);
		string album = Path.Combine(root, albumName);
		string target = Path.Combine(album, Path.GetFileNameWithoutExtension(fileName) + "." + fileType);

		Engine.Post(() =>
		{
			if (File.Exists(source))
			{
				Directory.CreateDirectory(album);
				File.Copy(source, target, true);
			}
		});
	}
}
