/*
 * Base class for UI windows that show one pop-up at a time from an inspector-filled array indexed
 * by ePopupType. Enabling the window shows PostWindow, hides every pop-up and resets the current
 * and previous types to None. Disabling hides them again. ActivePopup and InactivePopup share
 * those two fields as a one-step history. Opening a pop-up moves the current type into previous.
 * Closing restores the previous type and then derives a new previous type from enum order. Each
 * change also asks DrRoot to turn the UI blur on behind the visible pop-up, or off when none is
 * left.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Zensator.DreamRunning
{
    public class DrWindowBase : MonoBehaviour
    {
        [Serializable]
        public class NSetting
        {
            /// <summary>
            /// Needs one entry for each ePopupType above None, at the index equal to that value.
            /// Init skips null entries, but the open and close methods index the array without a
            /// null check.
            /// </summary>
            public GameObject[] Popups;

            public void Init()
            {
                foreach (GameObject item in Popups)
                {
                    if (null != item) item.SetActive(false);
                }
            }
        }
        public NSetting Setting = new NSetting();
        /// <summary>
        /// PostWindow. 뒤쪽을 가려준다.
        /// </summary>
        public GameObject PostWindow = null;
        /// <summary>
        /// 현재 열린 팝업창.
        /// </summary>
        protected ePopupType _prevPopupType = ePopupType.None;
        protected ePopupType _currentPopupType = ePopupType.None;
        public ePopupType CurrentPopupType
        {
            get { return _currentPopupType; }
            set { _currentPopupType = value; }
        }
        protected JScene _scene = null;
        public virtual JScene Scene
        {
            get => _scene;
            set { _scene = value; }
        }
        /// <summary>
        /// 팝업의 상태를 초기화.
        /// </summary>
        public virtual void OnEnable()
        {
            if (null != PostWindow) PostWindow.SetActive(true);
            if (null != Setting) Setting.Init();
            // Both types go back to None because Init has just hidden every pop-up, so no old
            // history survives a re-enable.
            _prevPopupType = _currentPopupType = ePopupType.None;
        }
        public virtual void OnDisable()
        {
            if (null != PostWindow) PostWindow.SetActive(false);
            if (null != Setting) Setting.Init();
        }
        /// <summary>
        /// 팝업창을 활성 시킨다.
        /// </summary>
        /// <param name="openPopupType">열고 싶은 팝업 type.</param>
        public void ActivePopup(ePopupType openPopupType)
        {
            // A repeated open of the pop-up already shown changes nothing, so the history is kept.
            if (openPopupType == _currentPopupType) return;
            _prevPopupType = _currentPopupType;
            _currentPopupType = openPopupType;

            if (_prevPopupType > ePopupType.None)
                Setting.Popups[(int)_prevPopupType].SetActive(false);
            if (_currentPopupType > ePopupType.None)
                Setting.Popups[(int)_currentPopupType].SetActive(true);
            if (_currentPopupType > ePopupType.None)
            {
                // The blur is given the pop-up's parent and the sibling slot just before the
                // pop-up, clamped to 0. For example, sibling index 3 gives 2, and index 0 gives 0.
                DrRoot.Instance.SetUIBlur(true, Setting.Popups[(int)_currentPopupType].transform.parent,
                    Mathf.Max(Setting.Popups[(int)_currentPopupType].transform.GetSiblingIndex() - 1, 0),
                    5f);
            }
            else
            {
                DrRoot.Instance.SetUIBlur(false, null, 0, 5f);
            }
        }

        /// <summary>
        /// 현재 열려진 팝업을 닫는다.
        /// </summary>
        /// <param name="prevPopupActive">이전 팝업활성화 유무.</param>
        public void InactivePopup(bool prevPopupActive = true, int step = 1)
        {
            if (_currentPopupType > ePopupType.None)
                Setting.Popups[(int)_currentPopupType].SetActive(false);
            // If prevPopupActive is false, or no previous type lies above None, the blur is turned
            // off and no pop-up stays shown.
            if (prevPopupActive && _prevPopupType > ePopupType.None)
            {
                Setting.Popups[(int)_prevPopupType].SetActive(true);

                DrRoot.Instance.SetUIBlur(true, Setting.Popups[(int)_prevPopupType].transform.parent,
                    Mathf.Max(Setting.Popups[(int)_prevPopupType].transform.GetSiblingIndex() - 1, 0),
                    5f);
            }
            else
            {
                DrRoot.Instance.SetUIBlur(false, null, 0, 5f);
            }
            _currentPopupType = _prevPopupType;
            // The new previous type is not real history. It is the enum value step places below
            // the new current type, with -1 as the floor. For example, current 4 with step 1 gives
            // 3, and with step 100 gives -1.
            _prevPopupType = (ePopupType)Mathf.Max(-1, (int)_currentPopupType - step);
        }
    }
}
