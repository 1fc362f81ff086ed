using UnityEngine;

public class FrameRateLimiter : MonoBehaviour
{
    /// <summary>
    /// Unity treats 0 or below as no limit, so the default 0 leaves the platform default frame rate
    /// in place.
    /// </summary>
    public int framerate = 0;

    // Use this for initialization
    private void Start()
    {
        // This is applied once in Start; changing the field later has no effect.
        Application.targetFrameRate = framerate;
    }
}
