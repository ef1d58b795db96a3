/*
 * A trap that reacts to the main actor. On collision, traps 1 to 3 spawn a hit effect at the
 * contact point. If the actor is invincible, the trap is also knocked away and reset to its
 * starting pose one second later. Trap04 instead lowers the background speed when its trigger is
 * entered. Components are looked up in OnEnable, before any collision or reset uses them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zensator.DreamRunning
{
    public class DrTrapObject : DrBaseObject
    {
        public ePrefabType PrefabType;
        /// <summary>
        /// The local position restored by ResetObject.
        /// </summary>
        public Vector3 OriginPostion;
        private Rigidbody _rigidbody;
        private Collider _boxCollider;
        

        public void OnEnable()
        {
            _rigidbody = GetComponent<Rigidbody>();
            _boxCollider = GetComponent<BoxCollider>();
        }

        /// <summary>
        /// 1초 후에 해당 오브젝트 리셋
        /// </summary>
        public IEnumerator ResetObject()
        {
            // The collider stays off during the wait, so the flying trap cannot hit again.
            _boxCollider.enabled = false;
            yield return new WaitForSeconds(1.0f);
            _rigidbody.velocity = Vector3.zero;
            _rigidbody.angularVelocity = Vector3.zero;
            _rigidbody.useGravity = false;
            // Restores the local position and a world rotation of 90 degrees around y; gravity was
            // switched off just above.
            transform.localPosition = OriginPostion;
            transform.rotation = Quaternion.Euler(0, 90, 0);
            _boxCollider.enabled = true;
        }

        /// <summary>
        /// Resets the trap instead of removing the object.
        /// </summary>
        public override void Destroy()
        {
            StartCoroutine(ResetObject());
        }

        /// <summary>
        /// 캐릭터가
        /// 1. 톱니에 부딪히면 파티클 발생
        /// 2. 캔디 먹으면 무적+ 톱니에 부딪히면 하늘로 response
        /// </summary>
        /// <param name="collision"></param>
        public void OnCollisionEnter(Collision collision)
        {
            DrMainActor mainActor = collision.gameObject.GetComponent<DrMainActor>();
            if (null == mainActor)
                return;

            switch (PrefabType)
            {
                case ePrefabType.Trap01:
                case ePrefabType.Trap02:
                case ePrefabType.Trap03:
                    {
                        DrEffectBase effect = DrEffectManager.Instance.Add<DrEffectBase>(DrEffectManager.Instance.Prefabs.TrapHitEffect, transform.position);
                        // The effect is parented to the background, so it moves with the scrolling
                        // scene.
                        effect.transform.SetParent(Scene_MainGame.Background.transform);
                        var effectOffset = new Vector3(-0.5f, 0, 0);
                        // The effect is placed at the first contact point, shifted by -0.5 on x.
                        effect.transform.position = collision.contacts[0].point + effectOffset;
                        effect.Play();

                        if (mainActor.IsInvincibility)
                        {
                            Vector3 forceVector = collision.contacts[0].normal;
                            // Keeps the normal's x, sets y to 0.5 and z to a random value in [-1,
                            // 1], then scales by 30. For example, normal x 1 gives (30, 15, 30z).
                            forceVector.y = 0.5f;
                            forceVector.z = UnityEngine.Random.Range(-1.0f, 1.0f);

                            Vector3 force = forceVector * 30.0f;
                            // Gravity is switched on so the trap falls after the impulse.
                            // ResetObject switches it off again.
                            _rigidbody.useGravity = true;
                            _rigidbody.AddForce(force, ForceMode.Impulse);
                            _rigidbody.AddTorque(force);
                            Destroy();
                        }
                    }
                    break;
            }
        }
 
        public void OnTriggerEnter(Collider other)
        {
            DrMainActor mainActor = other.gameObject.GetComponent<DrMainActor>();
            if (null == mainActor)
                return;

            switch (PrefabType)
            {
                case ePrefabType.Trap04: 
                    {
                        // Trap04 slows the background by 1 per hit but never below the starting speed.
                        Scene_MainGame.BGMoveSpeed = Mathf.Max(Scene_MainGame.BGMoveSpeed - 1.0f, DrScene_MainGame.InitBackgroundMoveSpeed);
                    }; 
                    break;
            }
        }
    }
}
