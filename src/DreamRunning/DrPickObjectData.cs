using Newtonsoft.Json;
using UnityEngine;

namespace Zensator.DreamRunning
{
    [System.Serializable]
    public class DrPickObjectData
    {
        /// <summary>
        /// Per-pickup data: spawn position, score bonus, and respawn delay in seconds.
        /// </summary>
        public float[] SpawnPosition;  //픽업 생성 위치
        public int BonusScore;         //픽업 보상
        public float RespawnTime;      //재생성 타임
    }
}
