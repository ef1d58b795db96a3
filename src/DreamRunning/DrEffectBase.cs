/*
 * Pooled visual effect that caches its child particle systems, animators, trails, mesh renderers
 * and lights in Awake and then switches them together. OnEnable resets the lifetime and calls
 * Play, Update counts DrEffectManager.DeltaTime until Duration passes, and Destroy stops the parts
 * and hands the object back to DrEffectManager.Remove, either at once or after the last particles
 * die. Particle and animator speeds are stored at Awake so Play and Continue can scale them by
 * DrEffectManager.TimeScale. The _destroy flag makes Destroy act once per activation, and OnEnable
 * clears it when the pool reuses the object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zensator.DreamRunning
{
    public class DrEffectBase : DrBaseObject
    {
        protected static Dictionary<string, float> _overlap_shake = new Dictionary<string, float>();
        protected static readonly float _check_time = .2f;

        #region Effect properties | 이펙트가 사용할 속성 정보
        /// <summary>
        /// Seconds of scaled time since the last Init; Update compares it with Duration.
        /// </summary>
        protected float _delay = 0;
        [SerializeField] public bool ResetParent = false;
        /// <summary>
        /// Lifetime in seconds; zero or less makes the effect loop until it is destroyed from
        /// outside.
        /// </summary>
        [SerializeField] public float Duration;
        /// <summary>
        /// 이펙트 초기화할 때 로컬 스케일 값
        /// </summary>
        protected Vector3 _originScale;
        protected JScheduledEvent _updateLifeTimeSE;
        protected bool _pause = false;
        /// <summary>
        /// 파티클 시스템
        /// </summary>
        protected ParticleSystem[] _particle_systems = null;
        /// <summary>
        /// Culling mode of each particle system as found in Awake, at the same index as
        /// _particle_systems; Stop overwrites the live mode with AlwaysSimulate.
        /// </summary>
        protected ParticleSystemCullingMode[] _cull_modes = null;
        /// <summary>
        /// 파티클 시스템 시뮬레이션 속도
        /// </summary>
        protected float[] _origin_ps_simulate_speeds = null;
        /// <summary>
        /// 3D모델
        /// </summary>
        protected MeshRenderer[] _meshRenderers = null;
        /// <summary>
        /// 잔상 이펙트
        /// </summary>
        protected TrailRenderer[] _trailRenderers = null;
        /// <summary>
        /// 빛 이펙트
        /// </summary>
        protected Light[] _lights = null;

        /// <summary>
        /// 2D 에니메이션
        /// </summary>
        protected Animator[] _animators = null;
        /// <summary>
        /// 2D 에니메이션 속도
        /// </summary>
        protected float[] _origin_anim_speeds = null;
        #endregion

        /// <summary>
        /// Set by the first Destroy call and cleared in OnEnable, so a pooled effect can be
        /// destroyed again on its next use.
        /// </summary>
        protected bool _destroy = false;
        /// <summary>
        /// Handle of the running CoroutineDestroy, kept so a second start can stop the first;
        /// OnDisable drops it because StopAllCoroutines has already ended it.
        /// </summary>
        protected Coroutine _destroy_coroutine = null;

        public bool IsLoop => Duration <= 0;


        public void Awake()
        {
            #region Particle System initializing | 파티클 시스템 초기화
            // Filled only once, so a pooled object that is reused keeps the arrays from its first
            // Awake.
            if (null == _particle_systems)
            {
                this._particle_systems = this.GetComponentsInChildren<ParticleSystem>();
                if (null != this._particle_systems)
                {
                    int ps_count = this._particle_systems.Length;
                    this._cull_modes = new ParticleSystemCullingMode[ps_count];
                    for (int psi = 0; psi < ps_count; ++psi)
                    {
                        this._cull_modes[psi] = this._particle_systems[psi].main.cullingMode;
                    }

                    // With no particle systems the speed array stays null; the loops in Play never
                    // index it because their length is zero.
                    if (0 < ps_count)
                    {
                        _origin_ps_simulate_speeds = new float[ps_count];
                    }
                    for (int psi = 0; psi < ps_count; ++psi)
                    {
                        ParticleSystem ps = this._particle_systems[psi];
                        if (null == ps)
                            continue;

                        var psm = ps.main;
                        _origin_ps_simulate_speeds[psi] = psm.simulationSpeed;
                        psm.cullingMode = this._cull_modes[psi];
                        ps.time = 0;
                    }
                }
            }
            #endregion
            #region Animator initializing | 에니메이터 초기화
            this._animators = GetComponentsInChildren<Animator>();
            // An empty result becomes null, so the null checks in Play, Pause, Continue and Stop
            // skip animators entirely.
            if (0 == this._animators.Length)
            {
                this._animators = null;
            }
            if (null != this._animators)
            {
                // Base speeds by index; Play and Continue multiply them by TimeScale, so an
                // animator at 2 with TimeScale 0.5 runs at 1.
                _origin_anim_speeds = _animators.Select(a => a.speed).ToArray();
            }
            #endregion
            _trailRenderers = GetComponentsInChildren<TrailRenderer>();
            _meshRenderers = GetComponentsInChildren<MeshRenderer>();
            _lights = GetComponentsInChildren<Light>();

            _originScale = transform.localScale;
        }
        public virtual void Init()
        {
            _delay = 0;
        }
        protected virtual void OnEnable()
        {
            // Init resets the lifetime count before Play switches back on the parts that Stop
            // turned off when the object was last pooled.
            Init();
            _destroy = false;
            Play();
        }
        protected virtual void OnDisable()
        {
            // Ends a pending CoroutineDestroy when the object is deactivated, including the
            // deactivation done by DrEffectManager.Remove itself.
            StopAllCoroutines();
            if (null != _destroy_coroutine)
                _destroy_coroutine = null;
        }

        /// <summary>
        /// 이펙트 삭제 루틴을 시작합니다.
        /// (1)이펙트의 오브젝트를 삭제하지 않고 재사용하기 때문에 Destroy()를 사용 하지 마세요!!
        /// </summary>
        public void Destroy(bool immediate = false)
        {
            // Update keeps calling Destroy every frame after Duration has passed, so this guard
            // keeps a new coroutine from starting each frame.
            if (_destroy)
                return;

            _destroy = true;

            // Both paths stop emission and hide meshes, lights and trails first; only the wait
            // before pooling differs.
            Finish();

            if (immediate)
                DrEffectManager.Instance.Remove(this);
            else
            {
                if (null != _destroy_coroutine)
                    StopCoroutine(_destroy_coroutine);
                // The effect stays active and in the manager's active list until the coroutine
                // finishes.
                _destroy_coroutine = StartCoroutine(this.CoroutineDestroy());
            }
        }

        /// <summary>
        /// Polls once per second of Unity scaled time until no particle system holds a live
        /// particle, then returns the object to the pool; with an empty particle array the first
        /// check ends the loop at once.
        /// </summary>
        protected virtual IEnumerator CoroutineDestroy()
        {
            if (null != _particle_systems)
            {
                while (true)
                {
                    bool is_active_any = false;
                    foreach (var ps in _particle_systems)
                    {
                        if (null == ps)
                            continue;
                        if (0 < ps.particleCount)
                        {
                            is_active_any = true;
                            break;
                        }
                    }
                    if (false == is_active_any)
                        break;
                    yield return new WaitForSeconds(1);
                }
            }

            _destroy_coroutine = null;
            // Remove deactivates the object, which triggers OnDisable.
            DrEffectManager.Instance.Remove(this);
        }

        public virtual void Update()
        {
            // Looping effects never time out here; only an explicit Destroy or DestroyAll ends
            // them.
            if (IsLoop)
                return;

            _delay += DrEffectManager.DeltaTime;
            // The test is strictly greater, so with Duration 1.5 and a 0.016 delta the effect is
            // destroyed on the first frame where the total passes 1.5.
            if (Duration < _delay)
            {
                Destroy(false);
                return;
            }
        }

        #region 이펙트 컨트롤
        /// <summary>
        /// Sets every particle system's speed to the given value directly, without the per-system
        /// base speed that Play multiplies in; animators are left unchanged.
        /// </summary>
        public virtual void OnChangeTimeScale(float timeScale)
        {
            if (null == _particle_systems)
                return;
            foreach (var ps in _particle_systems)
            {
                if (null == ps)
                    continue;
                var psm = ps.main;
                psm.simulationSpeed = timeScale;
            }
        }
        public virtual void Play()
        {
            _pause = false;

            if (null != _particle_systems)
            {
                for (int i = 0, len = _particle_systems.Length; i < len; ++i)
                {
                    var psm = _particle_systems[i].main;
                    // A system authored at 1.5 with TimeScale 2 plays at 3.
                    psm.simulationSpeed = _origin_ps_simulate_speeds[i] * DrEffectManager.TimeScale;
                    _particle_systems[i].Play();
                }
            }
            if (null != _animators)
            {
                for (int i = 0, len = _animators.Length; i < len; ++i)
                {
                    _animators[i].speed = _origin_anim_speeds[i] * DrEffectManager.TimeScale;
                }
            }
            if (null != _meshRenderers)
            {
                for (int i = 0, len = _meshRenderers.Length; i < len; ++i)
                    _meshRenderers[i].enabled = true;
            }
            if (null != _lights)
            {
                for (int i = 0, len = _lights.Length; i < len; ++i)
                    _lights[i].enabled = true;
            }
            if (null != _trailRenderers)
            {
                for (int i = 0, len = _trailRenderers.Length; i < len; ++i)
                    _trailRenderers[i].emitting = true;
            }
        }
        /// <summary>
        /// Freezes particles, including children through the true argument, and animators; meshes,
        /// lights and trails keep their state, so Continue only has to restore those two.
        /// </summary>
        public virtual void Pause()
        {
            _pause = true;
            if (null != _particle_systems)
            {
                for (int i = 0, len = _particle_systems.Length; i < len; ++i)
                {
                    _particle_systems[i].Pause(true);
                }
            }
            if (null != _animators)
            {
                for (int i = 0, len = _animators.Length; i < len; ++i)
                    _animators[i].speed = 0;
            }
        }
        public virtual void Continue()
        {
            _pause = false;
            if (null != _particle_systems)
            {
                for (int i = 0, len = _particle_systems.Length; i < len; ++i)
                {
                    // Play on a paused system resumes from where it stopped.
                    _particle_systems[i].Play();
                }
            }
            if (null != _animators)
            {
                for (int i = 0, len = _animators.Length; i < len; ++i)
                    _animators[i].speed = _origin_anim_speeds[i] * DrEffectManager.TimeScale;
            }
        }

        /// <summary>
        /// 이펙트 정지
        /// </summary>
        public virtual void Stop()
        {
            _pause = true;
            // Stops the scheduled lifetime event when one is set.
            if (null != _updateLifeTimeSE)
            {
                _updateLifeTimeSE.Stop();
            }
            // Each system stops with StopEmitting, so particles already alive play out their
            // lifetime rather than vanishing.
            if (null != _particle_systems)
            {
                for (int i = 0, len = _particle_systems.Length; i < len; ++i)
                {
                    var ps = _particle_systems[i];
                    if (null == ps)
                        continue;
                    // 화면 밖에서도 항상 시뮬레이션
                    var psm = ps.main;
                    // Forces simulation while off screen so that remaining particles still die out
                    // and CoroutineDestroy can finish.
                    psm.cullingMode = ParticleSystemCullingMode.AlwaysSimulate;
                    // 정지
                    ps.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }
            }
            if (null != _animators)
            {
                for (int i = 0, len = _animators.Length; i < len; ++i)
                    _animators[i].speed = 0;
            }
            // Mesh renderers and lights are switched off and trails stop emitting; Play turns all
            // of them back on.
            if (null != _meshRenderers)
            {
                for (int i = 0, len = _meshRenderers.Length; i < len; ++i)
                    _meshRenderers[i].enabled = false;
            }
            if (null != _lights)
            {
                for (int i = 0, len = _lights.Length; i < len; ++i)
                    _lights[i].enabled = false;
            }
            if (null != _trailRenderers)
            {
                for (int i = 0, len = _trailRenderers.Length; i < len; ++i)
                    _trailRenderers[i].emitting = false;
            }
        }

        /// <summary>
        /// 이펙트 종료
        /// </summary>
        public virtual void Finish() => Stop();
        #endregion
    }
}
