// Stand-in for the Infinite Runner Engine asset (MoreMountains.InfiniteRunnerEngine): the base of the runner
// character, and the scrolling background that brings coins and traps to the runner.
using UnityEngine;

namespace MoreMountains.InfiniteRunnerEngine
{
    public class PlayableCharacter : MonoBehaviour
    {
        protected Animator _animator;

        protected virtual void Awake()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void OnCollisionEnter(Collision collision)
        {
        }

        protected virtual void OnTriggerEnter(Collider collider)
        {
        }
    }

    /// <summary>Scrolls its own transform toward -x at ParallaxSpeed units per second.</summary>
    public class Parallax : MonoBehaviour
    {
        public float ParallaxSpeed;
        public Transform CoinRoot;
        public Transform TrapRoot;

        protected virtual void Update()
        {
            transform.Translate(ParallaxSpeed * Time.deltaTime * Vector3.left);
        }
    }
}
