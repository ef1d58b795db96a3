/*
 * A pickup that, when the main actor enters its trigger, plays a coin sound and effect, adds
 * BonusScore to the stage and hides its mesh. The hidden mesh marks the taken state, and Update
 * shows it again after RespawnTime seconds of scene time. Its Animation is paused while the time
 * scale is 0.
 */
using UnityEngine;


namespace Zensator.DreamRunning
{
    [System.Serializable]
    public class DrPickObject : DrBaseObject
    {
        public MeshRenderer MeshRenderer;
        public int BonusScore = 10;
        public float RespawnTime = 15.0f;
        private float _delay = 0;
        public Animation Animation;

        public void Awake()
        {
        }

        public void OnEnable()
        {
            _delay = 0;
            JEventHandler.RegisterEvent<float>("OnChangeTimeScale", OnChangeTimeScale);
        }

        public void OnDisable()
        {
            JEventHandler.UnregisterEvent<float>("OnChangeTimeScale", OnChangeTimeScale);
        }

        public void Update()
        {
            // The timer only runs while the pickup is hidden.
            if (MeshRenderer.enabled)
                return;

            _delay += DrScene_MainGame.DeltaTime;
            // Respawns after strictly more than RespawnTime, which is 15 seconds by default.
            if (RespawnTime < _delay)
            {
                _delay = 0;
                MeshRenderer.enabled = true;
            }
        }

        /// <summary>
        /// Only hides the mesh, so the object stays alive and can respawn.
        /// </summary>
        public override void Destroy()
        {
            MeshRenderer.enabled = false;
        }

        public void OnTriggerEnter(Collider other)
        {
            // A hidden pickup cannot be collected again.
            if (!MeshRenderer.enabled)
                return;
            DrMainActor mainActor = other.gameObject.GetComponent<DrMainActor>();

            if (null != mainActor)
            {
                JSoundManager.Instance.PlayEffectSync("Coin");
                DrRoot.Instance.Scene_MainGame.StageInfo.BonusScore += BonusScore;

                DrEffectManager.Instance.Add<DrEffectBase>(DrEffectManager.Instance.Prefabs.CoinEffect, transform);
                Destroy();
            }
        }

        public void OnChangeTimeScale(float timeScale)
        {
            Animation.enabled = timeScale > 0;
        }
    }
}
