// Stand-in for Unity: game objects, their components and the hierarchy that holds them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string name => gameObject.name;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        /// <summary>The object itself first, then each parent up to the root.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Behaviour : Component { }

    public class Canvas : Behaviour { }

    public class Transform : Component
    {
        private Transform padre;
        internal readonly List<Transform> hijos = new List<Transform>();

        /// <summary>Setting it moves the object under its new parent, or to the scene's roots.</summary>
        public Transform parent
        {
            get => padre;
            set
            {
                if (padre == null) Motor.Raices.Remove(gameObject); else padre.hijos.Remove(this);
                padre = value;
                if (padre == null) Motor.Raices.Add(gameObject); else padre.hijos.Add(this);
            }
        }
    }

    public class GameObject
    {
        public string name;
        public string tag = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        private readonly List<Component> componentes = new List<Component>();

        /// <summary>A new object goes into the loaded scene, at its root.</summary>
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            Motor.Raices.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Outside a scene load, an active object's new behaviour gets its Awake at once.</summary>
        public Component AddComponent(Type tipo)
        {
            Component c = (Component)Activator.CreateInstance(tipo);
            c.gameObject = this;
            componentes.Add(c);
            if (c is MonoBehaviour b && transform != null && activeInHierarchy && !Motor.Cargando) Motor.Despertar(b);
            return c;
        }

        public T GetComponent<T>() => componentes.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponents<T>() => componentes.OfType<T>().ToArray();
        public Component GetComponent(Type tipo) => componentes.FirstOrDefault(tipo.IsInstanceOfType);

        /// <summary>Active objects only, this one included, in hierarchy order.</summary>
        public T[] GetComponentsInChildren<T>() => Recorrer(this).SelectMany(o => o.componentes.OfType<T>()).ToArray();

        internal static IEnumerable<GameObject> Recorrer(GameObject raiz)
        {
            if (!raiz.activeInHierarchy) yield break;
            yield return raiz;
            foreach (Transform h in raiz.transform.hijos.ToList())
                foreach (GameObject o in Recorrer(h.gameObject)) yield return o;
        }

        /// <summary>Deactivating stops the coroutines below; activating wakes behaviours that never had Awake.</summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value && !Motor.Cargando)
                foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>()) Motor.Despertar(b);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Motor.Raices.ToList().SelectMany(Recorrer).Where(o => o.tag == tag).ToArray();
    }
}
