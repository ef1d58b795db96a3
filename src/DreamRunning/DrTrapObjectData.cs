/*
 * Serializable data pairing a trap prefab type with its spawn location values.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Zensator.DreamRunning
{
    [System.Serializable]
    public class DrTrapObjectData
    {
        public ePrefabType PrefabType;
        public float[] SpawnLocatoin;

    }
}
