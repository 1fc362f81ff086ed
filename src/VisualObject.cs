using System;
using UnityEngine;

namespace Albetia
{
    /// <summary>
    /// Base for scene pieces: GenerateAsync loads the data and then calls finished exactly once,
    /// after which Spawn may be used.
    /// </summary>
    public abstract class VisualObject
    {    
        protected string name;
        protected int databaseID;

        public int ID
        {
            get
            {
                return databaseID;
            }
        }

        /// <summary>
        /// -1 marks a piece that has no database ID assigned.
        /// </summary>
        protected VisualObject()
        {
            name = "Default";
            databaseID = -1;
        }

        /// <summary>
        /// Nothing in these types sets these fields; progress is reported only through the
        /// callback.
        /// </summary>
        protected bool isDone = false;
        protected float loadedPercentage = 0.0f;

        public bool IsDone
        {
            get
            {
                return isDone;
            }
        }

        public float Progress
        {
            get
            {
                return loadedPercentage;
            }
        }

        // caches the VO as a GameObject which is used to spawn
        protected abstract void GenerateLocalCache();

        // generate and setup the data for the visual object (VO)
        // asynchronously
        public abstract void GenerateAsync(AlbetiaJSON json, Action<VisualObject> finished, Action<float> progress);

        // Spawns the relevant Unity GameObject that is part of the AR Scene
        public abstract GameObject Spawn();

    }
}
