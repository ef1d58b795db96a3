// Stand-in for Unity's UI (UnityEngine.UI), event system (UnityEngine.EventSystems), UnityEngine.SceneManagement
// (only has to exist) and UnityEngine.Scripting ([Preserve]). Plain replacements written from the game's calls:
// components that hold what the screen would show; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public Material material;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    /// <summary>Every enabled selectable is listed in allSelectablesArray.</summary>
    public class Selectable : MonoBehaviour
    {
        private static readonly List<Selectable> _all = new();

        public bool interactable = true;

        public static Selectable[] allSelectablesArray => _all.ToArray();

        protected virtual void OnEnable() => _all.Add(this);

        protected virtual void OnDisable() => _all.Remove(this);

        /// <summary>The selectable below this one that is nearest in line with it, or null.</summary>
        public Selectable FindSelectableOnDown()
        {
            Selectable best = null;
            var bestScore = 0f;
            foreach (var s in _all)
            {
                var d = s.transform.position - transform.position;
                if (s == this || !s.interactable || d.y >= 0)
                    continue;
                var score = -d.y / d.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = s;
                }
            }
            return best;
        }
    }

    public class Button : Selectable
    {
    }

    public class Slider : Selectable
    {
        public float value;
    }

    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            Password
        }

        public string text = "";
        public ContentType contentType;

        /// <summary>A click selects the field for typing.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (null != EventSystem.current)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    /// <summary>Keeps the selected object; the one enabled last is current.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        protected void OnEnable()
        {
            current = this;
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer = null)
        {
            currentSelectedGameObject = selected;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}
