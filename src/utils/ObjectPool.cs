using System;
using System.Collections.Generic;
using UnityEngine;

namespace utils {
    /// <summary>
    /// Makes every entry's copies at Awake; a copy is free while it is inactive and under the pool.
    /// </summary>
    internal class ObjectPool : MonoBehaviour {
        [Serializable]
        internal class Entry {
            public string name;
            public GameObject prefab;
            public int count;
        }

        internal static ObjectPool me { get; private set; }

        [SerializeField] private Entry[] _entries;

        private Dictionary<string, List<Transform>> _objects = new Dictionary<string, List<Transform>>();

        private void Awake() {
            me = this;
            foreach(Entry entry in _entries) {
                List<Transform> list = new List<Transform>();
                for(int i = 0; i < entry.count; i++) {
                    GameObject obj = Instantiate(entry.prefab, transform);
                    obj.SetActive(false);
                    foreach(BasePoolEntity entity in obj.GetComponentsInChildren<BasePoolEntity>(true)) {
                        entity.PoolAwake();
                    }
                    list.Add(obj.transform);
                }
                _objects[entry.name] = list;
            }
        }

        /// <summary>
        /// A free copy of the named entry, or null when all of them are in use.
        /// </summary>
        internal Transform GetObject(string name) {
            List<Transform> list;
            if(_objects.TryGetValue(name, out list)) {
                foreach(Transform obj in list) {
                    if(!obj.gameObject.activeSelf && obj.parent == transform) {
                        return obj;
                    }
                }
            }
            return null;
        }
    }
}
