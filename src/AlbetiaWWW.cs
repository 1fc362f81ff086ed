/*
 * Downloads one URL with Unity's WWW inside a coroutine run on CMSApplication. The result is
 * exposed as text, bytes, Base64, parsed JSON, a texture image or a serializable snapshot. Getters
 * check IsDone and IsValid first and return empty values instead of throwing while the request is
 * still running or has failed. Callers poll IsDone or Progress, and Retry and Dispose reuse or
 * release the underlying WWW object. A static connection test pings a fixed address and reports
 * failure through AlbetiaMessageNotification.
 */
using UnityEngine;
using System.Collections;
using BestHTTP;
using System;

namespace Albetia
{
    [Serializable]
    [Obsolete("Module Replaced. Use AlbetiaHTTPManager.Instance.Request")]
    public class AlbetiaWWW
    {
        private UnityEngine.WWW fetcher;
        private FetchType type;

        private AlbetiaURL originalUrl;
        private float progress = 0;

        private AlbetiaImage imgCached = null;

        public AlbetiaWWW(AlbetiaURL url, FetchType type)
        {
            try
            {
                this.Dispose();
                this.type = type;
                originalUrl = url;

                // StartCoroutine runs GetWWWRoutine up to its first yield at once, so fetcher is
                // already assigned when the constructor returns.
                CMSApplication.Instance.StartCoroutine(GetWWWRoutine());
            }
            catch (UnityException e)
            {
                fetcher = null;
            }
        }

        /// <summary>
        /// A single shared zero-length array is returned while there is nothing to read, so callers
        /// get no null before completion.
        /// </summary>
        private static byte[] emptyBytes = new byte[0];

        private IEnumerator GetWWWRoutine()
        {
            fetcher = new WWW(originalUrl.Url);
            // Copies WWW progress into the field every frame. The loop also stops if Dispose
            // clears fetcher, and progress is then forced to 1.
            while (fetcher != null && !fetcher.isDone)
            {
                progress = fetcher.progress;
                yield return null;
            }

            progress = 1.0f;
        }

        /// <summary>
        /// Disposes the current request and starts a fresh one for the same URL.
        /// </summary>
        public void Retry()
        {
            Dispose();
            
            CMSApplication.Instance.StartCoroutine(GetWWWRoutine());
        }

        public bool IsDone
        {
            get
            {
                // A missing or failed fetcher reports done, so polling loops end instead of
                // waiting forever.
                if (!IsValid)
                {
                    return true;
                }

                try
                {
                    return fetcher.isDone;
                }
                catch (UnityException e)
                {

                }

                return true;
            }
        }

