/*
 * Static helpers that build API and asset URLs from the configured base address, map type names to
 * and from the API enums, classify asset URLs by file extension, and write text and downloaded
 * movie bytes under the app's persistent data folder. Each URL builder reads
 * CMSApplication.Instance.baseApiURL when it is called, so that value must be set before any URL
 * is built. The three name dictionaries are filled once, keyed by the enum names, and are only
 * read afterward.
 */
using System.Collections.Generic;
using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Albetia
{
    public class AlbetiaAPIHelper
    {
        public AlbetiaAPIHelper()
        {
        }

        public static AlbetiaURL GetAPIURL(APIEndpointType type, int databaseID)
        {
            if (type == APIEndpointType.Undefined)
            {
                return new AlbetiaURL(APIEndpointType.Undefined.ToString());
            }

            return new AlbetiaURL(CMSApplication.Instance.baseApiURL + "/api/" + type.ToString() + "/" + databaseID);
        }

        /// <summary>
        /// One fixed instance is returned to every caller of GetPingUrl, so its cached hash is
        /// computed only once.
        /// </summary>
        private static AlbetiaURL _PING = new AlbetiaURL("http://www.google.com");
        public static AlbetiaURL GetPingUrl()
        {
            return _PING;
        }

        /// <summary>
        /// Same as the ID overload, but the URL ends with the trailing slash and has no ID, which
        /// gives the collection path for the endpoint.
        /// </summary>
        public static AlbetiaURL GetAPIURL(APIEndpointType type)
        {
            if (type == APIEndpointType.Undefined)
            {
                return new AlbetiaURL(APIEndpointType.Undefined.ToString());
            }

            return new AlbetiaURL(CMSApplication.Instance.baseApiURL + "/api/" + type.ToString() + "/");
        }

        /// <summary>
        /// assetPath is appended after a single slash, so a path that already starts with "/"
        /// produces a double slash.
        /// </summary>
        public static AlbetiaURL GetAssetURL(string assetPath)
        {
            return new AlbetiaURL(CMSApplication.Instance.baseApiURL + "/" + assetPath);
        }

        /// <summary>
        /// Overwrites log.txt in the persistent data folder, writing one line per list entry.
        /// </summary>
        public static void SaveTextFile(List<string> lines)
        {
            File.WriteAllLines(Application.persistentDataPath + "/log.txt", lines.ToArray());
        }

        public static void SaveTextFile(string data, string path)
        {
            File.WriteAllText(path, data);
        }

        public static string GetAutobuildPath()
        {
            return Application.persistentDataPath + "/autobuild.json";
        }

        /// <summary>
        /// For ("intro", "mp4") this returns persistentDataPath + "/intro.mp4"; the extension is
        /// passed without its dot.
        /// </summary>
        public static string GetMovieLocalPath(string movieName, string movieExtn)
        {
            StringBuilder b = new StringBuilder();
            b.Append(Application.persistentDataPath).Append("/").Append(movieName).Append(".").Append(movieExtn);
            return b.ToString();
        }

        /// <summary>
        /// Writes the bytes only when no file exists at the path, so an earlier download is kept.
        /// The path is returned even when the write threw a UnityException, so callers cannot tell
        /// from the result whether the file exists.
        /// </summary>
        public static string SaveMovieLocalPath(byte[] bytes, string movieName, string movieExtn)
        {
            string _PATH = GetMovieLocalPath(movieName, movieExtn);

            try
            {
                if (!File.Exists(_PATH))
                {
                    AlbetiaSerializer.SaveBytes(_PATH, bytes);
                }
            }
            catch (UnityException e)
            {

            }

            return _PATH;
        }

        /// <summary>
        /// Like SaveMovieLocalPath, but it always writes and replaces any existing file at the
        /// path.
        /// </summary>
        public static string SaveMovieLocalPathForced(byte[] bytes, string movieName, string movieExtn)
        {
            string _PATH = GetMovieLocalPath(movieName, movieExtn);

            try
            {
                AlbetiaSerializer.SaveBytes(_PATH, bytes);
            }
            catch (UnityException e)
            {

            }

            return _PATH;
        }

        public static int GetDatabaseID(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return 0;
            }

            string[] numSplits = Regex.Split(url, @"\D+");

            if (numSplits == null || numSplits.Length == 0)
            {
                return 0;
            }

            int val = 0;
            int.TryParse(numSplits[numSplits.Length - 1], out val);
            return val;
        }

        /// <summary>
        /// Lookup tables keyed by each enum member's exact name. Only the listed members can be
        /// found, and keys are case-sensitive, so "scene" does not match Scene.
        /// </summary>
        private static Dictionary<string, APIEndpointType> endPoints = new Dictionary<string, APIEndpointType>()
        {
            {APIEndpointType.ARContent.ToString(), APIEndpointType.ARContent },
            {APIEndpointType.Trigger.ToString(), APIEndpointType.Trigger },
            {APIEndpointType.File.ToString(), APIEndpointType.File },
            {APIEndpointType.Application.ToString(), APIEndpointType.Application },
            {APIEndpointType.Scene.ToString(), APIEndpointType.Scene }
        };

        private static Dictionary<string, APIObjectType> objPoints = new Dictionary<string, APIObjectType>()
        {
            {APIObjectType.Object2D.ToString(), APIObjectType.Object2D },
            {APIObjectType.Object3D.ToString(), APIObjectType.Object3D },
            {APIObjectType.YouTubeVideo.ToString(), APIObjectType.YouTubeVideo },
            {APIObjectType.Beacon.ToString(), APIObjectType.Beacon },
            {APIObjectType.GeoLocation.ToString(), APIObjectType.GeoLocation },
            {APIObjectType.ImageMarker.ToString(), APIObjectType.ImageMarker },
            {APIObjectType.Scene.ToString(), APIObjectType.Scene },
            {APIObjectType.File.ToString(), APIObjectType.File },
            {APIObjectType.ObjectButton.ToString(), APIObjectType.ObjectButton },
            {APIObjectType.ObjectVideo.ToString(), APIObjectType.ObjectVideo },
            {APIObjectType.ObjectAudio.ToString(), APIObjectType.ObjectAudio },
            {APIObjectType.CylinderMarker.ToString(), APIObjectType.CylinderMarker }
        };

        private static Dictionary<string, APINodeType> nodePoints = new Dictionary<string, APINodeType>()
        {
            {APINodeType.Static.ToString(), APINodeType.Static },
            {APINodeType.Dynamic.ToString(), APINodeType.Dynamic }
        };

        /// <summary>
        /// Unknown names return Undefined; a null name makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public static APIEndpointType GetEndpointType(string type)
        {
            if (endPoints.ContainsKey(type))
            {
                return endPoints[type];
            }

            return APIEndpointType.Undefined;
        }

        public static APIObjectType GetObjectType(string type)
        {
            if (objPoints.ContainsKey(type))
            {
                return objPoints[type];
            }

            return APIObjectType.Undefined;
        }

        public static APINodeType GetNodeType(string type)
        {
            if (nodePoints.ContainsKey(type))
            {
                return nodePoints[type];
            }

            return APINodeType.Undefined;
        }

        /// <summary>
        /// For the members listed in the tables, these three overloads reverse the lookups above by
        /// returning the enum name.
        /// </summary>
        public static string GetType(APIObjectType type)
        {
            return type.ToString();
        }

        public static string GetType(APIEndpointType type)
        {
            return type.ToString();
        }

        public static string GetType(APINodeType type)
        {
            return type.ToString();
        }

        public static APIAssetType GetAssetType(AlbetiaURL url)
        {
            return GetAssetType(url.Url);
        }

        /// <summary>
        /// Only all-lowercase or all-uppercase extensions match, so "clip.Mp4" is Undefined. Both
        /// .ogg and .ogv count as Movie, and anything after the extension, such as a query string,
        /// prevents a match.
        /// </summary>
        public static APIAssetType GetAssetType(string url)
        {
            if (url.EndsWith(".ogg") || url.EndsWith(".OGG"))
            {
                return APIAssetType.Movie;
            }

            if (url.EndsWith(".ogv") || url.EndsWith(".OGV"))
            {
                return APIAssetType.Movie;
            }

            if (url.EndsWith(".mp4") || url.EndsWith(".MP4"))
            {
                return APIAssetType.Movie;
            }

            if (url.EndsWith(".jpg") || url.EndsWith(".JPG"))
            {
                return APIAssetType.Texture;
            }

            if (url.EndsWith(".jpeg") || url.EndsWith(".JPEG"))
            {
                return APIAssetType.Texture;
            }

            if (url.EndsWith(".png") || url.EndsWith(".PNG"))
            {
                return APIAssetType.Texture;
            }

            if (url.EndsWith(".wav") || url.EndsWith(".WAV"))
            {
                return APIAssetType.Audio;
            }

            return APIAssetType.Undefined;
        }

        public static string GetAssetExtention(AlbetiaURL url)
        {
            return GetAssetExtention(url.Url);
        }

        /// <summary>
        /// Returns the extension in lowercase without its dot, using the same case rules as
        /// GetAssetType, or "undef" when none of the seven extensions matches.
        /// </summary>
        public static string GetAssetExtention(string url)
        {
            if (url.EndsWith(".ogg") || url.EndsWith(".OGG"))
            {
                return "ogg";
            }

            if (url.EndsWith(".ogv") || url.EndsWith(".OGV"))
            {
                return "ogv";
            }

            if (url.EndsWith(".jpg") || url.EndsWith(".JPG"))
            {
                return "jpg";
            }

            if (url.EndsWith(".jpeg") || url.EndsWith(".JPEG"))
            {
                return "jpeg";
            }

            if (url.EndsWith(".png") || url.EndsWith(".PNG"))
            {
                return "png";
            }

            if (url.EndsWith(".mp4") || url.EndsWith(".MP4"))
            {
                return "mp4";
            }

            if (url.EndsWith(".wav") || url.EndsWith(".WAV"))
            {
                return "wav";
            }  
            
            return "undef";
        }
    }
}
