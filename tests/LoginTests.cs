/*
 * Covers the login screen: which scene and session values follow a login at each account level,
 * inputs refused before any request, server failures, keyboard focus and the two on-screen
 * keyboards. Scenes run frame by frame through Motor, so key presses go to EjecutarFrame, and a
 * login started by a key needs Escenas.Esperar to finish.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Servidor = ServidorAdmin.Servidor;

public class LoginTests : Prueba
{
    [Fact]
    public void ElLoginGuardaLaSesionYAbreLaEscenaDeSuNivel()
    {
        // The supervisor, level 2, lands on the schools list and the teacher, level 0, on their
        // classes; the email typed in upper case still matches, and the session keeps it
        // lower-cased.
        Entrar(Super);
        Assert.Equal("EscenaColegios", Motor.EscenaActual);
        Assert.Equal((1, 2, "Sara Supervisora"), (SesionScr.IdAdmin, (int)SesionScr.NivelAdmin, SesionScr.NombreAdmin));

        Entrar(Profe.ToUpper(), "Profesor2026");
        Assert.Equal("EscenaProfeClases", Motor.EscenaActual);
        Assert.Equal((3, 0, Profe), (SesionScr.IdAdmin, (int)SesionScr.NivelAdmin, SesionScr.EmailAdmin));
    }

    [Theory]
    [InlineData("", "Administra2026")]
    [InlineData("admin@colegio.test", "")]
    [InlineData("admin@colegio.test", "Admin|stra2026")]
    public void UnCampoVacioOConSeparadoresSeRechazaSinPreguntarAlServidor(string usuario, string password)
    {
        // Empty fields, or a pipe in either one, fail on the spot: Motor.Ocupado stays false, and
        // the wrong-password message is shown.
        Cargar("EscenaLogin");
        Escribir("TextUsuario", usuario);
        Escribir("InputPassword", password);
        Scr<LoginScr>().PulsarEntrar();
        Assert.False(Motor.Ocupado);
        Assert.Equal("¡Credenciales Incorrectas!", Texto("TextEstado"));
    }

    [Fact]
    public void UnaPasswordErroneaOUnErrorDelServidorSeMuestran()
    {
        Entrar(Admin, "Otra2026");
        Assert.Equal(("EscenaLogin", "¡Credenciales Incorrectas!"), (Motor.EscenaActual, Texto("TextEstado")));
        // After a refusal the connect button is usable again; with SinBaseDeDatos, a connection
        // error is shown instead.
        Assert.True(Scr<LoginScr>().BotonConectar.interactable);

        Servidor.SinBaseDeDatos = true;
        Entrar(Admin, "Administra2026");
        Assert.Equal(("EscenaLogin", "Error de conexión"), (Motor.EscenaActual, Texto("TextEstado")));
    }

    [Fact]
    public void TabYMayusTabMuevenElFocoYEnterEntra()
    {
        Cargar("EscenaLogin");
        // Tab moves from the user field to the password. Two Shift+Tab presses, with either Shift
        // key, go back past the user field to the connect button, so focus wraps around.
        EventSystem.current.SetSelectedGameObject(Campo("TextUsuario").gameObject);
        Motor.EjecutarFrame(KeyCode.Tab);
        Assert.Equal("InputPassword", EventSystem.current.currentSelectedGameObject.name);
        Motor.EjecutarFrame(KeyCode.Tab, KeyCode.LeftShift);
        Motor.EjecutarFrame(KeyCode.Tab, KeyCode.RightShift);
        Assert.Equal("BotonConectar", EventSystem.current.currentSelectedGameObject.name);

        Escribir("TextUsuario", Admin);
        Escribir("InputPassword", "Administra2026");
        // Keypad Enter submits like the button, and Esperar lets the login finish.
        Motor.EjecutarFrame(KeyCode.KeypadEnter);
        Escenas.Esperar();
        Assert.Equal("EscenaColegios", Motor.EscenaActual);
    }

    /// <summary>
    /// Finds each key by its label, ignoring case, and calls PulsarTecla through reflection, so one
    /// helper serves both keyboard scripts.
    /// </summary>
    private static void Teclas<T>(params string[] etiquetas) where T : MonoBehaviour
    {
        foreach (string etiqueta in etiquetas)
        {
            Button tecla = Scr<T>().GetComponentsInChildren<Button>().First(b => b.GetComponentInChildren<Text>()?.text.ToLower() == etiqueta.ToLower());
            typeof(T).GetMethod("PulsarTecla").Invoke(Scr<T>(), new object[] { tecla });
        }
    }

    [Fact]
    public void ElTecladoPoneMayusculasTildesYEspacios()
    {
        Cargar("EscenaLogin");
        // The user keyboard capitalises the first letter and the one after a period, shows its
        // labels in the case the next letter will take, joins the accent key with the next vowel,
        // types "_" as a space, and "<<" deletes the last character: J O S ´ E _ P . M X << gives
        // "José p.M".
        Teclas<ScriptTeclado>("J", "O", "S", "´", "E", "_", "P", ".", "M", "X", "<<");
        Assert.Equal("José p.M", Texto("TextUsuario"));
        Assert.Equal("m", Scr<ScriptTeclado>().GetComponentsInChildren<Text>().First(t => t.name == "Text" && t.text.ToLower() == "m").text);

        // On the password keyboard, ⇑ capitalises only the next letter, and "<<" removes the "!",
        // leaving "aB3".
        Teclas<ScriptTecladoPass>("a", "⇑", "B", "3", "!", "<<");
        Assert.Equal("aB3", Campo("InputPassword").text);
    }
}
