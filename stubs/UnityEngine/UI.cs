// Stand-in for Unity's UI and event system (not Unity): only the members that the game's scripts,
// the example and the tests use. The host wires each Button's onClick and sets the selected object.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();
        /// <summary>Set by the host on a click.</summary>
        public GameObject currentSelectedGameObject;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        Material instance;
        public Sprite sprite;
        public float fillAmount = 1;
        public Color color = Color.white;
        public Material material { get => instance ??= new Material { name = name }; set => instance = value; }
        internal override Component CloneComponent()
        {
            var c = (Image)base.CloneComponent();
            c.instance = instance?.Copy();
            return c;
        }
    }

    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }
}
