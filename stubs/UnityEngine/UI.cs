// Stand-in for Unity's UI and events: Text, Button, Toggle, Slider, UnityEvent with persistent
// listeners (those that a scene wires), the EventSystem and SceneManager.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public enum UnityEventCallState
    {
        Off,
        EditorAndRuntime,
        RuntimeOnly
    }

    public abstract class UnityEventBase
    {
        readonly List<UnityAction> persistent = new List<UnityAction>();
        readonly List<UnityEventCallState> states = new List<UnityEventCallState>();

        /// <summary>Stand-in only: wires a listener as a scene does; it runs before the others.</summary>
        public void AddPersistentListener(UnityAction call)
        {
            persistent.Add(call);
            states.Add(UnityEventCallState.RuntimeOnly);
        }

        public void SetPersistentListenerState(int index, UnityEventCallState state) => states[index] = state;

        /// <summary>A listener whose target object has been destroyed is skipped.</summary>
        protected static bool Alive(Delegate call) => !(call.Target is Object o) || o;

        protected void InvokePersistent()
        {
            for (var i = 0; i < persistent.Count; i++)
            {
                if (states[i] != UnityEventCallState.Off && Alive(persistent[i])) persistent[i]();
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void Invoke()
        {
            InvokePersistent();
            foreach (var call in listeners.ToList().Where(Alive)) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            foreach (var call in listeners.ToList().Where(Alive)) call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        bool _isOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        float _value;
        public float minValue;
        public float maxValue = 1;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get => _value;
            set
            {
                value = Math.Clamp(value, minValue, maxValue);
                if (_value == value) return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current => World.objects
            .Where(o => o.activeInHierarchy)
            .Select(o => o.GetComponent<EventSystem>())
            .FirstOrDefault(e => e != null && e.enabled);
    }

    public class BaseInputModule : MonoBehaviour
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>The scene is loaded at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => World.loading = sceneName;

        public static Scene GetActiveScene() => new Scene { name = World.activeScene };
    }
}
