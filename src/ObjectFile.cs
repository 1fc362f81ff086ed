/*
 * Loads the file that an asset record points to and exposes it as an image, a video or an audio
 * instance. ParseData turns Filename into an asset URL and picks a download by asset type. It
 * completes at once when there is no Filename or when the type is none of the three. Image
 * downloads complete in their fetch callback. Video and audio complete only after the built
 * instance reports back through OnVideoComplete or OnAudioComplete; an invalid download completes
 * straight away instead. ObjectButton, ObjectVideo and Youtube read Image or Movie from this
 * object once it has completed.
 */
using UnityEngine;

namespace Albetia
{
    [System.Obsolete("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
    public class ObjectFileFactory : StreamFactory 
    {
        public override StreamObject NewObject ()
        {
            return new ObjectFile ();
        }
    }

    [System.Obsolete("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
    public class ObjectFile : StreamObject {
        private AlbetiaImage image;
        private AlbetiaVideoInstance movie;
        private AlbetiaAudioInstance audio;

        public ObjectFile () : base (APIEndpointType.File) {
        }

        protected override void ParseData (AlbetiaJSONValue json) 
        {
            if (!json.GetNode ("Filename").IsNullNode ()) 
            {
                AlbetiaURL url = AlbetiaAPIHelper.GetAssetURL (json.GetNode ("Filename").GetString ());
                APIAssetType assetType = AlbetiaAPIHelper.GetAssetType (url);

                if (assetType == APIAssetType.Texture) 
                {
                    RegisterDownloadTracker(CMSApplication.Instance.Fetcher.FetchBytes(url, OnImageFetch, AlbetiaWWWTaskManager.TaskType.STATIC_PREFETCH));
                }
                else if (assetType == APIAssetType.Movie) 
                {
                    RegisterDownloadTracker(CMSApplication.Instance.Fetcher.FetchBytes(url, OnVideoFetch, AlbetiaWWWTaskManager.TaskType.STATIC_PREFETCH));
                }
                else if (assetType == APIAssetType.Audio) 
                {
                    RegisterDownloadTracker(CMSApplication.Instance.Fetcher.FetchBytes(url, OnAudioFetch, AlbetiaWWWTaskManager.TaskType.STATIC_PREFETCH));
                }
                else 
                {
                    // An unrecognised asset type completes with Image, Movie and Audio all left
                    // null.
                    Complete ();
                }
            }
            else 
            {
                Complete ();
            }
        }

        private void OnImageFetch (AlbetiaURL url, AlbetiaWWWData data)
        {
            if (data.IsValid) 
            {
                // An invalid download still completes, leaving Image null, so readers such as
                // ObjectButton must cope with a null image.
                image = data.Image;
            }

            Complete ();
        }

        private void OnVideoFetch (AlbetiaURL url, AlbetiaWWWData data)
        {
            if (data.IsValid) 
            {
                // Completion is deferred: OnVideoComplete is handed to the instance and only calls
                // Complete when the instance reports back.
                movie = AlbetiaVideoInstance.ConstructNewInstance (data.Bytes, ObjectTitle, AlbetiaAPIHelper.GetAssetExtention(url), OnVideoComplete);
            }
            else 
            {
                // A failed download completes at once with Movie left null, so objects waiting on
                // this file still finish.
                Complete ();
            }
        }

        private void OnAudioFetch (AlbetiaURL url, AlbetiaWWWData data)
        {
            if (data.IsValid) 
            {
                // Audio completes through OnAudioComplete; Audio exposes the instance.
                audio = AlbetiaAudioInstance.ConstructNewInstance (data.Bytes, ObjectTitle, OnAudioComplete);
            }
            else {
                // As with video, a failed download completes with Audio left null.
                Complete ();
            }
        }

        private void OnVideoComplete () {
            Complete ();
        }

        private void OnAudioComplete () {
            Complete ();
        }

        public AlbetiaImage Image {
            get { return image; }
        }
        public AlbetiaVideoInstance Movie {
            get { return movie; }
        }
        public AlbetiaAudioInstance Audio {
            get { return audio; }
        }
    }
}
