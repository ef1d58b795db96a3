/*
 * Base window that can lock its buttons and raise a focus event, plus a loading window and the
 * window manager. ButtonLock disables all child buttons and starts a timed coroutine stored by id.
 * ButtonUnlock stops it early, while a timeout re-enables the buttons and calls an error action.
 * The group methods disable only buttons that share a parent name with the selected object. Static
 * list helpers add, list and remove child items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Scripting;
using UnityEngine.UI;

namespace Zensator
{
    [Preserve]
    public class JWindow_base : JObject, IPointerDownHandler, IEventSystemHandler
    {
        public static string GuiPath { get; set; }

        /// <summary>
        /// Calls GetComponent on each access. SetPosition instead uses the copy cached in Awake.
        /// </summary>
        public RectTransform RectTransform
        {
            get
            {
                return GetComponent<RectTransform>();
            }
        }

        public virtual void Open()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the window rather than destroying it, and does nothing when there is no
        /// JWindowManager instance.
        /// </summary>
        public virtual void Close()
        {
            var jwindowManager = JSingleton<JWindowManager>.Instance;
            if (jwindowManager != null)
                jwindowManager.CloseWindow(this, false);
        }

        /// <summary>
        /// Returns the new active state: true when the window has just opened.
        /// </summary>
        public virtual bool ToggleOpenClose()
        {
            bool activeSelf = gameObject.activeSelf;
            gameObject.SetActive(!activeSelf);
            return !activeSelf;
        }

        public virtual bool ToggleOpenClose(GameObject go)
        {
            var activeSelf = go.activeSelf;
            go.SetActive(!activeSelf);
            return !activeSelf;
        }

        public override void Awake()
        {
            base.Awake();
            _rectTransform = GetComponent<RectTransform>();
        }

        public virtual void SetPosition(Vector3 pos)
        {
            _rectTransform.anchoredPosition = pos;
        }

        public virtual void RefreshData()
        {
        }

        public virtual void FadeEnd()
        {
        }

        /// <summary>
        /// The timeout is 10 seconds by default.
        /// </summary>
        public long ButtonLock(Action error_action = null)
        {
            return ButtonLock(10, error_action);
        }
        
        public virtual long ButtonLock(float wait_time, Action error_action = null)
        {
            long coroutine_id = JUtil.CreateUniqueId();
            // StartCoroutine runs DisableButton before it returns. WaitForSeconds always yields,
            // so the id is added here before the coroutine can remove it.
            var coroutine = StartCoroutine(OverlapButtonCoroutine(new OverlapInfo
            {
                _wait_time = wait_time,
                _error_action = error_action,
                _coroutine_id = coroutine_id
            }));
            _overlap_coroutine.Add(coroutine_id, coroutine);
            return coroutine_id;
        }

        /// <summary>
        /// Returns false when a pending lock was found and released, and true when the id was
        /// unknown or had already timed out.
        /// </summary>
        public virtual bool ButtonUnlock(long coroutine_id, bool enable_button = true)
        {
            if (_overlap_coroutine.ContainsKey(coroutine_id))
            {
                var coroutine = _overlap_coroutine[coroutine_id];
                StopCoroutine(coroutine);
                if (enable_button)
                {
                    EnableButton();
                }
                _overlap_coroutine.Remove(coroutine_id);
                return false;
            }
            return true;
        }

        private IEnumerator OverlapButtonCoroutine(OverlapInfo overlap_info)
        {
            DisableButton();
            yield return new WaitForSeconds(overlap_info._wait_time);
            EnableButton();
            // The error action runs only when the wait runs out, not after ButtonUnlock.
            overlap_info._error_action?.Invoke();
            _overlap_coroutine.Remove(overlap_info._coroutine_id);
        }

        public void DisableButton()
        {
            foreach (var button in gameObject.GetComponentsInChildren<Button>())
            {
                button.interactable = false;
            }
        }

        public void EnableButton()
        {
            foreach (var button in gameObject.GetComponentsInChildren<Button>())
            {
                button.interactable = true;
            }
        }

        /// <summary>
        /// Works from the UI object the EventSystem has selected. If that object's parent name is
        /// unknown, the groups are rebuilt first.
        /// </summary>
        public void DisableGroupButton()
        {
            var currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
            if (currentSelectedGameObject == null)
            {
                return;
            }
            var parent = currentSelectedGameObject.transform.parent;
            if (!_button_groups.ContainsKey(parent.name))
            {
                SetGroupButton();
            }
            foreach (var button in _button_groups[parent.name])
            {
                button.interactable = false;
            }
            // Only the last disabled group is remembered for EnableGroupButton.
            _disable_group_name = parent.name;
        }

        public void EnableGroupButton()
        {
            if (_disable_group_name != null)
            {
                foreach (var button in _button_groups[_disable_group_name])
                {
                    button.interactable = true;
                }
            }
            _disable_group_name = null;
        }

        /// <summary>
        /// Groups are keyed by parent name, so buttons under different parents that share a name
        /// end up in one group.
        /// </summary>
        public void SetGroupButton()
        {
            _button_groups.Clear();
            foreach (var button in gameObject.GetComponentsInChildren<Button>())
            {
                if (!(button.transform.parent == null))
                {
                    GameObject parent = button.transform.parent.gameObject;
                    if (!_button_groups.ContainsKey(parent.name))
                    {
                        _button_groups.Add(parent.name, new List<Button>());
                    }
                    _button_groups[parent.name].Add(button);
                }
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (UsingFocusWindow)
            {
                OnFocusWindow?.Invoke(this);
            }
        }

        public static void ClearListItem(Transform parentTM)
        {
            JUtil.DestroyAllChildren(parentTM, false);
        }

        public static T AddListItem<T>(GameObject prefab, Transform parentTM, bool resetTM = true) where T : JListItem_base
        {
            // The item is made without a parent and then attached with SetParent. resetTM then
            // zeroes its local position and sets its scale to 1.
            var itemObject = Instantiate(
                prefab,
                Vector3.zero,
                Quaternion.identity,
                null);
            // This is null when the prefab has no T component.
            var item = itemObject.GetComponent<T>();
            
            itemObject.transform.SetParent(parentTM);
            if (resetTM)
            {
                itemObject.transform.localPosition = Vector3.zero;
                itemObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            return item;
        }

        /// <summary>
        /// A lazy iterator that skips children without a T component.
        /// </summary>
        public static IEnumerable<T> GetListItems<T>(Transform parentTM) where T : JListItem_base
        {
            for (var i = 0; i < parentTM.childCount; i++)
            {
                var item = parentTM.GetChild(i).GetComponent<T>();
                if (item != null)
                {
                    yield return item;
                }
            }
            yield break;
        }

        public static void RemoveListItem<T>(Transform parentTM, Func<T, bool> pred) where T : JListItem_base
        {
            // pred is called only on children that carry a T component.
            for (var i = parentTM.childCount - 1; i >= 0; i--)
            {
                var item = parentTM.GetChild(i).GetComponent<T>();
                if (!(item == null) && pred(item))
                {
                    Destroy(item.gameObject);
                }
            }
        }

        /// <summary>
        /// Raised from OnPointerDown on any window with UsingFocusWindow set, passing that window.
        /// </summary>
        public static Action<JWindow_base> OnFocusWindow;

        public bool BringToFront = true;

        public bool UsingFocusWindow = true;

        protected RectTransform _rectTransform;

        private Dictionary<long, Coroutine> _overlap_coroutine = new();

        private Dictionary<string, List<Button>> _button_groups = new();

        private string _disable_group_name;
        private class OverlapInfo
        {
            public float _wait_time;
            public Action _error_action;
            public long _coroutine_id;
        }
    }
}

namespace Zensator
{
    /// <summary>
    /// A loading window with a progress bar, reachable through Instance once Awake has run. It
    /// resets to 0 % each time it is enabled.
    /// </summary>
    public class JWindow_Loading : JWindow_base
    {
        public override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public void OnEnable()
        {
            LoadingSlider.value = 0f;
            LoadingPercent.text = "0 %";
        }

        /// <summary>
        /// Expects a fraction from 0 to 1. For example, 0.456 puts 0.456 on the slider and shows
        /// "46 %".
        /// </summary>
        public void SetProgress(float progress)
        {
            LoadingSlider.value = progress;
            LoadingPercent.text = string.Format("{0:0} %", progress * 100f);
        }

        public static JWindow_Loading Instance;

        public Slider LoadingSlider;

        public Text LoadingPercent;
    }
}

namespace Zensator
{
    /// <summary>
    /// Closes windows: hides them, or destroys them.
    /// </summary>
    public class JWindowManager : JSingleton<JWindowManager>
    {
        /// <summary>
        /// JWindow_base.Close passes false, so a closed window keeps its state and can be shown
        /// again with Open.
        /// </summary>
        public void CloseWindow(JWindow_base window, bool destroy)
        {
            if (destroy)
                Destroy(window.gameObject);
            else
                window.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Base of the items that JWindow_base's list calls add, find and remove.
    /// </summary>
    public class JListItem_base : JObject
    {
    }
}
