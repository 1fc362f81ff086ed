using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Represents the inset in four edges. Refer to <a href="https://developer.apple.com/documentation/uikit/uiedgeinsets?language=objc">UIEdgeInsets</a> for more information.
/// </summary>
/// <seealso cref="UniWebView.SetShowToolbar(bool, bool, bool, bool)"/>
[System.Serializable]
public class UniWebViewEdgeInsets
{
    /// <summary>
    /// The top edge inset.
    /// </summary>
    public int top;

    /// <summary>
    /// The left edge inset.
    /// </summary>
    public int left;

    /// <summary>
    /// The bottom edge inset.
    /// </summary>
    public int bottom;

    /// <summary>
    /// The right edge inset.
    /// </summary>
    public int right;

    /// <summary>
    /// Initializes a new edge inset with the values specified.
    /// On the platform of Android and Unity editor, the offsets are all based on pixel.
    /// </summary>
    /// <param name="aTop">The top edge inset.</param>
    /// <param name="aLeft">The left edge inset.</param>
    /// <param name="aBottom">The bottom edge inset.</param>
    /// <param name="aRight">The right edge inset.</param>
    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }

    /// <summary>
    /// Insets equal under Equals always hash alike. Different insets with the same sum share a
    /// hash, e.g. (1,0,0,0) and (0,1,0,0).
    /// </summary>
    public override int GetHashCode()
    {
        return (top + left + bottom + right).GetHashCode();
    }

    public override bool Equals(object obj)
    {
        // Requires the exact same type, so a subclass instance is never equal to a base instance.
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        UniWebViewEdgeInsets inset = (UniWebViewEdgeInsets)obj;

        return
            top == inset.top &&
            left == inset.left &&
            bottom == inset.bottom &&
            right == inset.right;
    }

    public static bool operator ==(UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2)
    {
        // Two nulls are equal, and a null and an inset are not.
        return object.Equals(inset1, inset2);
    }

    public static bool operator !=(UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2)
    {
        return !object.Equals(inset1, inset2);
    }
}

/// <summary>
/// Represent a message in <see cref="UniWebView"/> can be passed through URL scheme.
/// </summary>
public struct UniWebViewMessage
{
    /// <summary>
    /// The raw URL message for this <see cref="UniWebViewMessage"/>.
    /// </summary>
    public string rawMessage { get; private set; }

    /// <summary>
    /// The scheme of this message.
    /// </summary>
    public string scheme { get; private set; }

    /// <summary>
    /// The path part of this message. 
    /// </summary>
    public string path { get; private set; }

    /// <summary>
    /// The arguments sent with this message.
    /// </summary>
    public Dictionary<string, string> args { get; private set; }

    /// <summary>
    /// Initialize a new message with original raw message.
    /// The message should be a valid URL.
    /// </summary>
    /// <param name="rawMessage">The URL string as the raw message.</param>
    public UniWebViewMessage(string rawMessage) : this()
    {
        // rawMessage must not be null, since Split is called on it.
        this.rawMessage = rawMessage;
        string[] strArr = rawMessage.Split(new string[]{"://"}, 2, System.StringSplitOptions.None); 

        // Without "://", scheme, path and args stay null.
        if (strArr.Length < 2)
        {
            Debug.LogError("Bad url scheme. Can not be parsed to UniWebViewMessage: " + rawMessage);
            return ;
        }

        scheme = strArr[0];
        var pureUrlString = "";

        for (int i = 1; i < strArr.Length; i++) {
            pureUrlString += strArr[i];
        }

        // Only the text between the first and second '?' is read as the query.
        var pathAndQueryString = pureUrlString.Split('?');
        
        path = pathAndQueryString[0].TrimEnd('/');
        this.args = new Dictionary<string, string>();
        
        if (pathAndQueryString.Length > 1)
        {
            var queries = pathAndQueryString[1].Split('&');
            foreach (var str in queries)
            {
                // Pairs without '=' are dropped. "k=b=c" stores "b". Repeated keys keep the last
                // value. Values are unescaped, keys are not.
                var kvp = str.Split('=');
                if (kvp.Length > 1)
                {
                    this.args[kvp[0]] = WWW.UnEscapeURL(kvp[1]);
                }
            }
        }
    }
}
