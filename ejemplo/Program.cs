/*
 * Console driver for the screens. It registers the scene loader, loads EscenaLogin, then reads
 * commands a line at a time until end of input or "salir". Ejecutar picks the action by the first
 * word and finds objects by field name in Escenas.Objetos, or rows in Escenas.Filas. After each
 * command that succeeds, Escenas.Esperar runs frames and Mostrar prints the scene. Four exception
 * types from a bad command print "? " and the message.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part: loads the scenes, runs frames, and passes typed clicks and keys to the
/// screens, one command a line, then prints the screen.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Escenas.Registrar();
        SceneManager.LoadSceneAsync("EscenaLogin");
        // Runs the frames the first load needs before anything is printed.
        Escenas.Esperar();
        Mostrar();
        string linea;
        while ((linea = Console.ReadLine()) != null && linea.Trim() != "salir")
        {
            // RemoveEmptyEntries collapses repeated spaces, so "escribir  TextUsuario  ana   b"
            // gives four words and the typed text "ana b".
            string[] p = linea.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0) continue;
            try
            {
                // Exceptions of other types are not caught here and end the program.
                Ejecutar(p);
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is InvalidOperationException || e is FormatException)
            {
                Console.WriteLine("? " + e.Message);
                // Skips the wait and the printout, so a rejected command prints only its error.
                continue;
            }
            Escenas.Esperar();
            Mostrar();
        }
    }

    private static void Ejecutar(string[] p)
    {
        // Words from the third on, rejoined with single spaces; used as the typed text or as a key
        // label.
        string resto = string.Join(" ", p.Skip(2));
        switch (p[0])
        {
            case "escribir":
                InputField campo = Objeto(p[1]).GetComponent<InputField>() ?? throw new ArgumentException(p[1] + " no es un campo");
                campo.text = resto;
                // Selecting the field makes the printout mark it as focused.
                EventSystem.current.SetSelectedGameObject(campo.gameObject);
                break;
            case "pulsar":
                Pulsar(p[1], resto);
                break;
            case "fila":
                // The row number counts only active rows, as the printout numbers them. A number
                // out of range throws ArgumentOutOfRangeException, an ArgumentException, and a
                // non-number throws FormatException, so both are caught in Main.
                GameObject fila = Escenas.Filas.Where(f => f.activeInHierarchy).ElementAt(int.Parse(p[1]));
                // The button index follows child order Boton0 to Boton2; a bad index throws
                // IndexOutOfRangeException from the array.
                Button boton = fila.GetComponentsInChildren<Button>()[int.Parse(p[2])];
                if (!boton.interactable) throw new InvalidOperationException("ese botón no se puede pulsar");
                boton.onClick.Invoke();
                break;
            case "marcar":
            case "desmarcar":
                (Objeto(p[1]).GetComponent<Toggle>() ?? throw new ArgumentException(p[1] + " no es un toggle")).isOn = p[0] == "marcar";
                break;
            case "tecla":
                // Key names are parsed ignoring case, e.g. "tecla return escape", and all of them
                // go to one frame; an unknown name makes Enum.Parse throw ArgumentException.
                Motor.EjecutarFrame(p.Skip(1).Select(t => Enum.Parse<KeyCode>(t, true)).ToArray());
                break;
            default:
                throw new ArgumentException("órdenes: escribir, pulsar, fila, marcar, desmarcar, tecla, salir");
        }
    }

    /// <summary>Calls a public method of a script in the scene, as a scene button does; a keyboard's key goes by its label.</summary>
    private static void Pulsar(string nombre, string etiqueta)
    {
        // Accepts "Script.Method" or just "Method"; only the last part is looked up as the method.
        string[] partes = nombre.Split('.');
        // DeclaredOnly keeps methods inherited from MonoBehaviour out, so only a script's own
        // public methods match.
        var candidatos = Motor.Componentes<MonoBehaviour>()
            .Where(s => partes.Length == 1 || s.GetType().Name == partes[0])
            .Select(s => (Script: s, Metodo: s.GetType().GetMethod(partes.Last(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)))
            .Where(c => c.Metodo != null).ToList();
        // Exactly one match is needed; when several scripts have the method, the message asks for
        // the Script.Method form.
        if (candidatos.Count != 1)
            throw new ArgumentException(candidatos.Count == 0 ? "no hay " + nombre : "varios scripts tienen " + nombre + ": Script." + nombre);
        (MonoBehaviour script, MethodInfo metodo) = candidatos[0];
        // Every parameter gets the same Button: the first one under the script whose child Text
        // equals etiqueta, ignoring case. With no such button, First throws
        // InvalidOperationException; a method without parameters gets an empty array.
        object[] args = metodo.GetParameters().Select(_ => (object)script.GetComponentsInChildren<Button>()
            .First(b => string.Equals(b.GetComponentInChildren<Text>()?.text, etiqueta, StringComparison.OrdinalIgnoreCase))).ToArray();
        try
        {
            metodo.Invoke(script, args);
        }
        catch (TargetInvocationException e)
        {
            // A failure inside the called method is only logged, so the loop still waits and
            // prints, unlike a bad command.
            Debug.LogException(e.InnerException);
        }
    }

    private static GameObject Objeto(string nombre) =>
        Escenas.Objetos.TryGetValue(nombre, out GameObject obj) ? obj : throw new ArgumentException("no hay " + nombre);

    /// <summary>
    /// The scene's name, each shown Text (the focused one marked), the shown buttons (a greyed one marked),
    /// each shown row with its pressable buttons, colour and progress, and the shown Canvases.
    /// </summary>
    private static void Mostrar()
    {
        Console.WriteLine("== " + Motor.EscenaActual + " ==");
        // Adds " ◂" after the object the EventSystem has selected.
        string Foco(GameObject obj) => obj == EventSystem.current.currentSelectedGameObject ? " ◂" : "";
        // Lists objects with an InputField and a Text child in Objetos' order. Newlines show as "
        // / ", so "CLASES DE\nAna" prints as "CLASES DE / Ana".
        foreach (var (nombre, obj) in Escenas.Objetos.Select(o => (o.Key, o.Value)))
        {
            Text texto = obj.GetComponentInChildren<Text>();
            if (obj.GetComponent<InputField>() != null && texto != null) Console.WriteLine(nombre + ": " + texto.text.Replace("\n", " / ") + Foco(obj));
        }
        // Active objects with a Button, or with no Behaviour at all, such as GameObject fields;
        // InputFields and Canvases are Behaviours and are left out here.
        var mandos = Escenas.Objetos.Where(o => o.Value.activeInHierarchy && (o.Value.GetComponent<Button>() != null || o.Value.GetComponent<Behaviour>() == null))
            .Select(o => o.Key + (o.Value.GetComponent<Button>()?.interactable == false ? "(gris)" : "") + Foco(o.Value));
        Console.WriteLine("botones: " + string.Join(" ", mandos));
        int n = 0;
        foreach (GameObject fila in Escenas.Filas.Where(f => f.activeInHierarchy))
        {
            string textos = string.Join(" | ", fila.GetComponentsInChildren<Text>().Select(t => t.text));
            // Indices of the row's pressable buttons, e.g. "0 2" when Boton1 is greyed, matching
            // the numbers the row command takes.
            string botones = string.Join(" ", fila.GetComponentsInChildren<Button>().Select((b, i) => b.interactable ? i.ToString() : null).Where(b => b != null));
            // Printed only when not white, as 0–255 hex with Math.Round: (1, 0.5, 0) gives 255,
            // 128, 0, shown as #FF8000.
            Color color = fila.GetComponent<Image>().color;
            // The last Image is the progress bar that Fila adds after the button Images; a fill of
            // 0.25 prints "progreso 25%", and a full bar prints nothing.
            float progreso = fila.GetComponentsInChildren<Image>().Last().fillAmount;
            Console.WriteLine("fila " + n++ + ": " + textos + "  [botones " + botones + "]"
                + (color.Equals(Color.white) ? "" : $"  color #{(int)Math.Round(color.r * 255):X2}{(int)Math.Round(color.g * 255):X2}{(int)Math.Round(color.b * 255):X2}")
                + (progreso < 1 ? $"  progreso {progreso * 100:0}%" : ""));
        }
        foreach (string canvas in Escenas.Objetos.Where(o => o.Value.activeInHierarchy && o.Value.GetComponent<Canvas>() != null).Select(o => o.Key))
            Console.WriteLine("(" + canvas + " abierto)");
    }
}
