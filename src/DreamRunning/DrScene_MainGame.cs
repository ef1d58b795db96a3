/*
 * Runs one timed endless-run stage. OnEnable resets the stage state and spawns the stage's
 * background, coins, traps and actor, then plays a ready/start intro while the game's own time
 * scale is held at zero. Each Update advances a scaled clock, bends the curved world toward new
 * random targets every 30 seconds, counts down the 180-second timer, and turns distance plus quiz
 * bonuses into score. It also makes a quiz for every 50 metres of furthest travel. The public
 * CorrectQuiz and WrongQuiz change the background speed, which sets both the scroll rate and the
 * distance rate. An editor region saves, loads, shuffles and deletes coin and trap layouts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using AmazingAssets.CurvedWorld;
using DG.Tweening;
using MoreMountains.InfiniteRunnerEngine;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Zensator.DreamRunning
{
    public class DrScene_MainGame : JScene
    {
        /// <summary>
        /// Inspector settings; TrapPrefab must hold at least three prefabs, since
        /// ShuffleTrapObjects picks index 0 to 2 at random.
        /// </summary>
        [Serializable]
        public class NSetting
        {
            public GameObject CoinPrefab;
            public GameObject[] TrapPrefab;
            public int SelectStageIndex = 0;
        }

        /// <summary>
        /// Per-run progress, reset by Init from OnEnable; RemainTime counts down from TotalTime
        /// while the distance fields grow with the background speed.
        /// </summary>
        [Serializable]
        public class NStageInfo
        {
            public float RemainTime;
            public float PrevTotalMoveDistance;
            public float CurrentMoveDistance;
            /// <summary>
            /// Furthest distance reached; quizzes are paced by this rather than by
            /// CurrentMoveDistance, so ground lost and regained does not bring a quiz twice.
            /// </summary>
            public float MaxMoveDistance;

            /// <summary>
            /// Number of question intervals already served; a new quiz is made only when the
            /// current interval count exceeds it.
            /// </summary>
            public float PrevDiv;

            public int PrevScore;
            public int Score;
            /// <summary>
            /// Quiz rewards added on top of the distance score; CorrectQuiz adds 500 per right
            /// answer.
            /// </summary>
            public int BonusScore;

            public int CorrectAnswerCount;
            public int TotalAnswerCount;
            public int CandyItemCount;

            public readonly int MaxItemCount = 9;
            /// <summary>
            /// Update uses this both as metres per scoring step and as points per step, so each
            /// full 50 m is worth 50 points.
            /// </summary>
            public const int RunningBonus = 50;
            public const float ScoreMeter = 50f;
            /// <summary>
            /// Update takes the larger of these two as the question interval; with both at 50 a
            /// quiz comes every 50 m.
            /// </summary>
            public const float MinQuestionMeter = 50f;
            public const float QuestionMeter = 50f;
            /// <summary>
            /// Stage length in seconds; curve scheduling measures elapsed time as TotalTime minus
            /// RemainTime.
            /// </summary>
            public const float TotalTime = 180f;

            public void Init()
            {
                PrevScore = Score = BonusScore = 0;

                RemainTime = TotalTime;
                PrevTotalMoveDistance = CurrentMoveDistance = MaxMoveDistance = 0f;
                PrevDiv = 0f;

                TotalAnswerCount = 0;
                CorrectAnswerCount = 0;

                CandyItemCount = 0;

                // Cleared so the end-of-stage check in Update can fire again for a new run.
                isGameEnd = false;
            }

            internal bool isGameEnd = false;
        }

        [Serializable]
        public class NBackgroundInfo
        {
            public GameObject CloneRoot;
            public const int MaxBackgroundCount = 6;

            /// <summary>
            /// Indexed by DrNetDataCenter.MainStage, so the stage value must lie in 0 to 5.
            /// </summary>
            public GameObject[] BackgroundPrefabs = new GameObject[MaxBackgroundCount];
            public Vector3[] BackgroundOriginPos = new Vector3[MaxBackgroundCount];
        }

        /// <summary>
        /// Frame time multiplied by TimeScale, written at the start of each Update; it is zero
        /// while the game is frozen.
        /// </summary>
        public static float DeltaTime;

        /// <summary>
        /// Game-local speed factor set through SetTimeScale; SetTimeScale itself does not change
        /// Unity's Time.timeScale, so DOTween sequences keep playing while this is zero.
        /// </summary>
        public static float TimeScale = 1f;

        /// <summary>
        /// Every DrStageGameMap found under this object at Awake, including inactive ones.
        /// </summary>
        private DrStageGameMap[] _stageGameMapPrefabs;
        private DrStageGameMap _currentStageGameMap;

        public DrMainActor MainActorPrefab;
        private DrMainActor _mainActor;

        private GameObject _coinRoot;
        private GameObject _trapRoot;

        public NSetting Setting = new NSetting();
        public NStageInfo StageInfo = new NStageInfo();
        public NBackgroundInfo BackgroundInfo = new NBackgroundInfo();

        public DrRoot Root
        {
            get { return DrRoot.Instance; }
        }

        public DrScene_Lobby Scene_Lobby
        {
            get { return Root.Scene_Lobby; }
        }

        public DrScene_MainGame Scene_MainGame
        {
            get { return Root.Scene_MainGame; }
        }

        public DrWindow_MainGame Window;

        public GameObject Background { get; set; }

        public DrQuiz Quiz;

        private Queue<DrCurveInfo> _curveInfos = new Queue<DrCurveInfo>();

        /// <summary>
        /// Start and target bends for the current curve transition; Update lerps between them using
        /// _curveLerpTime, which runs from 0 to 1 over 20 scaled seconds.
        /// </summary>
        private float _currentCurveHorizontal;
        private float _nextCurveHorizontal;

        private float _currentCurveVertical;
        private float _nextCurveVertical;

        private float _curveLerpTime;

        /// <summary>
        /// Bend schedule: Time is the elapsed stage second at which new random targets are chosen.
        /// </summary>
        private DrCurveInfo _curveInfo;

        /// <summary>
        /// Values 1 to 3 are cast from Random.Range results in ShuffleItemObjects and used minus
        /// one as an index into its offset table.
        /// </summary>
        public enum eLanePosition
        {
            None,
            Left,
            Center,
            Right
        }

        /// <summary>
        /// Quiz answers keep BGMoveSpeed between these bounds, and OnEnable starts each run at the
        /// lower one.
        /// </summary>
        public const float InitBackgroundMoveSpeed = 7f;
        public const float MaxBackgroundMoveSpeed = 16f;

        /// <summary>
        /// Distance gained per scaled second and the base parallax scroll speed; it stays 1 until a
        /// background is loaded.
        /// </summary>
        private float _backgroundMoveSpeed = 1f;

        public float BGMoveSpeed
        {
            get { return _backgroundMoveSpeed; }
            // Every assignment, even of an unchanged value, fires OnChangeBackgroundSpeed with the
            // new speed.
            set
            {
                _backgroundMoveSpeed = value;
                JEventHandler.ExecuteEvent("OnChangeBackgroundSpeed", _backgroundMoveSpeed);
            }
        }
        
        /// <summary>
        /// Hides all stage maps and gives the window its back reference; Unity runs Awake before
        /// this object's first OnEnable.
        /// </summary>
        public void Awake()
        {
            _stageGameMapPrefabs = GetComponentsInChildren<DrStageGameMap>(true);
            _stageGameMapPrefabs.ForEach(sgm => { sgm.gameObject.SetActive(false); });
            Window.Scene = this;
        }

        public override void OnEnable()
        {
            // Freezing game time first stops Update from running the clock, bends and distance
            // while the fade and intro play.
            SetTimeScale(0f);
            
            base.OnEnable();
            Window.gameObject.SetActive(true);
          
            _curveInfos.Clear();
            // The first bend change comes once 35 seconds have elapsed; until then the world keeps
            // a zero horizontal bend and a -4 vertical bend.
            _curveInfo = new DrCurveInfo();
            _curveInfo.Time = 35f;
            _curveInfo.Horizontal = 0f;
            _curveInfo.Hoffset = 0f;
            _curveInfo.Vertical = -4f;
            _curveInfo.Voffset = 0f;

            _curveLerpTime = 0f;

            _currentCurveHorizontal = _curveInfo.Horizontal;
            _nextCurveHorizontal = _curveInfo.Horizontal;

            _currentCurveVertical = _curveInfo.Vertical;
            _nextCurveVertical = _curveInfo.Vertical;

            // Written straight to the controller so a new run does not lerp from the previous
            // run's last bend.
            CurvedWorldController.Instance.bendHorizontalSize = _curveInfo.Horizontal;
            CurvedWorldController.Instance.bendVerticalSize = _curveInfo.Vertical;

            Window.TimerInfo.Init();
            StageInfo.Init();
            Quiz.Init();

            // Cleared so roots from an earlier background are not reused; they are set again only
            // if the new background has a Parallax.
            _coinRoot = null;
            _trapRoot = null;

            // 이전에 지우지 못한 오브젝트를 삭제해주는 함수 입니다.
            DestroyStageObjects();

            JLogger.ColorWrite(eLogColor.RED, "BackgroundLoad - Stage" + (int) DrNetDataCenter.MainStage);

            // Stages share music tracks in pairs, 0–1, 2–3 and 4–5; any other value starts no BGM.
            switch ((int) DrNetDataCenter.MainStage)
            {
                case 0:
                case 1:
                    JSoundManager.Instance.PlayBGM("BGM_Stage1", true);
                    break;
                case 2:
                case 3:
                    JSoundManager.Instance.PlayBGM("BGM_Stage2", true);
                    break;
                case 4:
                case 5:
                    JSoundManager.Instance.PlayBGM("BGM_Stage3", true);
                    break;
            }

            // An empty slot leaves Background unset and no coin or trap roots.
            var backgroundPrefab = BackgroundInfo.BackgroundPrefabs[(int)DrNetDataCenter.MainStage];
            if (null != backgroundPrefab)
            {
                Background = Instantiate(backgroundPrefab, transform);
                Background.SetActive(true);
                // Resets any speed gained in the previous run and broadcasts it.
                BGMoveSpeed = InitBackgroundMoveSpeed;

                var parallax = Background.GetComponent<Parallax>();
                if (null != parallax)
                {
                    parallax.ParallaxSpeed = BGMoveSpeed;

                    _coinRoot = parallax.CoinRoot.gameObject;
                    _trapRoot = parallax.TrapRoot.gameObject;
                }
            }

            // One-based name such as "1_3" for MainStage 0 and SubStage 2, used to find the coin
            // and trap layout prefabs.
            var stageName = "" + ((int)DrNetDataCenter.MainStage + 1) + "_" + ((int)DrNetDataCenter.SubStage + 1);

            JLogger.ColorWrite(eLogColor.RED, "Item & Trap  Load - Stage" + (int) DrNetDataCenter.MainStage);

            // In game mode both loaders place objects under _coinRoot and _trapRoot, so they need
            // the Parallax background set up above.
            LoadItemObjects(stageName);
            LoadTrapObjects(stageName);

            _mainActor = Instantiate(MainActorPrefab, transform);
            Animator actorAnimator = null;
            if (null != _mainActor)
            {
                _mainActor.transform.position = Root.Setting.StartingPoint.transform.position;

                actorAnimator = _mainActor.GetComponentInChildren<Animator>();
                if (null != actorAnimator)
                {
                    // The actor's animation is paused with the clock and resumed in the same
                    // callback that restores TimeScale.
                    actorAnimator.speed = 0f;
                }
            }

            // BlockUI stays up for the whole intro, until the last callback hides it.
            Window.GuiSetting.BlockUI.SetActive(true);
            if (null != DrRoot.Instance)
            {
                // The intro starts after the fade-in completes; its steps take 1 + 1 + 0.2 + 0.6 +
                // 1 = 3.8 seconds before play resumes.
                DrRoot.Instance.FadeIn(() =>
                {
                    Window.GuiSetting.ReadyAnimUI.SetActive(true);

                    var gameReadyAnim = DOTween.Sequence().SetId("GameStartAnimation");
                    gameReadyAnim.SetAutoKill(true);
                    gameReadyAnim.Append(Window.GuiSetting.ReadyAnimUI.transform.DOScale(1.5f, 1f).SetEase(Ease.OutBack));
                    gameReadyAnim.AppendInterval(1f);
                    gameReadyAnim.AppendCallback(() =>
                    {
                        Window.GuiSetting.ReadyAnimUI.transform.localScale = Vector3.zero;
                        Window.GuiSetting.ReadyAnimUI.SetActive(false);
                        Window.GuiSetting.StartAnimUI.SetActive(true);
                    });
                    gameReadyAnim.Append(Window.GuiSetting.StartAnimUI.transform.DOLocalMoveX(0f, 0.2f));
                    gameReadyAnim.Append(
                        Window.GuiSetting.StartAnimUI.transform.DOScale(1.5f, 0.6f).SetEase(Ease.InOutBack));
                    gameReadyAnim.AppendInterval(1f);
                    gameReadyAnim.AppendCallback(() =>
                    {
                        Window.GuiSetting.ReadyAnimUI.SetActive(false);
                        // Returns the start banner to the right at small scale so the next intro
                        // can slide it in to x = 0 and grow it again.
                        Window.GuiSetting.StartAnimUI.transform.localPosition = new Vector3(1500f, 0f, 0f);
                        Window.GuiSetting.StartAnimUI.transform.localScale = new Vector3(.3f, .3f, .3f);
                        Window.GuiSetting.StartAnimUI.SetActive(false);

                        Window.GuiSetting.BlockUI.SetActive(false);

                        Window.TimerInfo.TimerAnim.speed = 1f;
                        
                        if (null != actorAnimator)
                        {
                            actorAnimator.speed = 1f;
                        }

                        // Only from here do the timer, bends, distance and scoring advance.
                        SetTimeScale(1f);
                    });
                });
            }
        }
        
        /// <summary>
        /// Deferred cleanup, then TimeScale back to 1 so leaving mid-pause does not keep the shared
        /// clock frozen.
        /// </summary>
        public override void OnDisable()
        {
            base.OnDisable();
            if (null != Window)
            {
                Window.gameObject.SetActive(false);
            }
            DestroyStageObjects();
            SetTimeScale(1f);
        }

        /// <summary>
        /// Per frame: a ban-popup guard, then bend scheduling and lerp, countdown, distance, end
        /// check, and scoring with quiz pacing, in that order.
        /// </summary>
        public void Update()
        {
            DeltaTime = Time.deltaTime * TimeScale;
            // The background scrolls at the run's speed, and stands still while time is frozen.
            var parallax = null != Background ? Background.GetComponent<Parallax>() : null;
            if (null != parallax)
                parallax.ParallaxSpeed = BGMoveSpeed * TimeScale;
            
            // While the ban popup is shown nothing below runs, so timer, bends and score pause;
            // DeltaTime and parallax speed above are still refreshed.
            if (Window.Setting.Popups[(int) DrWindow_MainGame.eActivePopupType.BanPopUp].activeSelf)
            {
                return;
            }

            // Both paths break, so the body runs once per frame and makes at most one bend change.
            for (;;)
            {
                if (null == _curveInfo)
                {
                    break;
                }

                // Example: this passes once more than 35 s have elapsed (RemainTime below 145);
                // Time then moves to 65, so the next change comes after 65 s.
                if (_curveInfo.Time < NStageInfo.TotalTime - StageInfo.RemainTime)
                {
                    _curveInfo.Time += 30f;
                    
                    _curveInfo.Horizontal = Random.Range(-8f, 8f);
                    // The vertical target is drawn from the span between -2 and -4, so the world
                    // always bends downward.
                    _curveInfo.Vertical = Random.Range(-2f, -4f);
                            
                    _curveInfo.Hoffset = 0;
                    _curveInfo.Voffset = 0;

                    _curveLerpTime = 0f;
                            
                    // Starting from the controller's live bend rather than the old target keeps
                    // the bend continuous even if the last transition had not finished.
                    _currentCurveHorizontal = CurvedWorldController.Instance.bendHorizontalSize;
                    _nextCurveHorizontal = _curveInfo.Horizontal;
                            
                    _currentCurveVertical = CurvedWorldController.Instance.bendVerticalSize;
                    _nextCurveVertical = _curveInfo.Vertical;
                }
                        
                break;
            };

            // Vector2.Lerp clamps t to 1, so after 20 scaled seconds the bend rests at its target;
            // at 10 s it is halfway.
            _curveLerpTime += DeltaTime / 20f;
            
            Vector2 curveBend = Vector2.Lerp(
                new Vector2(_currentCurveHorizontal, _currentCurveVertical),
                new Vector2(_nextCurveHorizontal, _nextCurveVertical), _curveLerpTime);
            
            CurvedWorldController.Instance.bendHorizontalSize = curveBend.x;
            CurvedWorldController.Instance.bendVerticalSize = curveBend.y;

            StageInfo.RemainTime -= DeltaTime;
            // The run advances by the background speed, so a push-back (negative speed) takes it back.
            StageInfo.CurrentMoveDistance += BGMoveSpeed * DeltaTime;
            StageInfo.MaxMoveDistance = Mathf.Max(StageInfo.MaxMoveDistance, StageInfo.CurrentMoveDistance);
            // Handled once: the flag blocks repeats, the timer is clamped to zero for display, and
            // freezing TimeScale stops further countdown.
            if (StageInfo.RemainTime <= 0 && false == StageInfo.isGameEnd)
            {
                StageInfo.isGameEnd = true;
                StageInfo.RemainTime = 0f;
                Window.TimerInfo.Update(StageInfo.RemainTime);
                Window.PopUpResultWindow(true);
                SetTimeScale(0f);
            }
            else if (0 < BGMoveSpeed)
            {
                // Scoring and quizzes advance only while moving forward. Example: 137 m gives div
                // 2, so score is 100 plus BonusScore; with one right answer that is 600.
                var div = (int)(StageInfo.CurrentMoveDistance / NStageInfo.RunningBonus);
                var score = div * NStageInfo.RunningBonus + StageInfo.BonusScore;

                // Score only rises here; PrevScore keeps the value being replaced.
                if (StageInfo.Score < score)
                {
                    StageInfo.PrevScore = StageInfo.Score;
                    StageInfo.Score = score;
                    
                    JEventHandler.ExecuteEvent("OnChangeScoreInfo");
                }

                // Example: MaxMoveDistance 120 gives div 2; with PrevDiv at 1 one quiz is made and
                // PrevDiv becomes 2. A jump over several intervals in one frame still makes one
                // quiz.
                div = (int)(StageInfo.MaxMoveDistance / Mathf.Max(NStageInfo.MinQuestionMeter, NStageInfo.QuestionMeter));
                if (StageInfo.PrevDiv < div)
                {
                    StageInfo.PrevDiv = div;
                    Quiz.Make();
                }
            }
        }

        /// <summary>
        /// Unless the actor is invincible, speed rises by 1.5 up to 16, so six right answers take
        /// it from 7 to 16; the 500 bonus enters Score on the next forward Update.
        /// </summary>
        public void CorrectQuiz()
        {
            if (false == _mainActor.IsInvincibility)
            {
                BGMoveSpeed = Mathf.Min(BGMoveSpeed + 1.5f, MaxBackgroundMoveSpeed);
            }

            StageInfo.TotalAnswerCount++;
            StageInfo.CorrectAnswerCount++;
            StageInfo.BonusScore += 500;

            var answerMarkObject = Window.ScoreInfo.AnswerMark;
            // The reset callback hides child 0, so "Correct" must be AnswerMark's first child; the
            // mark grows to 4x over 0.4 s and holds 0.6 s.
            answerMarkObject.transform.Find("Correct").gameObject.SetActive(true);

            var anim = DOTween.Sequence().SetId("CorrectQuiz");
            anim.SetAutoKill(false);
            anim.Append(answerMarkObject.transform.DOScale(4f, 0.2f * 2f).SetEase(Ease.OutBack));
            anim.AppendInterval(0.2f * 3);
            anim.AppendCallback(() =>
            {
                answerMarkObject.transform.GetChild(0).gameObject.SetActive(false);
                answerMarkObject.transform.localScale = Vector3.one;
            });
        }

        /// <summary>
        /// Counts a wrong answer with no bonus; unless invincible, speed drops by 1 but never below
        /// 7, so a wrong answer cannot stop or reverse the run.
        /// </summary>
        public void WrongQuiz()
        {
            if (false == _mainActor.IsInvincibility)
            {
                BGMoveSpeed = Mathf.Max(BGMoveSpeed - 1f, InitBackgroundMoveSpeed);
            }

            StageInfo.TotalAnswerCount++;

            var answerMarkObject = Window.ScoreInfo.AnswerMark;
            // The reset callback hides child 1, so "Wrong" must be AnswerMark's second child.
            answerMarkObject.transform.Find("Wrong").gameObject.SetActive(true);

            var anim = DOTween.Sequence().SetId("WrongQuiz");
            anim.SetAutoKill(false);
            anim.Append(answerMarkObject.transform.DOScale(4f, 0.4f * 2f).SetEase(Ease.OutElastic));
            anim.AppendInterval(0.2f);
            anim.AppendCallback(() =>
            {
                answerMarkObject.transform.GetChild(1).gameObject.SetActive(false);
                answerMarkObject.transform.localScale = Vector3.one;
            });
        }

        /// <summary>
        /// Removes actor, background clones, background, quiz answers, coins and traps. Destroy
        /// defers removal to the end of the frame; immediate mode removes them at once, which Retry
        /// needs because it rebuilds the stage in the same frame.
        /// </summary>
        public void DestroyStageObjects(bool immediate = false)
        {
            if (immediate)
            {
                if (null != _mainActor)
                {
                    DestroyImmediate(_mainActor.gameObject);
                }

                if (null != BackgroundInfo.CloneRoot)
                {
                    // Children are walked from last to first so removing one does not shift the
                    // indices still to visit.
                    for (int i = BackgroundInfo.CloneRoot.transform.childCount - 1; 0 <= i; i--)
                    {
                        DestroyImmediate(BackgroundInfo.CloneRoot.transform.GetChild(i).gameObject);
                    }
                }

                if (null != Background)
                {
                    DestroyImmediate(Background);
                }

                // Quiz.AnswerRoot is used without a null check, so Quiz must be assigned.
                for (int i = Quiz.AnswerRoot.childCount - 1; 0 <= i; i--)
                {
                    DestroyImmediate(Quiz.AnswerRoot.GetChild(i).gameObject);
                }

                if (null != _coinRoot)
                {
                    for (int i = _coinRoot.transform.childCount - 1; 0 <= i; i--)
                    {
                        DestroyImmediate(_coinRoot.transform.GetChild(i).gameObject);
                    }
                }

                if (null != _trapRoot)
                {
                    for (int i = _trapRoot.transform.childCount - 1; 0 <= i; i--)
                    {
                        DestroyImmediate(_trapRoot.transform.GetChild(i).gameObject);
                    }
                }
            }
            else
            {
                if (null != _mainActor)
                {
                    Destroy(_mainActor.gameObject);
                }

                if (null != BackgroundInfo.CloneRoot)
                {
                    for (int i = BackgroundInfo.CloneRoot.transform.childCount - 1; 0 <= i; i--)
                    {
                        Destroy(BackgroundInfo.CloneRoot.transform.GetChild(i).gameObject);
                    }
                }

                if (null != Background)
                {
                    Destroy(Background);
                }

                for (int i = Quiz.AnswerRoot.childCount - 1; 0 <= i; i--)
                {
                    Destroy(Quiz.AnswerRoot.GetChild(i).gameObject);
                }

                if (null != _coinRoot)
                {
                    for (int i = _coinRoot.transform.childCount - 1; 0 <= i; i--)
                    {
                        Destroy(_coinRoot.transform.GetChild(i).gameObject);
                    }
                }

                if (null != _trapRoot)
                {
                    for (int i = _trapRoot.transform.childCount - 1; 0 <= i; i--)
                    {
                        Destroy(_trapRoot.transform.GetChild(i).gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Static so any script can freeze or resume the game; OnChangeTimeScale carries the new
        /// value to subscribers.
        /// </summary>
        public static void SetTimeScale(float timeScale)
        {
            TimeScale = timeScale;
            JEventHandler.ExecuteEvent("OnChangeTimeScale", TimeScale);
        }

        #region Main Background Editor Map Function

        /// <summary>
        /// Background edited in the scene; the editor-mode save, load and delete routines work
        /// under its CoinRoot and TrapRoot.
        /// </summary>
        public Parallax EditBackground;

        /// <summary>
        /// Writes every DrPickObject under EditBackground.CoinRoot with BinaryFormatter to
        /// CoinObjectDatas/&lt;stageName&gt;.bytes under Assets/Resources, deleting each coin once
        /// recorded; children without the component stay.
        /// </summary>
        public void SaveItemObjects(string stageName)
        {
            if (string.IsNullOrEmpty(stageName))
            {
                Debug.Log("DrScene_MainGame::SaveItemObjects - stageName IsNullOrEmpty !!");
                return;
            }

            var file = File.Create(Path.Combine(UnityEngine.Application.dataPath,
                "Resources/00. DataInfo/ObjectDatas/CoinObjectDatas/", stageName + ".bytes"));

            var bf = new BinaryFormatter();

            var drCoinInfos = new List<DrPickObjectData>();

            // The reverse walk stores coins last child first.
            for (int i = EditBackground.CoinRoot.childCount - 1; 0 <= i; i--)
            {
                var child = EditBackground.CoinRoot.GetChild(i);
                var coin = child.GetComponent<DrPickObject>();
                if (null == coin)
                {
                    continue;
                }

                // World position is stored as three floats, with the coin's bonus and respawn
                // time.
                drCoinInfos.Add(new DrPickObjectData
                {
                    SpawnPosition = new[]
                        {coin.transform.position.x, coin.transform.position.y, coin.transform.position.z},
                    BonusScore = coin.BonusScore,
                    RespawnTime = coin.RespawnTime
                });

                DestroyImmediate(child.gameObject);
            }

            bf.Serialize(file, drCoinInfos);
            file.Close();

            Debug.Log($"DrScene_MainGame::SaveItemObjects - {stageName} Succeeded");
        }

        /// <summary>
        /// Reads the prefab resource Coin_&lt;stageName&gt; rather than the .bytes list from
        /// SaveItemObjects, moves its coins under the chosen root and discards the shell.
        /// </summary>
        public void LoadItemObjects(string stageName, bool forEditor = false)
        {
            if (string.IsNullOrEmpty(stageName))
            {
                Debug.Log("DrScene_MainGame::LoadItemObjects - stageName IsNullOrEmpty !!");
                return;
            }

            // This clears only the in-game coin root, even in editor mode; the editor root is
            // cleared just below.
            DeleteAllItemObjects();

            string loadDataPath = "00. DataInfo/ObjectDatas/Coin_" + stageName;
            var loadObj = Resources.Load<GameObject>(loadDataPath);

            if (loadObj == null)
            {
                Debug.Log(loadDataPath + " - Data is Null");
                return;
            }

            var root = forEditor ? EditBackground.CoinRoot : _coinRoot.transform;

            if (forEditor)
            {
                var coinObjs = EditBackground.GetComponentsInChildren<DrPickObject>();
                foreach (var coinObj in coinObjs)
                {
                    var go =  coinObj.gameObject;
                    go.SetActive(false);
                    DestroyImmediate(go);
                }
            }

            var clone = Instantiate(loadObj);
            // Inactive coins are included here, unlike in the trap loader.
            var drCoins = clone.GetComponentsInChildren<DrPickObject>(true);
            foreach (var coin in drCoins)
            {
                var t = coin.transform;
                var position = t.localPosition;
                // Assigning parent keeps world position, so the local position is written back to
                // place each coin relative to the new root as it sat in the prefab.
                t.parent = root;
                t.localPosition = position;
            }

            // Destroyed immediately so the emptied shell does not linger until the frame ends.
            DestroyImmediate(clone);
            Debug.Log($"DrScene_MainGame::LoadItemObjects - {stageName} Succeeded");
        }

        /// <summary>
        /// Removes only children carrying DrPickObject from the in-game coin root.
        /// </summary>
        public void DeleteAllItemObjects()
        {
            if (null != _coinRoot)
            {
                for (int i = _coinRoot.transform.childCount - 1; 0 <= i; i--)
                {
                    var child = _coinRoot.transform.GetChild(i);
                    var coin = child.GetComponent<DrPickObject>();
                    if (null == coin)
                    {
                        continue;
                    }

                    DestroyImmediate(child.gameObject);
                }
            }
        }

        /// <summary>
        /// Moves each coin to a random lane, never jumping straight from Left to Right or back.
        /// Lane values 1-3 follow eLanePosition and index adjustment at random - 1.
        /// </summary>
        public void ShuffleItemObjects()
        {
            var prev = eLanePosition.None;
            // Local x offsets in lane order Left, Center, Right; each coin keeps its y and z.
            var adjustment = new[] { 2.000001f, 0f, -2f };
            int random = 0;

            for (int i = _coinRoot.transform.childCount - 1; 0 <= i; i--)
            {
                var child = _coinRoot.transform.GetChild(i);
                var coin = child.GetComponent<DrPickObject>();
                if (null == coin)
                {
                    continue;
                }

                var pos = coin.transform.localPosition;

                switch (prev)
                {
                    case eLanePosition.None:
                        // Integer Range excludes the upper bound, so (1, 4) gives any lane and (1,
                        // 3) gives Left or Center.
                        random = Random.Range(1, 4);
                        break;
                    case eLanePosition.Left:
                        random = Random.Range(1, 3);
                        break;
                    case eLanePosition.Center:
                        random = Random.Range(1, 4);
                        break;
                    case eLanePosition.Right:
                        random = Random.Range(2, 4);
                        break;
                }

                prev = (eLanePosition)random;
                pos.x = adjustment[random - 1];
                coin.transform.localPosition = pos;
            }
        }

        /// <summary>
        /// Same flow as SaveItemObjects for DrTrapObject: stores prefab type and world position in
        /// TrapObjectDatas/&lt;stageName&gt;.bytes and deletes each saved trap.
        /// </summary>
        public void SaveTrapObjects(string stageName)
        {
            if (string.IsNullOrEmpty(stageName))
            {
                Debug.Log("DrScene_MainGame::SaveTrapObjects - stageName IsNullOrEmpty !!");
                return;
            }

            var file = File.Create(Path.Combine(UnityEngine.Application.dataPath,
                "Resources/00. DataInfo/ObjectDatas/TrapObjectDatas/" + stageName + ".bytes"));

            var bf = new BinaryFormatter();

            var drTrapInfos = new List<DrTrapObjectData>();
            var trapRoot = EditBackground.TrapRoot;

            for (int i = trapRoot.childCount - 1; 0 <= i; i--)
            {
                var child = trapRoot.GetChild(i);
                var trap = child.GetComponent<DrTrapObject>();
                if (null == trap)
                {
                    continue;
                }

                drTrapInfos.Add(new DrTrapObjectData
                {
                    PrefabType = trap.PrefabType,
                    SpawnLocatoin = new[]
                        {trap.transform.position.x, trap.transform.position.y, trap.transform.position.z},
                });

                DestroyImmediate(child.gameObject);
            }

            bf.Serialize(file, drTrapInfos);
            file.Close();

            Debug.Log($"DrScene_MainGame::SaveTrapObjects - {stageName} Succeeded");
        }

        /// <summary>
        /// Clears the target root first, then loads prefab Trap_&lt;stageName&gt; and reparents its
        /// active traps, keeping their local positions.
        /// </summary>
        public void LoadTrapObjects(string stageName, bool forEditor = false)
        {
            if (string.IsNullOrEmpty(stageName))
            {
                Debug.Log("DrScene_MainGame::LoadTrapObject - stageName IsNullOrEmpty !!");
                return;
            }

            DeleteAllTrapObjects(forEditor);

            // Game mode needs _trapRoot, which exists only when the background had a Parallax.
            var root = forEditor ? EditBackground.TrapRoot : _trapRoot.transform;

            string loadDataPath = "00. DataInfo/ObjectDatas/Trap_" + stageName;
            var loadObj = Resources.Load<GameObject>(loadDataPath);

            if (loadObj == null)
            {
                Debug.LogWarning("[Path : " + loadDataPath + "] LoadData is not Valid !!");
                return;
            }

            var clone = Instantiate(loadObj);
            var drTraps = clone.GetComponentsInChildren<DrTrapObject>();

            foreach (var trap in drTraps)
            {
                var t = trap.transform;
                var position = t.localPosition;
                // SetParent keeps world position by default, so the local position is written
                // back.
                t.SetParent(root);
                t.localPosition = position;
            }

            DestroyImmediate(clone);
            Debug.Log($"DrScene_MainGame::LoadTrapObject - {stageName} Succeeded");
        }

        /// <summary>
        /// Rebuilds traps on the same spots with a fresh random prefab each: positions go into
        /// OriginPostion, the old traps are deleted, and a TrapPrefab is spawned at each saved
        /// spot.
        /// </summary>
        public void ShuffleTrapObjects()
        {
            var objs = new List<DrTrapObject>();
            for (int i = 0; i < _trapRoot.transform.childCount; i++)
            {
                // Every child of the trap root must carry DrTrapObject, since the result is used
                // without a null check.
                var trapObject = _trapRoot.transform.GetChild(i).GetComponent<DrTrapObject>();
                trapObject.OriginPostion = trapObject.transform.localPosition;
                objs.Add(trapObject);
            }

            var shuffle = new List<DrTrapObject>();
            for (int i = 0; i < objs.Count; i++)
            {
                shuffle.Add(objs[i]);
            }

            // The order only decides which new trap takes which spot; the set of spots is
            // unchanged.
            shuffle.Shuffle();

            DeleteAllTrapObjects();

            for (int i = 0; i < shuffle.Count; i++)
            {
                // Integer Random.Range(0, 3) yields 0, 1 or 2.
                var go = Instantiate(Setting.TrapPrefab[Random.Range(0, 3)], _trapRoot.transform);
                go.transform.localPosition = shuffle[i].OriginPostion;
            }
        }

        /// <summary>
        /// Clears traps from the editor root or the in-game root; children without DrTrapObject
        /// stay.
        /// </summary>
        public void DeleteAllTrapObjects(bool forEditor = false)
        {
            var root = forEditor ? EditBackground.TrapRoot : _trapRoot.transform;
            
            if (null != root)
            {
                for (int i = root.childCount - 1; 0 <= i; i--)
                {
                    var child = root.GetChild(i);
                    var trap = child.GetComponent<DrTrapObject>();
                    if (null == trap)
                    {
                        continue;
                    }

                    DestroyImmediate(child.gameObject);
                }
            }
        }

        #endregion Main Background Editor Map Function

        /// <summary>
        /// Restarts in place: immediate destruction removes the old actor, background and objects
        /// before OnEnable builds new ones in the same frame.
        /// </summary>
        public void Retry()
        {
            DestroyStageObjects(true);
            OnEnable();
        }
    }
}
