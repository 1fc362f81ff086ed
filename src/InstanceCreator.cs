/*
 * Finds or makes a MonoBehaviour of a type. GenerateInstance returns the first loaded T Unity
 * finds, or adds a new T to a new GameObject named "Instance_" plus the type name.
 * DestroyInstances destroys every loaded T component but leaves its GameObject, and nothing is
 * cached between calls.
 */
using UnityEngine;

namespace Albetia {
    [System.Obsolete("InstanceCreator<> is Obselete, Please use InstancePool<> instead.")]
    public class InstanceCreator {
        public static T GenerateInstance<T>() where T : MonoBehaviour {
            T searchedInstance = GameObject.FindObjectOfType<T>();

            if (searchedInstance == null) {
                GameObject instanceObject = new GameObject("Instance_" + typeof(T));
                return instanceObject.AddComponent<T>();
            }

            return searchedInstance;
        }

        public static void DestroyInstances<T>() where T : MonoBehaviour {
            T[] foundInstances = GameObject.FindObjectsOfType<T>();

            for (int i = 0; i < foundInstances.Length; i++) {
                GameObject.Destroy(foundInstances[i]);
            }
        }
    }
}
