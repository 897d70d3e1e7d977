// Stand-in for Unity's UI, events and event system (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems): only the members the game's scripts and the host call.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
        /// <summary>
        /// Unity's Button.image is its target graphic taken as an Image, which may sit on another
        /// object; here it is the Image on the button's own object.
        /// </summary>
        public Image image => GetComponent<Image>();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        readonly List<(Object target, string method, object argument)> persistent = new List<(Object, string, object)>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        /// <summary>Removes the listeners added at run time; the editor's calls stay.</summary>
        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>A call as the editor wires it: a method of a target by name, with its argument.</summary>
        public void AddPersistentListener(Object target, string method, object argument = null) => persistent.Add((target, method, argument));

        public void Invoke()
        {
            foreach (var (target, method, argument) in persistent.ToList())
            {
                MethodInfo m = Host.Method(target.GetType(), method);
                try { m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { argument }); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            }
            foreach (UnityAction call in listeners.ToList()) call();
        }

        internal UnityEvent Copy(Dictionary<Object, Object> map)
        {
            var copy = new UnityEvent();
            foreach (var (target, method, argument) in persistent)
                copy.persistent.Add((map.TryGetValue(target, out Object mapped) ? mapped : target, method, argument));
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public int pointerId;
        public Vector2 position;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>Calls the calls wired to pointer down and pointer up.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public UnityEvent pointerDown = new UnityEvent(), pointerUp = new UnityEvent();
        public void OnPointerDown(PointerEventData eventData) => pointerDown.Invoke();
        public void OnPointerUp(PointerEventData eventData) => pointerUp.Invoke();
    }
}
