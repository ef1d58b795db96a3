/*
 * Moves one quiz answer leftward across the lane and reports when the player's actor hits it.
 * Initialize places the answer and hides its text until it passes x = -0.5. After that it slows or
 * speeds up so it reaches the starting point in RemainTime seconds. A hit plays an effect, hides
 * the answer and raises the collision event with the answer text. The answer is removed once it
 * falls behind the starting point.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace Zensator.DreamRunning
{
    public class DrAnswer : DrBaseObject
    {
        public TextMeshPro TMPro;
        public int Lane;
        public float RemainTime = 3;
        /// <summary>
        /// Static, so all answers share it: after any answer is hit, the others ignore the actor
        /// until the next Initialize call sets it back to true.
        /// </summary>
        private static bool s_onTrigger = true;
        private float _speed = 5;
        private float _remainTime;
        private float _dist;
        private float _destroyOffset = 6;
        const float Offset = 5f;
        /// <summary>
        /// Call this once after spawning. The subscription to background speed changes starts here
        /// and ends in OnDisable.
        /// </summary>
        public void Initialize(string tmpTx, float fontSize, float addPosY)
        {
            var pos = transform.position;
            pos.x = 50;
            pos.y += addPosY; 
            transform.position = pos;
            _remainTime = RemainTime;
            s_onTrigger = true;
            TMPro.gameObject.SetActive(false);
            TMPro.text = tmpTx;
            TMPro.fontSize = fontSize;
            JEventHandler.RegisterEvent<float>(DrBase.OnChangeBackgroundSpeed, OnChangeBackgroundSpeed);
        }

        public void OnDisable()
        {
            JEventHandler.UnregisterEvent<float>(DrBase.OnChangeBackgroundSpeed, OnChangeBackgroundSpeed);
        }
        
        private void OnChangeBackgroundSpeed(float speed)
        {
            _speed = speed;
        }

        public void Update()
        {
            // This is the static Object.Destroy, not the override below, so an answer that slips
            // past the start point is removed at once, with no delay.
            if (transform.position.x < Root.Setting.StartingPoint.transform.position.x - Offset)
            {
                Destroy(gameObject);
                return;
            }
            var speed = _speed;
            if (ShowAnswerText())
            {
                // The speed is fixed from the moment the text appears. For example, with the start
                // at x = -10 and the answer at -0.5, _dist is 9.5, and with 3 seconds left the
                // speed is about 3.17 units per second, so the answer arrives in 3 seconds.
                speed = _dist / _remainTime;
            }
            var dir = (speed) * DrScene_MainGame.DeltaTime * Vector3.left;
            transform.Translate(dir);
        }

        /// <summary>
        /// The first call at or past x = -0.5 records the distance to the start point and shows the
        /// text. Later calls return true because the text stays active.
        /// </summary>
        public bool ShowAnswerText()
        {
            if (TMPro.gameObject.activeSelf)
                return true;
            if (transform.position.x <= -0.5f)
            {
                _dist = Mathf.Abs(Root.Setting.StartingPoint.transform.position.x - transform.position.x);
                TMPro.gameObject.SetActive(true);
                return true;
            }
            return false;
        }

        public IEnumerator DelayDestroy()
        {
            yield return new WaitForSeconds(2f);
            Destroy(gameObject);
        }
        
        /// <summary>
        /// Hides the visuals at once but keeps the object alive for 2 seconds, which lets the
        /// particles stop and TMPro.text stay readable.
        /// </summary>
        public override void Destroy()
        {
            GetComponentInChildren<ParticleSystem>().Stop();
            GetComponentInChildren<SpriteRenderer>().enabled = false;
            GetComponentInChildren<MeshRenderer>().enabled = false;
            StartCoroutine(DelayDestroy());
        }

        public void OnTriggerEnter(Collider other)
        {
            var mainActor = other.gameObject.GetComponent<DrMainActor>();
            if (null == mainActor)
            {
                return;
            }
            if (!s_onTrigger)
            {
                return;
            }
            DrEffectManager.Instance.Add<DrEffectBase>(
                DrEffectManager.Instance.Prefabs.AnswerEffect, transform);
            // Clearing the flag before Destroy and the event stops another answer from counting a
            // second hit on the same pass.
            s_onTrigger = false;
            Destroy();
            JEventHandler.ExecuteEvent(DrBase.OnCollision, TMPro.text, transform.position);
        }
    }
}
