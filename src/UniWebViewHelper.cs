using UnityEngine;

/// <summary>
/// A collection of utilities methods for <see cref="UniWebView"/>.
/// </summary>
public class UniWebViewHelper
{
    /// <summary>
    /// On android, Screen.height == the accurate Height of the Content_View, so no iOS's logic needed
    /// </summary>
    /// <value>The Height Of Screen.</value>
    public static int screenHeight
    {
        // Taken straight from Screen on Android.
        get
        {
            return Screen.height;
        }
    }

    /// <summary>
    /// On android, Screen.Width == the accurate Width of the Content_View, so no iOS's logic needed
    /// </summary>
    /// <value>The Width Of Screen.</value>
    public static int screenWidth
    {
        get
        {
            return Screen.width;
        }
    }

    /// <summary>
    /// Fixed at 1, so pixel and point sizes are treated as equal.
    /// </summary>
    public static int screenScale
    {
        get
        {
            return 1;
        }
    }

    public static string streamingAssetURLForPath(string path)
    {
        return "file:///android_asset/" + path;
    }
}
