using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Renlenia
{
    public static class PrefabFactory
    {
        /// <summary>
        /// Instantiates the prefab at the resource path under parent, named name.
        /// </summary>
        public static GameObject clone(string path, string name, GameObject parent, bool worldPositionStays = true, bool active = true)
        {
            var prefab = Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                throw new ArgumentException("no prefab at " + path);
            }

            var instance = Object.Instantiate(prefab);
            instance.name = name;
            instance.transform.SetParent(parent.transform);
            if (!worldPositionStays)
            {
                // The prefab's position is kept as a position relative to the parent.
                instance.transform.position = parent.transform.position + parent.transform.rotation * instance.transform.position;
            }

            instance.SetActive(active);
            return instance;
        }
    }
}
