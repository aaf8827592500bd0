// Stand-in for the game engine's UI (Text, Button, InputField, their events) and for TextMeshPro text.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>
    /// This stub has only AddListener and Invoke; Unity's UnityEvent also offers RemoveListener and
    /// RemoveAllListeners.
    /// </summary>
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action listener) => listeners.Add(listener);
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T>
    {
        readonly List<Action<T>> listeners = new List<Action<T>>();
        public void AddListener(Action<T> listener) => listeners.Add(listener);
        public void Invoke(T value) { foreach (var l in listeners.ToArray()) l(value); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.black;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();

        /// <summary>A click on the shown button runs its listeners only while it is interactable.</summary>
        public bool Click()
        {
            if (!interactable || !isActiveAndEnabled) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class InputField : Behaviour
    {
        public string text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Behaviour
    {
        public string text = "";
        public UnityEngine.Color color = UnityEngine.Color.white;
    }
}
