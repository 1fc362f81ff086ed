/*
 * Abstract component whose four hooks adapters implement: before fetch, after fetch, restart and
 * loading progress.
 */
using UnityEngine;

namespace Albetia
{
	public abstract class AlbetiaUserAdapter : MonoBehaviour
	{
        public abstract void OnPreFetch();
        public abstract void OnPostFetch();
        public abstract void OnRestart();
        public abstract void OnLoading(float percentage);
    }
}
