// Stand-in for Unity's events, UI, event system and scene manager: clicks and pointer events reach
// an object only where Unity's raycast would; a scene is built by the host's registered builder.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (var listener in _listeners.ToList())
                listener();
        }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();

        /// <summary>As in Unity, no click gets through while a CanvasGroup above does not allow interaction.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            for (var parent = transform; parent != null; parent = parent.parent)
                if (parent.GetComponent<CanvasGroup>() is CanvasGroup group && !group.interactable)
                    return;
            if (interactable)
                onClick.Invoke();
        }
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Slider : MonoBehaviour
    {
        public float minValue;
        public float maxValue;
        public float value;
    }

    public class Text : MonoBehaviour
    {
        public string text;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

    public static class EventSystem
    {
        /// <summary>
        /// Whether Unity's raycast would reach the object: active, its Image a raycast target, and
        /// under no CanvasGroup that blocks no raycasts.
        /// </summary>
        public static bool RaycastHits(GameObject target)
        {
            if (!target.activeInHierarchy || target.GetComponent<Image>() is Image image && !image.raycastTarget)
                return false;
            for (var parent = target.transform; parent != null; parent = parent.parent)
                if (parent.GetComponent<CanvasGroup>() is CanvasGroup group && !group.blocksRaycasts)
                    return false;
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>How each scene is built; the host registers them.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        /// <summary>Ends every object of the scene and builds the named scene again.</summary>
        public static void LoadScene(string sceneName)
        {
            foreach (var gameObject in Engine.Objects.ToList())
                gameObject.End();
            Engine.Destroyed.Clear();
            Scenes[sceneName]();
        }
    }
}

namespace UnityEngine.UIElements
{
}
