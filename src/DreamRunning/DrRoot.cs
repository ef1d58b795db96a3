/*
 * Scene-level root that sets the static Instance, loads data info from the JSON asset and prepares
 * offline data in Awake, then switches to the scene named in Setting.StartScene in Start. It also
 * owns the blur and fade overlay images used by other windows. While it is enabled, it plays a
 * click sound for every "OnClickButton" event.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DreamRunning
{
    public class DrRoot : MonoBehaviour
    {
        #region Data
        [Serializable]
        public class NManager
        {
            public JSceneManager SceneManager;
            public JSoundManager SoundManager;
            public DrScene_Lobby Scene_Lobby;
            public DrScene_MainGame Scene_MainGame;
        }

        [Serializable]
        public class NSetting
        {
            public bool Sound = true;
            public GameObject StartingPoint;
            public int StartStage = 1;
            public float GameSpeed = 1;
            /// <summary>
            /// Scene name passed unchanged to the scene manager in Start.
            /// </summary>
            public string StartScene = "DrScene_Lobby";

            public TextAsset DataInfoJson;
        }
        [Serializable]
        public class NResourceSetting
        {
        }
        #endregion

        #region Singleton
        public static DrRoot Instance;
        #endregion

        #region Editor UI
        public NManager Manager = new NManager();
        public NSetting Setting = new NSetting();
        public NResourceSetting ResourceSetting = new NResourceSetting();
        #endregion

        #region Properties
        public DrScene_Lobby Scene_Lobby => Manager.Scene_Lobby;
        public DrScene_MainGame Scene_MainGame => Manager.Scene_MainGame;

        public Image UIBlurImage;
        public Image FadeInOutImage;
        #endregion

        #region Loop
        public void Awake()
        {
            Instance = this;
            // 데이터 인포를 읽어들입니다.
            DrDataInfoManager.LoadAll(Setting.DataInfoJson);
            // 가상 데이터 (오프라인)을 초기화 합니다.
            DrNetDataCenter.InitVirtualDatas();
        }

        public void OnEnable()
        {
            // The fade overlay starts hidden, and FadeIn treats a hidden overlay as already faded
            // in.
            FadeInOutImage.gameObject.SetActive(false);
            JEventHandler.RegisterEvent<string, eButtonType>("OnClickButton", OnClick_Button);
        }

        public void OnDisable()
        {
            JEventHandler.UnregisterEvent<string, eButtonType>("OnClickButton", OnClick_Button);
        }

        public void Start()
        {
            changeStartScene();
        }
        #endregion

        private void changeStartScene()
        {
            Manager.SceneManager.ChangeScene(Setting.StartScene).WrapErrors();
        }
        /// <summary>
        /// Moves the blur image under parent at siblingIndex when a parent is given and sets its
        /// shader radius; turning blur off only hides the image and leaves it where it was placed.
        /// </summary>
        public void SetUIBlur(bool active, Transform parent = null, int siblingIndex = 0, float radius = 5)
        {
            if (active)
            {
                if(null != parent)
                {
                    UIBlurImage.transform.SetParent(parent);

                    UIBlurImage.transform.SetSiblingIndex(siblingIndex);
                }
                UIBlurImage.material.SetFloat("_Radius", radius);

            }
            UIBlurImage.gameObject.SetActive(active);
        }
        #region Action Animation | 화면 오브젝트 모션 컨트롤
        public void FadeOut(Action onComplete = null)
        {
            FadeInOutImage.gameObject.SetActive(true);
            // Shows the overlay and fades it to full alpha over one second; onComplete runs after
            // the tween ends, so callers switch scenes while the screen is fully covered.
            FadeInOutImage.DOFade(1, 1f).SetEase(Ease.InCirc).onComplete = () =>
            {
                if (null != onComplete)
                {
                    onComplete();
                }
            };
        }

        public void FadeIn(Action onComplete = null)
        {
            // When the overlay is hidden there is nothing to fade, so onComplete runs at once.
            if (false == FadeInOutImage.gameObject.activeSelf)
            {
                if (null != onComplete)
                {
                    onComplete();
                    return;
                }
            }
            else
                FadeInOutImage.DOFade(0, 1).SetEase(Ease.InCirc).onComplete = () =>
                {
                    if (null != onComplete)
                    {
                        onComplete();
                    }
                    // The overlay is hidden only after onComplete has run at the end of the
                    // one-second fade to zero alpha.
                    FadeInOutImage.gameObject.SetActive(false);
                };
        }

        public void OnClick_Button(string log, eButtonType buttonType)
        {
            // Plays the same sound for every button event; the log text and button type are not
            // used.
            JSoundManager.Instance.PlayEffectSync("ButtonClick", 0.9f);
        }
        #endregion

    }
}
