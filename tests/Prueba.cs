using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Servidor = ServidorAdmin.Servidor;

/// <summary>
/// Each test starts the server replacement with its seed data laid anew, and loads scenes with the
/// example's loader, as the program does, in a folder of its own for the files the screens write.
/// </summary>
public abstract class Prueba
{
    protected const string Super = "supervisora@colegio.test", Admin = "admin@colegio.test", Profe = "profesor@colegio.test";
    protected static readonly string Carpeta = Path.Combine(Path.GetTempPath(), "pruebas-admin");

    protected Prueba()
    {
        Servidor.Iniciar();
        Escenas.Registrar();
        if (Directory.Exists(Carpeta)) Directory.Delete(Carpeta, true);
        Directory.CreateDirectory(Path.Combine(Carpeta, "Listados"));
        Directory.SetCurrentDirectory(Carpeta);
        SesionScr.CargarUltimoFiltroCole = false;
    }

    protected static void Cargar(string escena)
    {
        SceneManager.LoadSceneAsync(escena);
        Escenas.Esperar();
    }

    /// <summary>Logs in through LoginScr; the password is the seeded one of that account.</summary>
    protected static void Entrar(string email, string password = null)
    {
        Cargar("EscenaLogin");
        Campo("TextUsuario").text = email;
        Campo("InputPassword").text = password ?? Servidor.D.Cuentas.First(c => c.Email == email).Password;
        Pulsar<LoginScr>(s => s.PulsarEntrar());
    }

    /// <summary>What a scene button does: calls the script's method, then runs frames until the screen is done.</summary>
    protected static void Pulsar<T>(Action<T> accion)
    {
        accion(Scr<T>());
        Escenas.Esperar();
    }

    protected static T Scr<T>() => Motor.Componentes<T>().Single();
    protected static InputField Campo(string nombre) => Escenas.Objetos[nombre].GetComponent<InputField>();
    protected static Toggle Toggle(string nombre) => Escenas.Objetos[nombre].GetComponent<Toggle>();

    /// <summary>The field's Text, or null while it is hidden.</summary>
    protected static string Texto(string nombre) => Escenas.Objetos[nombre].GetComponentInChildren<Text>()?.text;

    protected static bool Abierto(string canvas) => Escenas.Objetos[canvas].activeInHierarchy;
    protected static GameObject[] Filas() => Escenas.Filas.Where(f => f.activeInHierarchy).ToArray();
    protected static string[] Columna(int texto = 0) => Filas().Select(f => f.GetComponentsInChildren<Text>()[texto].text).ToArray();
    protected static Button Boton(int fila, int boton) => Filas()[fila].GetComponentsInChildren<Button>()[boton];

    protected static void PulsarFila(int fila, int boton)
    {
        Boton(fila, boton).onClick.Invoke();
        Escenas.Esperar();
    }

    protected static void Escribir(string campo, string texto) => Campo(campo).text = texto;
}
