/*
 * Stores the text or bytes, the error and the URL of a finished AlbetiaWWW in serializable fields.
 * Missing text and error are replaced with the NULL_DATA sentinel so the values survive Unity
 * serialization. The image built from the bytes is cached but not serialized, so it is rebuilt on
 * first access after loading.
 */
using System;
using UnityEngine;

namespace Albetia
{
    /// <summary>
    /// A serializable snapshot of a finished AlbetiaWWW. The NULL_DATA sentinel stands in for
    /// absent text or error.
    /// </summary>
    [Serializable]
    [Obsolete("Module Replaced. Use AlbetiaHTTPManager.Instance.Request")]
    public class AlbetiaWWWData
    {
        private const string NULL_DATA = "NO DATA";

        [SerializeField]
        private string text;
        [SerializeField]
        private string error;
        [SerializeField]
        private byte[] bytes;

        [SerializeField]
        private AlbetiaURL url;

        [NonSerialized]
        private AlbetiaImage imgCons = null;

        /// <summary>
        /// Empty snapshot: every field holds the sentinel or null, so IsValid returns false.
        /// </summary>
        public AlbetiaWWWData()
        {
            text = NULL_DATA;
            error = NULL_DATA;
            bytes = null;
        }

        public AlbetiaWWWData(AlbetiaWWW wwwObject, AlbetiaWWW.FetchType type)
        {
            Rewrite(wwwObject, type);
        }

        /// <summary>
        /// If the request is null or not yet done, all fields stay unchanged. Otherwise only the
        /// field matching type is filled, and the other stays at its sentinel or null.
        /// </summary>
        public void Rewrite(AlbetiaWWW wwwObject, AlbetiaWWW.FetchType type)
        {
            if (wwwObject != null && wwwObject.IsDone)
            {
                error = wwwObject.Error;
                text = NULL_DATA;
                bytes = null;

                if (type == AlbetiaWWW.FetchType.RAW)
                {
                    bytes = wwwObject.Bytes;
                }

                if (type == AlbetiaWWW.FetchType.TEXT)
                {
                    text = wwwObject.Data;
                }

                if (string.IsNullOrEmpty(error))
                {
                    error = NULL_DATA;
                }

                if (string.IsNullOrEmpty(text))
                {
                    text = NULL_DATA;
                }

                if (bytes == null)
                {
                    bytes = null;
                }

                url = wwwObject.URL;
            }
        }

        /// <summary>
        /// A real error makes the snapshot invalid. Otherwise it is valid when text, error or bytes
        /// holds anything beyond the sentinel. For example, a TEXT fetch with body "{}" and no
        /// error gives text "{}" and error NULL_DATA, and this returns true.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (!string.IsNullOrEmpty(error) && error != NULL_DATA)
                {
                    return false;
                }

                return text != NULL_DATA || error != NULL_DATA || bytes != null;
            }
        }

        public string Data
        {
            get
            {
                return text;
            }
        }

        public string Error
        {
            get
            {
                return error;
            }
        }

        public byte[] Bytes
        {
            get
            {
                return bytes;
            }
        }

        public byte[] Bytes64
        {
            get
            {
                return bytes;
            }
        }

        /// <summary>
        /// Parses Data on every call without caching the result; any exception during parsing
        /// yields null.
        /// </summary>
        public SimpleJSON.JSONNode JSON
        {
            get
            {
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

        /// <summary>
        /// Builds the texture from Bytes on first access and caches it. If building throws, a fresh
        /// empty AlbetiaImage is returned.
        /// </summary>
        public AlbetiaImage Image
        {
            get
            {
                try
                {
                    if (imgCons == null)
                    {
                        imgCons = new AlbetiaImage();
                        imgCons.Bytes = Bytes;
                        imgCons.ConstructTexture();
                    }

                    return imgCons;
                }
                catch (Exception e)
                {

                }
                return new AlbetiaImage();
            }
        }

        public AlbetiaURL URL
        {
            get
            {
                return url;
            }
        }

        public override string ToString()
        {
            return "NULL";
        }
    }
}
