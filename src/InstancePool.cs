/*
 * Keeps one MonoBehaviour per type in a static dictionary keyed by the type's full name. Get
 * returns the pooled object while it is alive; otherwise it takes an existing scene object of that
 * type or creates one, stores it and runs the optional callback on it. Destroy removes live
 * objects of a type but keeps the dictionary entry, which Get treats as missing once Unity reports
 * it destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Albetia {
    public class InstancePool {
        private static Dictionary<string, MonoBehaviour> singletonPool = new Dictionary<string, MonoBehaviour>();

        /// <summary>
        /// The callback runs each time an object is newly pooled, not once per program: after the
        /// pooled object is destroyed, the next Get runs it again on the replacement. A destroyed
        /// entry compares equal to null through Unity's equality, which sends Get on to the search.
        /// </summary>
        public static T Get<T>(System.Action<T> firstInstanceCallback = null) where T : MonoBehaviour {
            string type = typeof(T).ToString();

            // Check if already in Pool; return if found
            if (singletonPool.ContainsKey(type) && singletonPool[type] != null) {
                return (T)singletonPool[type];
            }

            T searchedInstance = GameObject.FindObjectOfType<T>();

            if (searchedInstance == null) {
                GameObject instanceObject = new GameObject("Instance_" + type);
                T instanceScript = instanceObject.AddComponent<T>();

                if (singletonPool.ContainsKey(type)) {
                    singletonPool[type] = instanceScript;
                }
                else {
                    singletonPool.Add(type, instanceScript);
                }

                if (firstInstanceCallback != null) {
                    firstInstanceCallback(instanceScript);
                }

                return instanceScript;
            }

            if (singletonPool.ContainsKey(type)) {
                singletonPool[type] = searchedInstance;
            }
            else {
                singletonPool.Add(type, searchedInstance);
            }

            if (firstInstanceCallback != null) {
                firstInstanceCallback(searchedInstance);
            }

            return searchedInstance;
        }

        /// <summary>
        /// With destroyGameObject false only the components are destroyed; with true, their whole
        /// GameObjects are.
        /// </summary>
        public static void Destroy<T>(bool destroyGameObject = false) where T: MonoBehaviour {
            T[] foundInstances = GameObject.FindObjectsOfType<T>();

            if (foundInstances != null) {
                if (destroyGameObject) {
                    for (int i = 0; i < foundInstances.Length; i++) {
                        GameObject.Destroy(foundInstances[i].gameObject);
                    }
                }
                else {
                    for (int i = 0; i < foundInstances.Length; i++) {
                        GameObject.Destroy(foundInstances[i]);
                    }
                }
            }
        }
    }
}
