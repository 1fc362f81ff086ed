/*
 * Builds an application record from API JSON. The factory creates an empty AlbetiaApplication, and
 * ParseData reads the HomePage string and marks the object complete in the same call, because
 * nothing else has to be downloaded.
 */
using UnityEngine;

namespace Albetia
{
    [System.Obsolete("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
    public class AlbetiaApplicationFactory : StreamFactory 
    {
        public override StreamObject NewObject () 
        {
            return new AlbetiaApplication ();
        }
    }

    [System.Obsolete("Module Replaced. Objects now handled via VisualObject though SceneManager.")]
    public class AlbetiaApplication : StreamObject {
        private string homePage;

        public AlbetiaApplication () : base(APIEndpointType.Application) {
        }

        protected override void ParseData (AlbetiaJSONValue json) {
            homePage = json.GetNode ("HomePage").GetString ();
            Complete ();
        }

        public string HomePage { get { return homePage; } }
    }
}
