using System;

using UnityEngine;

namespace Albetia
{
	/// <summary>
	/// Simple Factory class to help construct Albetia StreamObjects from Raw JSON Data
	/// </summary>
	[Obsolete("Module Replaced. Objects now handled via AlbetiaSceneManager.")]
    public abstract class StreamFactory {

        /// <summary>
        /// Constructs a Albetia object
        /// </summary>
        public abstract StreamObject NewObject();
    }
}
