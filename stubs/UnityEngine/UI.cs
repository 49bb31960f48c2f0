// Stand-in for Unity: the UI controls, their events and the event system's selection.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> oyentes = new List<UnityAction>();
        public void AddListener(UnityAction call) => oyentes.Add(call);
        public void Invoke() { foreach (UnityAction a in oyentes.ToList()) a(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; set; } = new EventSystem();
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
        private float relleno = 1f;

        /// <summary>Kept between 0 and 1, as Unity does.</summary>
        public float fillAmount { get => relleno; set => relleno = Math.Clamp(value, 0f, 1f); }
    }

    /// <summary>Navigation is explicit: the host links each control to the ones above and below it.</summary>
    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Selectable selectOnUp, selectOnDown;
        public Selectable FindSelectableOnUp() => selectOnUp;
        public Selectable FindSelectableOnDown() => selectOnDown;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class ToggleGroup : Behaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    public class Toggle : Selectable
    {
        private bool encendido;
        private ToggleGroup grupo;

        public ToggleGroup group
        {
            get => grupo;
            set { grupo?.toggles.Remove(this); grupo = value; grupo?.toggles.Add(this); }
        }

        /// <summary>Turning one on turns off the others of its group.</summary>
        public bool isOn
        {
            get => encendido;
            set
            {
                encendido = value;
                if (value && grupo != null)
                    foreach (Toggle t in grupo.toggles.Where(t => t != this)) t.encendido = false;
            }
        }
    }

    public class InputField : Selectable
    {
        private string texto = "";

        /// <summary>What is typed also shows in the field's child Text.</summary>
        public string text
        {
            get => texto;
            set
            {
                texto = value ?? "";
                Text hijo = transform.hijos.Select(h => h.GetComponent<Text>()).FirstOrDefault(t => t != null);
                if (hijo != null) hijo.text = texto;
            }
        }

        /// <summary>A click selects the field; no caret is drawn here.</summary>
        public void OnPointerClick(PointerEventData eventData) => EventSystem.current.SetSelectedGameObject(gameObject);
    }
}
