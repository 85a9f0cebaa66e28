// Stand-in for the Unity engine's UI system (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems), which can't be had here. Nothing is drawn: texts, images and
// buttons keep their settings, a button's click is sent by whoever plays the part of the
// pointer (the start or a test), and the event system keeps the selection.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>Persistent calls are part of the scene: Instantiate points them at the copy.</summary>
    [Serializable]
    public class UnityEvent
    {
        internal List<UnityAction> persistentCalls = new List<UnityAction>();

        public void Invoke()
        {
            foreach (var call in persistentCalls.ToArray())
                call();
        }
    }
}

namespace UnityEditor.Events
{
    /// <summary>How the editor wires a scene's buttons; the start builds its scene with it.</summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
        {
            unityEvent.persistentCalls.Add(call);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public struct ColorBlock
    {
        public Color highlightedColor;
    }

    public struct Navigation
    {
        public Selectable selectOnUp;
        public Selectable selectOnDown;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { highlightedColor = Color.white };
        public Navigation navigation;

        /// <summary>False when this or an enclosing CanvasGroup is not interactable.</summary>
        public bool IsInteractable()
        {
            if (!interactable)
                return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                    return false;
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition = 1;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject firstSelectedGameObject;
        private GameObject selected;

        private void OnEnable()
        {
            current = this;
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        public BaseInputModule currentInputModule
        {
            get
            {
                var module = GetComponent<BaseInputModule>();
                return module != null && module.isActiveAndEnabled ? module : null;
            }
        }

        public void SetSelectedGameObject(GameObject selection)
        {
            selected = selection;
        }
    }

    public abstract class BaseInputModule : MonoBehaviour
    {
    }

    public class StandaloneInputModule : BaseInputModule
    {
    }
}
