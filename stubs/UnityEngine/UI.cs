// Stand-in for Unity's UI, Events, EventSystems and SceneManagement namespaces: the members the
// scripts use and nothing more.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public int fontSize = 14;

        /// <summary>Its lines at the font size, plus the spacing between them.</summary>
        public float preferredHeight => (text.Split('\n').Length) * fontSize * 1.15f;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> Listeners = new List<UnityAction>();

        public void AddListener(UnityAction _call) => Listeners.Add(_call);

        public void Invoke()
        {
            foreach (UnityAction _call in Listeners.ToArray())
                _call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class PointerEventData { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
