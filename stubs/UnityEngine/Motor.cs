// Stand-in for Unity: the engine's frame loop, behaviours' lifecycle, coroutines and scene switching.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool despierto, iniciado;

        /// <summary>Runs the coroutine to its first yield at once; the engine resumes it frame by frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { rutina = routine, dueño = this };
            if (Motor.Avanzar(c)) Motor.Corrutinas.Add(c);
            return c;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator rutina;
        internal MonoBehaviour dueño;
        internal int frame;
        internal double hasta;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float segundos;
        public WaitForSeconds(float seconds) { segundos = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        private volatile bool hecho;
        public bool isDone { get => hecho; internal set => hecho = value; }
    }

    /// <summary>
    /// What the host drives: it registers how a scene is built, then runs frames. Scene objects are
    /// created under Raices while CargadorEscenas runs.
    /// </summary>
    public static class Motor
    {
        public static Action<string> CargadorEscenas;
        public static string EscenaActual { get; private set; }
        public static int Frame { get; private set; }
        internal static readonly List<GameObject> Raices = new List<GameObject>();
        internal static readonly List<Coroutine> Corrutinas = new List<Coroutine>();
        internal static readonly HashSet<KeyCode> Teclas = new HashSet<KeyCode>();
        internal static bool Cargando;
        private static string escenaPedida;
        private static AsyncOperation cargaPedida;
        private static readonly Stopwatch reloj = Stopwatch.StartNew();

        /// <summary>True while a coroutine waits, a scene is to be loaded or a behaviour awaits its Start.</summary>
        public static bool Ocupado => Corrutinas.Count > 0 || escenaPedida != null || Activos().Any(b => !b.iniciado);

        /// <summary>Every component of that type in the scene, shown or hidden, in hierarchy order.</summary>
        public static T[] Componentes<T>()
        {
            IEnumerable<GameObject> Todos(GameObject o) => new[] { o }.Concat(o.transform.hijos.SelectMany(h => Todos(h.gameObject)));
            return Raices.ToList().SelectMany(Todos).SelectMany(o => o.GetComponents<T>()).ToArray();
        }

        internal static AsyncOperation PedirEscena(string nombre)
        {
            escenaPedida = nombre;
            return cargaPedida = new AsyncOperation();
        }

        /// <summary>
        /// One frame, with those keys down: Start for new behaviours, Update for all, then the waiting
        /// coroutines; at its end a requested scene replaces the current one.
        /// </summary>
        public static void EjecutarFrame(params KeyCode[] teclas)
        {
            Frame++;
            Teclas.UnionWith(teclas);
            MonoBehaviour[] activos = Activos();
            foreach (MonoBehaviour b in activos.Where(b => !b.iniciado))
            {
                b.iniciado = true;
                Llamar(b, "Start");
            }
            foreach (MonoBehaviour b in activos.Where(b => b.gameObject.activeInHierarchy)) Llamar(b, "Update");
            Teclas.Clear();

            double ahora = reloj.Elapsed.TotalSeconds;
            foreach (Coroutine c in Corrutinas.ToList())
            {
                if (!Corrutinas.Contains(c)) continue;
                if (!c.dueño.gameObject.activeInHierarchy) { Corrutinas.Remove(c); continue; }
                bool lista = c.rutina.Current switch
                {
                    WaitForSeconds _ => ahora >= c.hasta,
                    AsyncOperation op => op.isDone,
                    _ => Frame > c.frame,
                };
                if (lista && !Avanzar(c)) Corrutinas.Remove(c);
            }

            if (escenaPedida != null) CargarEscena();
        }

        private static void CargarEscena()
        {
            string nombre = escenaPedida;
            escenaPedida = null;
            Corrutinas.Clear();
            Raices.Clear();
            EventSystem.current.SetSelectedGameObject(null);
            Cargando = true;
            try { CargadorEscenas(nombre); }
            finally { Cargando = false; }
            EscenaActual = nombre;
            foreach (MonoBehaviour b in Activos()) Despertar(b);
            cargaPedida.isDone = true;
        }

        private static MonoBehaviour[] Activos() => Raices.ToList().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>()).ToArray();

        internal static void Despertar(MonoBehaviour b)
        {
            if (b.despierto || !b.gameObject.activeInHierarchy) return;
            b.despierto = true;
            Llamar(b, "Awake");
        }

        /// <summary>Steps a coroutine; false once it has ended. An exception is logged and ends it, as in Unity.</summary>
        internal static bool Avanzar(Coroutine c)
        {
            try
            {
                if (!c.rutina.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            c.frame = Frame;
            if (c.rutina.Current is WaitForSeconds w) c.hasta = reloj.Elapsed.TotalSeconds + w.segundos;
            return true;
        }

        private static void Llamar(MonoBehaviour b, string mensaje)
        {
            MethodInfo m = b.GetType().GetMethod(mensaje, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try { m?.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame the current scene goes and this one is loaded.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => Motor.PedirEscena(sceneName);
    }
}
