/*
 * Pooled particle effect: PoolAwake caches the ParticleSystem, Init parents and places it and
 * plays it, and Update returns it to the pool once the system is no longer alive.
 */
using UnityEngine;
using utils;

using data;

namespace game.entities {
  class ItemExplode : BasePoolEntity {
    private ParticleSystem _ps;

    internal override void PoolAwake () {
      base.PoolAwake();
      _ps = GetComponent<ParticleSystem>();
    }

    internal void Init (Vector3 pos) {
      transform.SetParent(Game.me.particlesCont);
      transform.position = pos;

      gameObject.SetActive(true);
      _ps.Play();
    }

    private void Update () {
      if (!_ps.IsAlive())
        PoolRemove();
    }
  }
}
