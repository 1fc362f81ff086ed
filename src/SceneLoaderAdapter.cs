/*
 * Adapter that starts scene assembly once fetching has finished; the pre-fetch, restart and
 * loading hooks do nothing.
 */
using UnityEngine;

namespace Albetia
{
    public class SceneLoaderAdapter : AlbetiaUserAdapter
    {
        public override void OnLoading(float percentage)
        {
        }

        public override void OnPostFetch()
        {
            AlbetiaSceneManager.Instance.BeginAssembly();
        }

        public override void OnPreFetch()
        {
        }

        public override void OnRestart()
        {
        }
    }
}
