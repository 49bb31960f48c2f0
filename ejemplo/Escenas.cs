/*
 * Builds each named scene's object tree in code. Registrar hands Cargar to Motor as its scene
 * loader, and Cargar looks the scene up in Tabla. It puts the root scripts on one root object and
 * each own script on a child of it. Rellenar then fills every null public Component or GameObject
 * field with a child object named after the field and records it in Objetos. List scenes also get
 * ten tagged rows in Filas. Both collections are cleared on each load, so they hold only the
 * current scene, which Program finds by field name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes as Unity's build settings and scene files would hold them, built on the stand-in:
/// each script's public fields get the objects that the scene would give them.
/// </summary>
public static class Escenas
{
    /// <summary>
    /// Raiz types go on the root object, Propios each on a child named after its type, and Lista
    /// says whether ten list rows are made; a scene name not in the table makes Cargar throw
    /// KeyNotFoundException from the indexer.
    /// </summary>
    private static readonly Dictionary<string, (Type[] Raiz, Type[] Propios, bool Lista)> Tabla = new Dictionary<string, (Type[], Type[], bool)>
    {
        ["EscenaLogin"] = (new[] { typeof(LoginScr) }, new[] { typeof(ScriptTeclado), typeof(ScriptTecladoPass) }, false),
        ["EscenaColegios"] = (new[] { typeof(ColegiosScr), typeof(PanelNavegacionScr) }, new Type[0], true),
        ["EscenaAdmins"] = (new[] { typeof(AdminsScr), typeof(PanelNavegacionScr) }, new Type[0], true),
        ["EscenaAutorizados"] = (new[] { typeof(AutorizadosScr), typeof(ImportadorAutorizadosScr), typeof(PanelNavegacionScr) }, new Type[0], true),
        ["EscenaAvanzado"] = (new[] { typeof(AvanzadoScr), typeof(PanelNavegacionScr) }, new Type[0], false),
        ["EscenaClases"] = (new[] { typeof(ClasesScr), typeof(GeneradorInformesScr) }, new Type[0], true),
        ["EscenaProfeClases"] = (new[] { typeof(ClasesScr) }, new[] { typeof(ProfePasswordScr) }, true),
        ["EscenaAlumnos"] = (new[] { typeof(AlumnosScr), typeof(GeneradorInformesScr) }, new Type[0], true),
        ["EscenaProfeAlumnos"] = (new[] { typeof(ProfeAlumnosScr), typeof(GeneradorInformesScr) }, new Type[0], true),
        ["EscenaAutClase"] = (new[] { typeof(AutClaseScr) }, new Type[0], true),
    };

    /// <summary>The current scene's objects made for the scripts' fields, by field name, in the order made.</summary>
    public static readonly Dictionary<string, GameObject> Objetos = new Dictionary<string, GameObject>();
    /// <summary>
    /// The current scene's list rows Fila00 to Fila09; empty when the scene's Lista flag is false.
    /// </summary>
    public static readonly List<GameObject> Filas = new List<GameObject>();

    /// <summary>
    /// Main calls this before its first scene load, so that load reaches Cargar.
    /// </summary>
    public static void Registrar() => Motor.CargadorEscenas = Cargar;

    /// <summary>Runs frames until no coroutine waits and no scene is loading, ten seconds at most.</summary>
    public static void Esperar()
    {
        // Wall-clock deadline of ten seconds; the do-while runs at least one frame even when
        // nothing is busy.
        DateTime fin = DateTime.Now.AddSeconds(10);
        do
        {
            Motor.EjecutarFrame();
            // Gives other threads a moment between frames rather than spinning.
            Thread.Sleep(1);
        } while (Motor.Ocupado && DateTime.Now < fin);
    }

    public static void Cargar(string nombre)
    {
        // Cleared first so lookups by field name can only find objects of the scene being built.
        Objetos.Clear();
        Filas.Clear();
        (Type[] raiz, Type[] propios, bool lista) = Tabla[nombre];
        GameObject objRaiz = new GameObject(nombre);
        // A single group on the root, shared by every Toggle field whose name starts with
        // ToggleEs.
        ToggleGroup grupo = objRaiz.AddComponent<ToggleGroup>();
        // Carried across all scripts, so navigation links chain through the root scripts and then
        // the own scripts, in Tabla's order.
        Selectable anterior = null;
        foreach (Type tipo in raiz)
            Rellenar(objRaiz.AddComponent(tipo), objRaiz, grupo, ref anterior);
        foreach (Type tipo in propios)
        {
            GameObject obj = Hijo(objRaiz, tipo.Name);
            Component script = obj.AddComponent(tipo);
            if (script is ScriptTeclado teclado)
            {
                // Own scripts come after all root scripts, so TextUsuario and InputPassword are
                // already in Objetos when the keyboards are wired.
                teclado.CampoModificar = Objetos["TextUsuario"].GetComponent<InputField>();
                Teclas(obj, "ABCDEFGHIJKLMNOPQRSTUVWXYZÑ0123456789".Select(c => c.ToString()).Concat(new[] { ".", "´", "_", "<<", "⇑" }));
            }
            if (script is ScriptTecladoPass tecladoPass)
            {
                tecladoPass.CampoModificar = Objetos["InputPassword"].GetComponent<InputField>();
                Teclas(obj, "abcdefghijklmnopqrstuvwxyz0123456789!@#$%()+=".Select(c => c.ToString()).Concat(new[] { "<<", "⇑" }));
            }
            Rellenar(script, obj, grupo, ref anterior);
        }
        // Ten rows at most; i.ToString("00") names them Fila00 to Fila09, so ordering by name
        // gives creation order.
        for (int i = 0; lista && i < 10; i++)
            Filas.Add(Fila(objRaiz, i));
    }

    /// <summary>
    /// A Text field is the Text child of an InputField object named after the field; other UI fields
    /// get an object of their own. Selectables are linked up and down in the order declared.
    /// </summary>
    private static void Rellenar(Component script, GameObject padre, ToggleGroup grupo, ref Selectable anterior)
    {
        // MetadataToken order follows the declaration order of a class's fields, which fixes the
        // up/down links.
        foreach (FieldInfo campo in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(f => f.MetadataToken))
        {
            Type tipo = campo.FieldType;
            // Skips fields already set and fields that are neither a Component nor a GameObject,
            // such as strings or numbers.
            if (campo.GetValue(script) != null || (!typeof(Component).IsAssignableFrom(tipo) && tipo != typeof(GameObject))) continue;
            // A field name already in Objetos reuses that object, so two scripts with the same
            // field name share one object.
            if (!Objetos.TryGetValue(campo.Name, out GameObject obj))
            {
                obj = Objetos[campo.Name] = Hijo(padre, campo.Name);
                // A Text or InputField field gets an InputField with a child Text; the command
                // that types into a field finds it through the InputField, and a Text field
                // receives the child Text.
                if (tipo == typeof(Text) || tipo == typeof(InputField))
                {
                    obj.AddComponent<InputField>();
                    Hijo(obj, "Text").AddComponent<Text>();
                }
                else if (tipo != typeof(GameObject))
                {
                    // Any other Component type gets that component itself; a GameObject field gets
                    // a bare object.
                    obj.AddComponent(tipo);
                }
                // Canvases start hidden, and the printout lists a Canvas only while active, so a
                // screen shows one with SetActive(true).
                if (tipo == typeof(Canvas)) obj.SetActive(false);
                if (tipo == typeof(Toggle) && campo.Name.StartsWith("ToggleEs")) obj.GetComponent<Toggle>().group = grupo;
                Selectable sel = obj.GetComponent<Selectable>();
                if (sel != null)
                {
                    // Links the previous Selectable down to this one and this one up to it. For A,
                    // B and C this gives A.down=B, B.up=A, B.down=C and C.up=B, with the two ends
                    // left open.
                    if (anterior != null) (anterior.selectOnDown, sel.selectOnUp) = (sel, anterior);
                    anterior = sel;
                }
            }
            // GetComponentInChildren is needed for Text because the Text sits on the "Text" child,
            // not on the InputField object.
            campo.SetValue(script, tipo == typeof(GameObject) ? obj : tipo == typeof(Text) ? obj.GetComponentInChildren<Text>() : obj.GetComponent(tipo));
        }
    }

    /// <summary>A list row: an Image with three Texts, three Buttons (each with an Image) and a progress bar.</summary>
    private static GameObject Fila(GameObject padre, int i)
    {
        GameObject fila = Hijo(padre, "Fila" + i.ToString("00"));
        // ClasesScr finds rows by this tag, and takes Texto0 as the first Text (the label) and
        // Boton0 as the first Button (the open button).
        fila.tag = "ElementoListado";
        fila.AddComponent<Image>();
        for (int k = 0; k < 3; k++)
            Hijo(fila, "Texto" + k).AddComponent<Text>();
        for (int k = 0; k < 3; k++)
        {
            GameObject boton = Hijo(fila, "Boton" + k);
            boton.AddComponent<Button>();
            boton.AddComponent<Image>();
        }
        // Comes after the row's own Image and the three button Images, so it is the last Image,
        // which the printout reads for the progress.
        Hijo(fila, "BarraProgreso").AddComponent<Image>();
        return fila;
    }

    /// <summary>
    /// One Button per label, named "Tecla" plus the label, with a Text child showing the label;
    /// keys are not recorded in Objetos, so they are found by that Text.
    /// </summary>
    private static void Teclas(GameObject teclado, IEnumerable<string> etiquetas)
    {
        foreach (string etiqueta in etiquetas)
        {
            GameObject tecla = Hijo(teclado, "Tecla" + etiqueta);
            tecla.AddComponent<Button>();
            Hijo(tecla, "Text").AddComponent<Text>().text = etiqueta;
        }
        Hijo(teclado, "ButtonClose").AddComponent<Button>();
    }

    /// <summary>
    /// Setting transform.parent makes the new object a child, so it is reached by
    /// GetComponentsInChildren and by activeInHierarchy on the parent.
    /// </summary>
    private static GameObject Hijo(GameObject padre, string nombre)
    {
        GameObject obj = new GameObject(nombre);
        obj.transform.parent = padre.transform;
        return obj;
    }
}
