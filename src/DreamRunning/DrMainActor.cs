/*
 * Drives the runner character. Each frame it either plays out a hit or reads joystick and keyboard
 * input to slide the character sideways along z. Space spends a candy for a two-second speed burst
 * with invincibility. Sideways speed follows the shared background speed on
 * DrRoot.Instance.Scene_MainGame, which this class also writes during hits and bursts. Time-scale
 * and background-speed events, registered in OnEnable and removed in OnDisable, keep the animator
 * speed in step. Hitting a trap object starts the hit state, and a trigger named JumpTrigger
 * launches the character upward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.InfiniteRunnerEngine;


namespace Zensator.DreamRunning
{
    public class DrMainActor : PlayableCharacter
    {
        /// <summary>
        /// These two values bound position z. Moving left raises z, so the left limit is the larger
        /// value, giving the range [-1.5, 2.45].
        /// </summary>
        private float  _maxLeftRange = 2.45f;
        private float  _maxRightRange = -1.5f;
        /// <summary>
        /// This is the animator speed before time scale is applied. OnChangeTimeScale multiplies it
        /// by the new scale, so it must always hold the unscaled value.
        /// </summary>
        private float  _originAniSpeed = 1;

        /// <summary>
        /// Seconds of scene time since the hit started, compared against damageDelay in Update.
        /// </summary>
        private float _delay;
        private float damageDelay = 0.5f;
        /// <summary>
        /// While _isDamage is set, input and new hits are ignored. While _isInvincibility is set,
        /// hits and further candy use are ignored.
        /// </summary>
        private bool _isDamage = false;
        private bool _isInvincibility = false;
        public bool IsInvincibility
        {
            get { return _isInvincibility;  }
        }

        private Rigidbody _rigidbody;
        /// <summary>
        /// Used as an upward impulse, so the vertical velocity change is 8 divided by the body's
        /// mass.
        /// </summary>
        private float _jumpAmount = 8; //점프력
        private DrEffectBase _speedEffect;

        protected override void Awake()
        {
            // The Animator is looked up among the children, so the model can sit on a child
            // object.
            _animator = GetComponentInChildren<Animator>();
            _animator.speed = _originAniSpeed;
            _rigidbody = GetComponent<Rigidbody>();
        }

        public void OnEnable()
        {
            // OnEnable runs on every activation, so hit, burst and animator state are reset here
            // for a reused character.
            _isDamage = false;
            _isInvincibility = false;
            _delay = 0;
            _originAniSpeed = 1;
            _animator.speed = _originAniSpeed;
            // Removed again in OnDisable, so a disabled character receives no speed or time-scale
            // events.
            JEventHandler.RegisterEvent<float>("OnChangeTimeScale", OnChangeTimeScale);
            JEventHandler.RegisterEvent<float>("OnChangeBackgroundSpeed", OnChangeBackgroundSpeed);
        }

        public void OnDisable()
        {
            JEventHandler.UnregisterEvent<float>("OnChangeTimeScale", OnChangeTimeScale);
            JEventHandler.UnregisterEvent<float>("OnChangeBackgroundSpeed", OnChangeBackgroundSpeed);
        }

        /// <summary>
        /// 키보드(연습용)
        /// </summary>
        private void keyInput()
        {
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                // The step is background speed times scene delta time. Only the left limit is
                // checked here, because moving forward only raises z.
                var pos = transform.position + DrRoot.Instance.Scene_MainGame.BGMoveSpeed * DrScene_MainGame.DeltaTime * Vector3.forward;
                if (_maxLeftRange < pos.z)
                    pos.z = _maxLeftRange;
                transform.position = pos;

            }
            else if (Input.GetKey(KeyCode.RightArrow))
            {
                var pos = transform.position + DrRoot.Instance.Scene_MainGame.BGMoveSpeed * DrScene_MainGame.DeltaTime * Vector3.back;
                if (pos.z < _maxRightRange)
                    pos.z = _maxRightRange;
                transform.position = pos;
            }
        }

        /// <summary>
        /// 버튼으로 이동시에 logic
        /// </summary>
        protected void checkInput()
        {
            // The joystick axis takes precedence; keys are read only when the axis is exactly
            // zero.
            float horizontalAxis = DrRoot.Instance.Scene_MainGame.Window.InputSetting.Joystick.Horizontal;
            if (horizontalAxis != 0)
            {
                // The axis is negated onto z, so pushing right lowers z. For example, speed 5,
                // delta time 0.02 and axis 1 give a z step of -0.1.
                var pos = transform.position + DrRoot.Instance.Scene_MainGame.BGMoveSpeed * DrScene_MainGame.DeltaTime * new Vector3(0, 0, -horizontalAxis);
                // Clamps z into [_maxRightRange, _maxLeftRange] after the move.
                if (_maxLeftRange < pos.z)
                    pos.z = _maxLeftRange;
                else if (pos.z < _maxRightRange)
                    pos.z = _maxRightRange;
                transform.position = pos;
            }
            else
            { 
                if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
                {
                    var pos = transform.position + DrRoot.Instance.Scene_MainGame.BGMoveSpeed * DrScene_MainGame.DeltaTime * Vector3.forward;
                    if (_maxLeftRange < pos.z)
                        pos.z = _maxLeftRange;
                    transform.position = pos;

                }
                else if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
                {
                    var pos = transform.position + DrRoot.Instance.Scene_MainGame.BGMoveSpeed * DrScene_MainGame.DeltaTime * Vector3.back;
                    if (pos.z < _maxRightRange)
                        pos.z = _maxRightRange;
                    transform.position = pos;
                }
            }
            // Space is ignored during a burst, so bursts cannot stack.
            if (Input.GetKeyDown(KeyCode.Space) && !_isInvincibility)
            {
                if (DrRoot.Instance.Scene_MainGame.StageInfo.CandyItemCount > 0)
                {
                    // The prefix decrement already writes the field, and Mathf.Max reassigns it
                    // without going below zero. For example, a count of 1 becomes 0.
                    DrRoot.Instance.Scene_MainGame.StageInfo.CandyItemCount = Mathf.Max(0, --DrRoot.Instance.Scene_MainGame.StageInfo.CandyItemCount);
                    // Runs as a coroutine so the two-second burst wait does not block Update.
                    StartCoroutine(UseCandyItem());
                }
            }
        }
        
        protected override void Update()
        {
            // While hit, input is skipped entirely and the timer advances in scene delta time.
            if (_isDamage)
            {
                _delay += DrScene_MainGame.DeltaTime;
                // The hit state ends once 0.5 seconds have passed.
                if (damageDelay <= _delay)
                {
                    _delay = 0;
                    _isDamage = false;
                    // Speed is set to the starting speed after damage, not restored to the speed
                    // before the hit.
                    DrRoot.Instance.Scene_MainGame.BGMoveSpeed = DrScene_MainGame.InitBackgroundMoveSpeed;
                }
                else
                {
                    // For the rest of the hit window the background speed is negative, so the
                    // scene runs backward. It is rewritten every frame, which overrides any other
                    // write made during this time.
                    DrRoot.Instance.Scene_MainGame.BGMoveSpeed = -DrScene_MainGame.InitBackgroundMoveSpeed;

                }
            }
            else
            { 
                checkInput();
            }
        }

        protected void FixedUpdate()
        {
            //점프 겹침
            float jumpGravityScale = 4;
            // Adds gravity times (4 - 1) times mass every physics step. Together with the built-in
            // gravity, if enabled, the body falls at four times Physics.gravity, for example about
            // -39.24 for -9.81.
            _rigidbody.AddForce(Physics.gravity * (jumpGravityScale - 1) * _rigidbody.mass);
        }


        /// <summary>
        /// 캔디사용
        /// </summary>
        ///<returns></returns>
        public IEnumerator UseCandyItem()
        {
            // Set first, so hits and further Space presses are blocked for the whole burst.
            _isInvincibility = true;
            DrScene_MainGame Scene_MainGame = DrRoot.Instance.Scene_MainGame;
            // Tells listeners the candy count changed; checkInput has already lowered it.
            JEventHandler.ExecuteEvent("OnChangeItemCount");
            // The speed effect is created once, parented to the main camera, and reused for later
            // bursts.
            if (null == _speedEffect)
                _speedEffect = DrEffectManager.Instance.Add<DrEffectBase>(DrEffectManager.Instance.Prefabs.SpeedEffect, Camera.main.transform);

            _speedEffect.Play();
            // The speed before the burst is saved and put back after two seconds. Any change made
            // by others during the burst is overwritten on restore.
            float oldSpeed = Scene_MainGame.BGMoveSpeed;
            Scene_MainGame.BGMoveSpeed = 15;
            // WaitForSeconds uses Unity's scaled time, not DrScene_MainGame.DeltaTime.
            yield return new WaitForSeconds(2.0f);
            _speedEffect.Stop();
            Scene_MainGame.BGMoveSpeed = oldSpeed;
            _isInvincibility = false;
        }

        /// <summary>
        /// Maps background speed to animator speed. Up to speed 5 the mapping is linear from 0 to
        /// 1.25, then it rises 0.1 per unit above 5. For example, speed 2 gives 0.5 and speed 15
        /// gives 2.25. During a hit the speed is held at 1.
        /// </summary>
        public void OnChangeBackgroundSpeed(float speed)
        {
            if (_isDamage)
            {
                _originAniSpeed = 1;
                // Scene time scale is applied on top, so a time scale of 0 stops the animator.
                _animator.speed = _originAniSpeed * DrScene_MainGame.TimeScale;
            }
            else
            {
                if (speed < 5)
                    _originAniSpeed = speed * (1.25f / 5.0f);
                else
                    _originAniSpeed = 1.25f + ((speed - 5) * 0.1f);

                _animator.speed = _originAniSpeed * DrScene_MainGame.TimeScale;
            }
            
        }

        /// <summary>
        /// Applies the new scale to the stored unscaled speed. For example, 1.25 at scale 0.5 gives
        /// 0.625.
        /// </summary>
        public void OnChangeTimeScale(float timeScale)
        {
            if (null != _animator)
                _animator.speed = _originAniSpeed * timeScale;
        }

        /// <summary>
        /// 벽쪽으로 가면 -7 정도 뒤로 밀리면서 Damage모션 출력
        /// </summary>
        /// <param name="collision"></param>
        protected override void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject == gameObject)
            {
                return;
            }
            // Only objects carrying DrBaseObject count, and nothing happens while already hit or
            // invincible.
            DrBaseObject baseObject = collision.gameObject.GetComponent<DrBaseObject>();
            if (null == baseObject)
                return;
           
            if (!_isDamage && !_isInvincibility)
            {
                // Only trap objects start a hit. The Run trigger is swapped for Damage, the timer
                // restarts and 10 seconds are taken from the remaining time. The background stops
                // until Update takes over on the next frame.
                if (baseObject is DrTrapObject)
                {
                    _animator.ResetTrigger("Run");
                    _animator.SetTrigger("Damage");
                    _isDamage = true;
                    _delay = 0;
                    DrScene_MainGame Scene_MainGame = DrRoot.Instance.Scene_MainGame;
                    Scene_MainGame.StageInfo.RemainTime -= 10;
                    Scene_MainGame.BGMoveSpeed = 0;
                }
            }
        }

        protected override void OnTriggerEnter(Collider collidingObject)
        {
            // The base handling runs first, then the jump check.
            base.OnTriggerEnter(collidingObject);
            
            // The jump is matched by object name, so the trigger object must be named exactly
            // JumpTrigger.
            if(collidingObject.gameObject.name == "JumpTrigger")
            {
                JLogger.ColorWrite(eLogColor.WHITE, "Player Jump!!!!!!");
                _rigidbody.AddForce(Vector3.up * _jumpAmount, ForceMode.Impulse);

                
            }
            
        }
    }
}
