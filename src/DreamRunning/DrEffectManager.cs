/*
 * Pools DrEffectBase instances by prefab name and tracks which ones are in use, so effects are
 * reused rather than instantiated and destroyed. Add takes the first pooled instance for a prefab
 * or creates one, names it after the prefab and lists it as active; Remove, reached through
 * DrEffectBase.Destroy, deactivates it and puts it back in the pool under the same name. The
 * static DeltaTime and TimeScale are read by the effects each frame, and Instance has to be set in
 * Awake before any effect is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zensator.DreamRunning
{
    public class DrEffectManager : DrBaseObject
    {
        public static DrEffectManager Instance;

        /// <summary>
        /// Frame time scaled by TimeScale, recomputed in Update; effects add it to their lifetime
        /// count.
        /// </summary>
        public static float DeltaTime = 0;
        public static float TimeScale = 1;

        #region Data
        [Serializable]
        public class NPrefabs
        {
            public GameObject StarGoal;
            public GameObject CoinEffect;
            public GameObject AnswerEffect;
            public GameObject TrapHitEffect;
            public GameObject SpeedEffect;
        }

        [Serializable]
        public class NSoundPrefabs
        {
        }
        #endregion

        #region UI
        public NPrefabs Prefabs = new NPrefabs();
        public NSoundPrefabs SoundPrefabs = new NSoundPrefabs();
        #endregion
        /// <summary>
        /// Effects handed out by Add and not yet removed, keyed by prefab name.
        /// </summary>
        protected Dictionary<string, List<DrEffectBase>> _activeEffects = new Dictionary<string, List<DrEffectBase>>();
        /// <summary>
        /// Inactive effects ready for reuse; a key is created the first time a prefab is added,
        /// even while its list is still empty.
        /// </summary>
        protected Dictionary<string, List<DrEffectBase>> _effectPools = new Dictionary<string, List<DrEffectBase>>();

        private void Awake()
        {
            Instance = this;
        }

        public void Update()
        {
            DeltaTime = Time.deltaTime * TimeScale;
        }

        public T Add<T>(GameObject prefab, Transform parent = null) where T : DrEffectBase
        {
            T effect = default(T);
            // With no parent given, the effect goes under the manager's own transform.
            if (null == parent)
                parent = this.transform;

            if (_effectPools.TryGetValue(prefab.name, out var pool))
            {
                if (0 < pool.Count)
                {
                    // The cast throws if an effect pooled under this name is not a T, so one
                    // prefab name has to be requested with the same type each time.
                    effect = (T)pool[0];
                    // SetParent keeps the world position, so the reused effect stays where it was
                    // until the caller moves it.
                    effect.transform.SetParent(parent);
                    effect.gameObject.SetActive(true);
                    pool.RemoveAt(0);
                }
                else
                {
                    effect = UnityEngine.Object.Instantiate(prefab, parent).GetComponentInChildren<T>();
                    // The name has to match the prefab name, because Remove finds the pool through
                    // effect.name.
                    effect.name = prefab.name;
                }
            }
            else
            {
                pool = new List<DrEffectBase>();

                effect = UnityEngine.Object.Instantiate(prefab, parent).GetComponentInChildren<T>();
                effect.name = prefab.name;

                // Registering the empty pool here is what lets Remove accept this effect later; an
                // effect whose name has no pool is rejected.
                _effectPools.Add(prefab.name, pool);
            }

            if (false == _activeEffects.TryGetValue(prefab.name, out var activeEffectList))
            {
                _activeEffects.Add(prefab.name, activeEffectList = new List<DrEffectBase>());
            }
            activeEffectList.Add(effect);

            return effect;
        }
        public T Add<T>(GameObject prefab, Vector3 position) where T : DrEffectBase
        {
            T effect = default(T);

            if (_effectPools.TryGetValue(prefab.name, out var pool))
            {
                if (0 < pool.Count)
                {
                    effect = (T)pool[0];
                    effect.transform.position = position;
                    effect.gameObject.SetActive(true);
                    pool.RemoveAt(0);
                }
                else
                {
                    // Fresh instances have no parent, while a pooled one keeps whichever parent it
                    // had when it was removed.
                    var go = UnityEngine.Object.Instantiate(prefab);
                    go.transform.position = position;
                    effect = go.GetComponentInChildren<T>();
                    effect.name = prefab.name;
                }
            }
            else
            {
                pool = new List<DrEffectBase>();

                var go = UnityEngine.Object.Instantiate(prefab);
                go.transform.position = position;
                effect = go.GetComponentInChildren<T>();
                effect.name = prefab.name;

                _effectPools.Add(prefab.name, pool);
            }

            if (false == _activeEffects.TryGetValue(prefab.name, out var activeEffectList))
            {
                _activeEffects.Add(prefab.name, activeEffectList = new List<DrEffectBase>());
            }
            activeEffectList.Add(effect);

            return effect;
        }

        public bool Remove<T>(T effect) where T : DrEffectBase
        {
            if (_effectPools.TryGetValue(effect.name, out var pool))
            {
                // Deactivating fires the effect's OnDisable, which stops its coroutines.
                effect.gameObject.SetActive(false);
                pool.Add(effect);
                if (_activeEffects.TryGetValue(effect.name, out var activeEffectList))
                    activeEffectList.Remove(effect);
                // Effects with ResetParent go back under the manager, so destroying the object
                // they were attached to does not also destroy the pooled effect.
                if (effect.ResetParent && this.transform != effect.transform.parent)
                {
                    effect.transform.SetParent(this.transform);
                }
                return true;
            }
            // False when no effect of this name was ever added; the effect is then left active.
            return false;
        }

        public void DestroyAll(bool immediate = false)
        {
            foreach (var kv in _activeEffects)
            {
                // A copy, since an immediate Destroy takes the effect off this list through Remove.
                foreach (var effect in kv.Value.ToArray())
                {
                    if (null == effect)
                        continue;
                    effect.Destroy(immediate);
                }
            }
            // Effects still fading out after a non-immediate Destroy later call Remove, which
            // pools them even though their names are gone from the active lists.
            _activeEffects.Clear();
        }
    }
}
