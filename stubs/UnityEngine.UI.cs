// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events): the components the phone app
// builds, with a click that the example host can give. Nothing renders.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>As Il2CppInterop's: a wrapped delegate that converts from System.Action.</summary>
    public class UnityAction
    {
        readonly Action action;
        UnityAction(Action action) => this.action = action;
        public static implicit operator UnityAction(Action action) => new(action);
        public void Invoke() => action();
    }

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var call in listeners.ToArray()) call.Invoke(); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : MonoBehaviour
    {
        public string text;
        public Font font;
        public int fontSize;
        public Color color;
        public TextAnchor alignment;
        public FontStyle fontStyle;
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new();
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
    }
}
