/*
 * Loads a model described in JSON into lists of meshes, materials, nodes and animations, then
 * builds a GameObject hierarchy from them. Parse reads the JSON at once on the calling thread, or,
 * when a callback is given, queues this object as a ThreadJob whose Run parses and whose Finished
 * invokes the callback. Fetch loads each material's textures in a coroutine, registers the
 * generated materials with AlbetiaG3DJMaterialTracker and then clears the material list. Spawn
 * builds the hierarchy on its first call and clears meshes and nodes; every later call returns a
 * clone of that first instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Albetia
{
    public class AlbetiaG3DJModel : ThreadJob
    {
        #region PRIVATE_MEMBERS
        private int minorVersion;
        private int majorVersion;
        private string id;
        private string objName;
        private string path;
        private GameObject spawnInstance;

        /// <summary>
        /// These two fields carry the input and the callback from Parse to Run and Finished on the
        /// pool path.
        /// </summary>
        private string threaded_jsonData;
        private System.Action threaded_callback;

        private List<AlbetiaG3DJMesh> meshes = new List<AlbetiaG3DJMesh>();
        private List<AlbetiaG3DJMaterial> materials = new List<AlbetiaG3DJMaterial>();
        private List<AlbetiaG3DJNode> nodes = new List<AlbetiaG3DJNode>();
        private List<AlbetiaG3DJAnimation> animations = new List<AlbetiaG3DJAnimation>();

        #endregion

        public AlbetiaG3DJModel(string name,
                                string path)
        {
            objName = name;
            this.path = path;
        }

        public string Path
        {
            get
            {
                return path;
            }
        }

        public void Parse(string jsonData, System.Action onThreadParseFinished = null)
        {
            threaded_jsonData = jsonData;
            // The callback is stored before branching because its presence picks the path and
            // Finished reads it again later.
            threaded_callback = onThreadParseFinished;

            // if a null callback is supplied then parse straight away on the same thread
            if (threaded_callback == null)
            {
                // With no callback, parsing is complete when Parse returns and no notification
                // follows.
                ParseModel(new AlbetiaJSON(threaded_jsonData));
            }
            // if a callback is supplied then construct within thread pool
            else
            {
                ThreadPool.Instance.EnqueueJob(this);
            }

        }

        private void ParseModel(AlbetiaJSON json)
        {
            // "version" lists the major number first, then the minor: [0, 1] is version 0.1.
            majorVersion = json.GetNode("version").GetNode(0).GetInt(0);
            minorVersion = json.GetNode("version").GetNode(1).GetInt(0);
            id = json.GetNode("id").GetString("NULL");
            // Each section is read by Count and index, and results are appended without clearing,
            // so parsing twice into one object accumulates entries.
            int size = json.GetNode("meshes").Count();
            for (int i = 0; i < size; ++i)
            {
                AlbetiaG3DJMesh mesh = new AlbetiaG3DJMesh();
                mesh.Parse(json.GetNode("meshes").GetNode(i));
                meshes.Add(mesh);
            }

            size = json.GetNode("materials").Count();
            for (int i = 0; i < size; ++i)
            {
                AlbetiaG3DJMaterial material = new AlbetiaG3DJMaterial();
                material.Parse(json.GetNode("materials").GetNode(i));
                materials.Add(material);
            }

            size = json.GetNode("nodes").Count();
            for (int i = 0; i < size; ++i)
            {
                AlbetiaG3DJNode node = new AlbetiaG3DJNode();
                node.Parse(json.GetNode("nodes").GetNode(i));
                nodes.Add(node);
            }

            size = json.GetNode("animations").Count();
            for (int i = 0; i < size; ++i)
            {
                AlbetiaG3DJAnimation anim = new AlbetiaG3DJAnimation();
                anim.Parse(json.GetNode("animations").GetNode(i));
                animations.Add(anim);
            }
        }

        public int MinorVersion
        {
            get
            {
                return minorVersion;
            }
        }

        public int MajorVersion
        {
            get
            {
                return majorVersion;
            }
        }

        public string ID
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Returns the first mesh that owns a part with a matching ID, or null. The first Spawn
        /// clears meshes, so lookups made after it find nothing.
        /// </summary>
        public AlbetiaG3DJMesh FindMeshByPartID(string meshPartID)
        {
            foreach (AlbetiaG3DJMesh m in meshes)
            {
                List<AlbetiaG3DJMeshPart> parts = m.Parts;
                foreach (AlbetiaG3DJMeshPart p in parts)
                {
                    if (p.ID == meshPartID)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        public AlbetiaG3DJMaterial FindMaterialByID(string materialID)
        {
            foreach (AlbetiaG3DJMaterial m in materials)
            {
                if (m.ID == materialID)
                {
                    return m;
                }
            }
            return null;
        }

        public GameObject Spawn()
        {
            if (spawnInstance == null)
            {
                // The root carries the animation controller and the collider, and constructed
                // nodes go under a separate "Root_Norm_" child.
                GameObject rootHolder = new GameObject("Root_" + objName);

                if (animations.Count > 0)
                {
                    AlbetiaG3DJAnimationController controller = rootHolder.AddComponent<AlbetiaG3DJAnimationController>();
                    controller.Animations = animations;
                }

                GameObject normHolder = new GameObject("Root_Norm_" + objName);
                normHolder.transform.SetParent(rootHolder.transform);
                foreach (AlbetiaG3DJNode node in nodes)
                {
                    node.Construct(normHolder, this);
                }
                // Bounds are taken over the whole root after every node is constructed, so the box
                // collider encloses all built geometry.
                Bounds totalBounds = AlbetiaHelper.GetRecursiveBounds(rootHolder);

                BoxCollider collider = rootHolder.AddComponent<BoxCollider>();
                collider.size = totalBounds.size;
                collider.center = totalBounds.center;

                spawnInstance = rootHolder;

                // Clearing here means nodes are constructed only once; later Spawn calls rely
                // solely on the cached instance.
                meshes.Clear();
                nodes.Clear();
                return spawnInstance;
            }
            else
            {
                GameObject ret = Object.Instantiate(spawnInstance);
                // Instantiate adds "(Clone)" to the name, so the template's name is restored.
                // SetActive(true) shows the clone even if the template has been hidden.
                ret.name = spawnInstance.name;
                ret.SetActive(true);
                return ret;
            }
        }

        public void Fetch(System.Action callback)
        {
            if (callback == null)
            {
                return;
            }
            // A null callback skips fetching entirely. With no materials, the callback runs
            // immediately and synchronously.
            if (materials.Count == 0)
            {
                callback();
                return;
            }
            CMSApplication.Instance.BeginTask(FetchWWWResources(callback));
        }

        private System.Collections.IEnumerator FetchWWWResources(System.Action callback)
        {
            // Strips the model's own name to get its folder. For example, path "assets/robot.g3dj"
            // with objName "robot.g3dj" gives "assets/".
            string relPath = path.Replace(objName, string.Empty);
            foreach (AlbetiaG3DJMaterial mat in materials)
            {
                List<AlbetiaG3DJTexture> textures = mat.Textures;
                foreach (AlbetiaG3DJTexture tex in textures)
                {
                    tex.FetchWWWTexture(relPath);
                    // Textures are fetched one at a time; the coroutine yields a frame at a time
                    // until the current one reports done.
                    while (tex.IsFetchDone == false)
                    {
                        yield return null;
                    }
                }
            }

            // Materials are generated only after every texture has finished, so each one sees its
            // loaded textures.
            foreach (AlbetiaG3DJMaterial mat in materials)
            {
                AlbetiaG3DJMaterialTracker.Instance.UpdateMaterialTracker(mat.ID, mat.GenerateMaterial());
            }
            // After clearing, a second Fetch finds Count 0 and calls back at once.
            materials.Clear();
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        protected override void Run()
        {
            ParseModel(new AlbetiaJSON(threaded_jsonData));
        }

        protected override void Finished()
        {
            if (threaded_callback != null)
            {
                threaded_callback();
            }
        }
    }
}
