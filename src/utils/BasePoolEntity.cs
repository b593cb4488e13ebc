using UnityEngine;

namespace utils {
    /// <summary>
    /// A pooled object: ObjectPool calls PoolAwake once when it creates the copy.
    /// </summary>
    internal class BasePoolEntity : MonoBehaviour {
        internal virtual void PoolAwake() {
        }

        /// <summary>
        /// Hides the object and puts it back under the pool, free for GetObject.
        /// </summary>
        internal void PoolRemove() {
            gameObject.SetActive(false);
            transform.SetParent(ObjectPool.me.transform, false);
        }
    }
}
