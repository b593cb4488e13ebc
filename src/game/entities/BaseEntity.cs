/*
 * Pooled entity base; Remove calls PoolRemove unless pool is false.
 */
using UnityEngine;
using utils;

namespace game.entities
{
    internal class BaseEntity : BasePoolEntity
    {
        internal virtual void Remove(bool pool = true)
        {
            if(pool) PoolRemove();
        }
    }
}
