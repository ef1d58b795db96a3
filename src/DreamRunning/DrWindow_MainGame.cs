/*
 * In-game HUD window that reads the current stage info from the main game scene every frame to
 * draw the timer, rolling score, distance and speed. Score and candy changes arrive as
 * "OnChangeScoreInfo" and "OnChangeItemCount" events, registered in OnEnable and removed in
 * OnDisable. Button handlers raise "OnClickButton" for the click sound, open or close popups, and
 * set the scene time scale to 0 or 1 along with the timer animator speed. PopUpResultWindow ends a
 * stage by recording progress on the server for non-guest users and showing the stars earned.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DreamRunning
{
    public class DrWindow_MainGame : DrWindowBase
    {
        /// <summary>
        /// The main game window's own popup slot, after ePopupType.Result.
        /// </summary>
        public enum eActivePopupType
        {
            BanPopUp = 11
        }

        [Serializable]
        public class NGuiSetting
        {
            public GameObject ReadyAnimUI;
            public GameObject StartAnimUI;
            public GameObject BlockUI;
        };

        [Serializable]
        public class NTimerInfo
        {
            public Text TimerText;
            public Animator TimerAnim;

            /// <summary>
            /// The timer animation starts frozen; Continue sets it to 1, and Help, Pause and the
            /// result popup freeze it again.
            /// </summary>
            public void Init()
            {
                TimerAnim.speed = 0;
            }

            public void Update(float remainTime)
            {
                // At zero or below the text keeps its last value instead of being rewritten.
                if (remainTime <= 0)
                    return;
                var intSec = (int)remainTime;
                var min = (intSec / 60).ToString();
                var sec = intSec % 60;
                // Pads seconds to two digits: 125.7 seconds gives intSec 125, min "2" and sec 5,
                // shown as "2 : 05".
                var secStr = sec < 10 ? (sec == 0 ? "00" : "0" + sec.ToString()) : sec.ToString();
                TimerText.text = min + " : " + secStr;
            }
        };

        [Serializable]
        public class NScoreInfo
        {
            /// <summary>
            /// Score shown on screen, moving from PrevScore toward Score.
            /// </summary>
            int _goalScore;
            public float ScoreTextDelay;
            public Text ScoreText;
            private Color _starDefaultColor = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
            private Color _starTargetColor = new Color(1f, 1f, 1f, 1f);
            public GameObject AnswerMark;
            public bool IsTracking;
            public float TrackingItv;
            public float TrackingDelay;

            private float _maxGaugeScore;
            private float[] _starGoalScores;

            private DrNetData_StageInfo _stageinfo;

            public void Init()
            {
                ScoreText.text = "";
                IsTracking = false;
                TrackingItv = 0;
                TrackingDelay = 0;

                // Star thresholds come out as 2000, 4000 and 7000 on a 10000 gauge.
                _maxGaugeScore = 10000;
                _starGoalScores = new[] { _maxGaugeScore * 0.2f, _maxGaugeScore * 0.4f, _maxGaugeScore * 0.7f };
                _stageinfo = DrNetDataCenter.GetCurrentStageInfo();
            }

            public void Update(float prevScore, float score, float deltaTime)
            {
                // The text shows the value computed on the previous frame, so the display lags one
                // frame behind _goalScore.
                ScoreText.text = _goalScore.ToString();

                ScoreTextDelay += deltaTime;
                // OnChangeScoreInfo resets ScoreTextDelay to 0, restarting the roll; Mathf.Lerp
                // clamps its factor, so with prevScore 100, score 300 and an eased value of 0.5
                // the display reads 200, and it reads 300 for any eased value of 1 or more.
                _goalScore = (int)Mathf.Lerp(prevScore, score, JUtil.GetEaseCurveValue(eEaseCurveType.EaseOutCirc, ScoreTextDelay, 1f));
            }
        }

        [Serializable]
        public class NItemInfo
        {
            public Text CandyCountText;
            public GameObject CandyImage;

            public void Init()
            {
                CandyCountText.text = "x 0";
            }
        }
        [Serializable]
        public class NResultInfo
        {
            public GameObject ResultPopupWindow;
            public GameObject Succeeded;
            public GameObject Failed;
            public Text ScoreText;
            public Text AnswerText;
            public Text WrongAnswerText;
            public Text QuestionText;
            public Text ListCountText;

            /// <summary>
            /// Three entries, matching the loop in PopUpResultWindow.
            /// </summary>
            public GameObject[] Stars = new GameObject[3];
        }

        [Serializable]
        public class NInputSetting
        {
            public Joystick Joystick;
        }

        public NGuiSetting GuiSetting = new NGuiSetting();
        public NTimerInfo TimerInfo = new NTimerInfo();
        public NScoreInfo ScoreInfo = new NScoreInfo();
        public NItemInfo ItemInfo = new NItemInfo();
        public NResultInfo ResultInfo = new NResultInfo();
        public NInputSetting InputSetting = new NInputSetting();

        public Text CurrentMoveDistanceText;
        public Text CurrentMoveSpeed;

        /// <summary>
        /// Casts the window's scene, so this window has to belong to a DrScene_MainGame.
        /// </summary>
        public DrScene_MainGame MainGame => (DrScene_MainGame)_scene;

        public void GameStartUIAnimation()
        {
            var sequence = DOTween.Sequence().SetId("GameStartAnimation");
            // Without auto-kill the sequence survives its completion and can still be found by its
            // id.
            sequence.SetAutoKill(false);

            GuiSetting.ReadyAnimUI.SetActive(true);
            // The ready prompt scales to 1 over one second, then after 0.2 seconds gives way to
            // the start prompt, which moves to local x 1500 over one second and scales X to 1 over
            // 0.2 seconds before a final 0.2-second wait; about 2.6 seconds in all.
            sequence.Append(GuiSetting.ReadyAnimUI.transform.DOScale(1f, 1.0f).SetEase(Ease.OutBack));
            // A callback in the sequence, since AppendInterval returns the same sequence and the
            // onComplete set further down would replace this one.
            sequence.AppendInterval(0.2f).AppendCallback(() =>
            {
                GuiSetting.ReadyAnimUI.SetActive(false);
                GuiSetting.StartAnimUI.SetActive(true);
            });
            sequence.Append(GuiSetting.StartAnimUI.transform.DOLocalMove(new Vector3(1500, 0, 0), 1f));
            sequence.Append(GuiSetting.StartAnimUI.transform.DOScaleX(1f, 0.2f).SetEase(Ease.InOutBack));

            // Runs once the whole sequence has played, hiding the start prompt.
            sequence.AppendInterval(0.2f).onComplete = () =>
            {
                GuiSetting.StartAnimUI.SetActive(false);
            };
        }

        /// <summary>
        /// Records a cleared stage on the server for non-guest users, freezes the timer animation,
        /// opens the result popup and shows stars by correct and wrong answer counts.
        /// </summary>
        public void PopUpResultWindow(bool isClear = true)
        {
            // 게스트 계정이 아니면 clear 목록에 추가합니다.
            if (!NetworkManager.isGuestLogin && isClear)
            {
                // The server call takes grade, stage and sub-stage as 1-based numbers, while
                // CheckNewRecord below receives the same values without the +1.
                NetworkManager.StageClear((int)DrNetDataCenter.Grade + 1,
                    (int)DrNetDataCenter.MainStage + 1,
                    (int)DrNetDataCenter.SubStage + 1);
            }

            TimerInfo.TimerAnim.speed = 0;

            ActivePopup(ePopupType.Result);
            ResultInfo.Succeeded.SetActive(isClear);
            ResultInfo.Failed.SetActive(!isClear);
            ResultInfo.ScoreText.text = MainGame.StageInfo.Score.ToString();
            ResultInfo.AnswerText.text = MainGame.StageInfo.CorrectAnswerCount.ToString();
            // Wrong answers are derived: 10 total with 7 correct shows 3.
            ResultInfo.WrongAnswerText.text = (MainGame.StageInfo.TotalAnswerCount - MainGame.StageInfo.CorrectAnswerCount).ToString();

            // 스타 카운트를 체크하고 서버에 베스트 기록을 갱신합니다.
            var count =
                StarDataManager.CheckStarCount(MainGame.StageInfo.CorrectAnswerCount,
                MainGame.StageInfo.TotalAnswerCount - MainGame.StageInfo.CorrectAnswerCount);

            // 게스트 계정이 아니면 클리어 기록을 추가합니다.
            if (!NetworkManager.isGuestLogin)
            {
                StarDataManager.Instance.CheckNewRecord((int)DrNetDataCenter.Grade,
                    (int)DrNetDataCenter.MainStage, (int)DrNetDataCenter.SubStage, count);
            }

            // count 개수만큼만 true
            for (int i = 0; i < 3; i++)
            {
                // A count of 2 shows stars 0 and 1 and hides star 2; a count of 0 hides all three.
                ResultInfo.Stars[i].SetActive(i < count);
            }
        }

        public override void OnEnable()
        {
            // The base class runs first, then the score and candy displays are reset before events
            // can update them.
            base.OnEnable();

            ScoreInfo.Init();
            ItemInfo.Init();

            JEventHandler.RegisterEvent("OnChangeScoreInfo", OnChangeScoreInfo);
            JEventHandler.RegisterEvent("OnChangeItemCount", OnChangeItemCount);
        }

        public override void OnDisable()
        {
            base.OnDisable();

            JEventHandler.UnregisterEvent("OnChangeScoreInfo", OnChangeScoreInfo);
            JEventHandler.UnregisterEvent("OnChangeItemCount", OnChangeItemCount);
        }

        public void Update()
        {
            TimerInfo.Update(MainGame.StageInfo.RemainTime);
            // DeltaTime here is the scene's static value, not Time.deltaTime; ScoreInfo adds it to
            // its roll timer.
            ScoreInfo.Update(
                MainGame.StageInfo.PrevScore,
                MainGame.StageInfo.Score, DrScene_MainGame.DeltaTime);

            // Distance and speed are truncated to whole numbers, so 12.9 shows as "12 m".
            CurrentMoveDistanceText.text = ((int)MainGame.StageInfo.CurrentMoveDistance).ToString() + " m";

            CurrentMoveSpeed.text = ((int)MainGame.BGMoveSpeed).ToString() + " m/s";
        }


        #region Game Button : Event

        public void OnChangeScoreInfo()
        {
            // Restarts the score roll from PrevScore and clears the tracking fields.
            ScoreInfo.ScoreTextDelay = 0;
            ScoreInfo.IsTracking = true;
            ScoreInfo.TrackingItv = 0;
            ScoreInfo.TrackingDelay = 0;
        }

        public void OnChangeItemCount()
        {
            ItemInfo.CandyCountText.text = "x " + MainGame.StageInfo.CandyItemCount.ToString();
        }

        public void OnClick_Help()
        {
            TimerInfo.TimerAnim.speed = 0;
            JEventHandler.ExecuteEvent("OnClickButton", "Help", eButtonType.Normal);
            ActivePopup(ePopupType.Help);

            // The game is frozen after the popup opens; OnClick_Continue restores scale 1.
            DrScene_MainGame.SetTimeScale(0);
        }

        public void OnClick_Pause()
        {
            TimerInfo.TimerAnim.speed = 0;
            JEventHandler.ExecuteEvent("OnClickButton", "Pause", eButtonType.Normal);
            ActivePopup(ePopupType.Pause);

            DrScene_MainGame.SetTimeScale(0);
        }

        public void OnClick_Home()
        {
            JEventHandler.ExecuteEvent("OnClickButton", "Home", eButtonType.Normal);
            DrRoot.Instance.FadeOut(() =>
            {
                JSceneManager.Instance.ChangeScene<DrScene_Lobby>().WrapErrors();
            });
        }
        
        public void OnClick_Continue()
        {
            // Resumes both the timer animation and the scene time scale that Help and Pause set to
            // zero.
            TimerInfo.TimerAnim.speed = 1;
            JEventHandler.ExecuteEvent("OnClickButton", "Continue", eButtonType.Normal);
            InactivePopup(false, 1);

            DrScene_MainGame.SetTimeScale(1);
        }

        public void OnClick_PrevPopUp()
        {
            JEventHandler.ExecuteEvent("OnClickButton", "PrevPopUp", eButtonType.Normal);
            InactivePopup(true, 1);
        }

        public void OnClick_PrevQuestion()
        {
            JEventHandler.ExecuteEvent("OnClickButton", "PrevQuestion", eButtonType.Normal);
            MainGame.Quiz.PrevQuizNote();
        }

        public void OnClick_NextQuestion()
        {
            JEventHandler.ExecuteEvent("OnClickButton", "NextQuestion", eButtonType.Normal);
            MainGame.Quiz.NextQuizNote();
        }

        public void OnClickRetry(GameObject go)
        {
            // Raises the "Home" button event for the click sound.
            JEventHandler.ExecuteEvent("OnClickButton", "Home", eButtonType.Normal);
            DrRoot.Instance.FadeOut(() =>
            {
                // Inside the fade callback, the lobby scene is requested first and the main game
                // scene right after, both once the overlay covers the screen.
                JSceneManager.Instance.ChangeScene<DrScene_Lobby>().WrapErrors();
                JSceneManager.Instance.ChangeScene<DrScene_MainGame>().WrapErrors();
            });
        }

        public void OnClickRankInfo(GameObject go)
        {
            // Opens the given object directly, without the click event or the popup helpers.
            go.SetActive(true);
        }

        public void OnClickCloseRankInfo()
        {
            JEventHandler.ExecuteEvent("OnClickButton", "RankInfo", eButtonType.Normal);
            // Closes the rank popup by indexing Setting.Popups with the enum value.
            Setting.Popups[(int)ePopupType.RankInfo].SetActive(false);
        }

        public void OnClickExit()
        {
            JEventHandler.ExecuteEvent("OnClickButton", "Exit", eButtonType.Normal);
            DrRoot.Instance.FadeOut(() =>
                {
                    JSceneManager.Instance.ChangeScene<DrScene_Lobby>().WrapErrors();
                    var lobby = DrRoot.Instance.Scene_Lobby.Window;
                    // After the lobby is requested, the lobby window's popup type is cleared
                    // before the sub-stage selection popup is opened on it.
                    lobby.CurrentPopupType = ePopupType.None;
                    lobby.ActivePopup(ePopupType.SubStageSelect);
                });
        }
        #endregion
    }
}