        /// <summary>
        /// Valid means a request exists and Unity reported no error text. This stays true while the
        /// download is still running.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return fetcher != null && string.IsNullOrEmpty(fetcher.error);
            }
        }

        public string Data
        {
            get
            {
                if (!IsDone || !IsValid)
                {
                    return string.Empty;
                }

                try
                {
                    return fetcher.text;
                }
                catch (UnityException e)
                {

                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Null means there is no request or it has not finished, which differs from an
        /// empty-string error.
        /// </summary>
        public string Error
        {
            get
            {
                if (fetcher == null)
                {
                    return null;
                }

                if (!IsDone)
                {
                    return null;
                }

                try
                {
                    return fetcher.error;
                }
                catch (UnityException e)
                {

                }
                return string.Empty;
            }
        }

        public byte[] Bytes
        {
            get
            {
                if (fetcher == null)
                {
                    return emptyBytes;
                }

                if (!IsDone)
                {
                    return emptyBytes;
                }

                try
                {
                    return fetcher.bytes;
                }
                catch (UnityException e)
                {

                }
                return null;
            }
        }

        /// <summary>
        /// Base64 of Bytes; empty while the download is still running.
        /// </summary>
        public string Bytes64
        {
            get
            {
                if (!IsDone)
                {
                    return string.Empty;
                }

                try
                {
                    return Convert.ToBase64String(Bytes);
                }
                catch (UnityException e)
                {

                }
                return string.Empty;
            }
        }

        public SimpleJSON.JSONNode JSON
        {
            get
            {
                if (!IsDone)
                {
                    return null;
                }

                try
                {
                    return SimpleJSON.JSON.Parse(Data);
                }
                catch (Exception e)
                {

                }
                return null;
            }
        }

        public void Dispose()
        {
            if (fetcher == null)
            {
				return;
            }

            try
            {
                fetcher.Dispose();
            }
            catch (UnityException e)
            {

            }

            fetcher = null;
        }

        /// <summary>
        /// The first built image is cached and reused. Failures return a fresh, empty AlbetiaImage
        /// each time.
        /// </summary>
        public AlbetiaImage Image
        {
            get
            {
                if (!IsDone || !IsValid)
                {
                    return new AlbetiaImage();
                }

                try
                {
                    if (imgCached == null)
                    {
                        imgCached = new AlbetiaImage();
                        imgCached.Bytes = Bytes;
                        imgCached.ConstructTexture();
                    }

                    return imgCached;
                }

                catch (UnityException e)
                {

                }
                return new AlbetiaImage();
            }
        }

        /// <summary>
        /// Scales progress from Unity's 0–1 range to 0–100, so 0.35 becomes 35.
        /// </summary>
        public float LoadedPercentage
        {
            get
            {
                return progress * 100.0f;
            }
        }

        /// <summary>
        /// Before completion, an empty snapshot holding sentinel values is returned instead of one
        /// with partial data.
        /// </summary>
        public AlbetiaWWWData SavedData
        {
            get
            {
                if (!IsDone)
                {
                    return new AlbetiaWWWData();
                }

                return new AlbetiaWWWData(this, type);
            }
        }

        public AlbetiaURL URL
        {
            get
            {
                return originalUrl;
            }
        }

        public float Progress
        {
            get
            {
                return progress;
            }
        }

        /// <summary>
        /// Compares URLs by their MurmurHash2 values through AlbetiaURL.Compare.
        /// </summary>
        public bool Match(AlbetiaURL url)
        {
            return originalUrl.Compare(url);
        }

        public delegate void OnComplete();

        [Obsolete("Method Replaced. Use AlbetiaHTTPManager.Instance.TestConnection")]
        public static void ConnectionTest(OnComplete complete, float timeout = 5.0f)
        {
            // Without a callback, the ping is never started.
            if (complete == null)
            {
                return;
            }

            CMSApplication.Instance.StartCoroutine(CheckConnection(complete, timeout));
        }

        [Obsolete("Method Replaced. Use AlbetiaHTTPManager.Instance.TestConnection")]
        private static IEnumerator CheckConnection(OnComplete complete, float timeout)
        {
            Ping googlePing = new Ping("74.125.224.72");
            float time = 0.0f;

            // Waits until the ping finishes or the summed frame times exceed timeout seconds,
            // whichever comes first.
            while (!googlePing.isDone && time <= timeout)
            {
                yield return null;
                time += Time.deltaTime;
            }

            // any measured ping time counts as a connection
            if (googlePing.time >= 1)
            {
                complete();
            }
            else
            {
                // On failure only a notification is sent; complete is not called, so the caller's
                // continuation does not run.
                AlbetiaMessageNotification.Instance.SendNotification(AlbetiaMessageNotification.NotificationType.ERROR,
                    AlbetiaMessageNotification.NotificationCategory.CONNECTION,
                    "Internet connection not detected. Please check your wifi and mobile data settings and retry.");
            }
        }

        /// <summary>
        /// Decides what AlbetiaWWWData keeps: TEXT stores the body text and RAW stores the bytes.
        /// </summary>
        public enum FetchType
        {
            TEXT,
            RAW
        }
    }
}
