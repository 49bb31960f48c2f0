/*
 * Drives the authorised-email screens through the Prueba helpers: it logs in as the supervisor or
 * admin account, presses script methods and reads back the visible rows, fields and toggles. Where
 * it matters, each check on the screen is paired with a check on Servidor.D, the server
 * replacement's in-memory data, so both the display and the stored record are confirmed. The first
 * class reaches the global list from the schools screen and also imports a list file from the
 * Listados folder, which has its Log.txt of skipped lines. The second class loads the per-class
 * scene after placing a class in the session.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Servidor = ServidorAdmin.Servidor;

public class AutorizadosTests : Prueba
{
    /// <summary>
    /// Logs in, opens the email screen from the schools screen and runs an empty search, so every
    /// row is listed before the test goes on; Scr uses Single, so each script must have exactly one
    /// live instance when it is pressed.
    /// </summary>
    private static void Abrir(string email)
    {
        Entrar(email);
        Pulsar<ColegiosScr>(s => s.PulsarBotonAdministrarEmails());
        Pulsar<AutorizadosScr>(s => s.PulsarBotonBuscar());
    }

    [Fact]
    public void BuscaUnaFilaPorEmailConSuEstado()
    {
        Abrir(Super);
        // With no filter, five emails are listed in this order; column 0 is the email and column 1
        // the state text.
        Assert.Equal(new[] { "familia.gomez@correo.test", "familia.ruiz@correo.test", "familia.saez@correo.test", "profesor@colegio.test", "tutora.tajo@colegio.test" }, Columna());
        Assert.Equal(new[] { "ACTIVO", "INACTIVO", "ACTIVO", "ACTIVO", "ACTIVO" }, Columna(1));
        // The filter is typed in upper case and holds only a fragment, yet it still leaves just
        // familia.ruiz, so the match ignores case.
        Escribir("FiltroEmail", "FAMILIA.R");
        Pulsar<AutorizadosScr>(s => s.PulsarBotonBuscar());
        Assert.Equal(new[] { "familia.ruiz@correo.test" }, Columna());
        // Row buttons 0 and 1 (delete and edit, as the later presses show) are usable for the
        // supervisor; after logging in as the admin, both are disabled.
        Assert.True(Boton(0, 0).interactable && Boton(0, 1).interactable);

        Abrir(Admin);
        Assert.False(Boton(0, 0).interactable || Boton(0, 1).interactable);
    }

    [Fact]
    public void AnyadirEditarYBorrar()
    {
        Abrir(Super);
        // Saving a new entry with an empty email is refused with a status message.
        Pulsar<AutorizadosScr>(s => s.PulsarBotonAnyadir());
        Pulsar<AutorizadosScr>(s => s.PulsarBotonGuardar());
        Assert.Equal("Se debe rellenar el email", Texto("TextEditStatus"));
        Escribir("EditEmail", "nueva@correo.test");
        // A new entry from this screen is stored with IdClase 0 and enabled, and EsProfesor
        // follows the toggle.
        Toggle("ToggleEsProfesor").isOn = true;
        Pulsar<AutorizadosScr>(s => s.PulsarBotonGuardar());
        Assert.False(Abierto("CanvasEdit"));
        Assert.Contains(Servidor.D.Autorizados, a => a.Email == "nueva@correo.test" && a.IdClase == 0 && a.EsProfesor == 1 && a.Habilitado == 1);
        // Adding the same email again is refused with a duplicate message; Cancelar then closes
        // the dialog without saving.
        Pulsar<AutorizadosScr>(s => s.PulsarBotonAnyadir());
        Escribir("EditEmail", "nueva@correo.test");
        Pulsar<AutorizadosScr>(s => s.PulsarBotonGuardar());
        Assert.Equal("Ya existe este email en la base de datos", Texto("TextEditStatus"));
        Pulsar<AutorizadosScr>(s => s.PulsarBotonCancelar());

        Pulsar<AutorizadosScr>(s => s.PulsarBotonBuscar());
        PulsarFila(4, 1);
        Assert.Equal(("EDITAR EMAIL AUTORIZADO", "profesor@colegio.test"), (Texto("TextEditTitulo"), Texto("EditEmail")));
        Assert.True(Toggle("ToggleEsProfesor").isOn && Toggle("ToggleHabilitado").isOn);
        // Clearing Habilitado and saving shows INACTIVO in the row and sets Habilitado to 0 on
        // every stored record with that email, whatever its class.
        Toggle("ToggleHabilitado").isOn = false;
        Pulsar<AutorizadosScr>(s => s.PulsarBotonGuardar());
        Assert.Equal("INACTIVO", Columna(1)[4]);
        Assert.All(Servidor.D.Autorizados.Where(a => a.Email == "profesor@colegio.test"), a => Assert.Equal(0, a.Habilitado));

        // Button 0 of row 0 opens the delete confirmation; confirming closes it and drops
        // familia.gomez from the refreshed list.
        PulsarFila(0, 0);
        Pulsar<AutorizadosScr>(s => s.PulsarBorrarConfirmar());
        Assert.False(Abierto("CanvasBorrar"));
        Assert.DoesNotContain("familia.gomez@correo.test", Columna());
    }

    [Fact]
    public void LaImportacionAutorizaPorClaseYAnotaLoQueSalta()
    {
        // The import button is hidden for the admin account and shown for the supervisor.
        Abrir(Admin);
        Assert.False(Scr<AutorizadosScr>().BotonImportarLista.gameObject.activeSelf);
        Abrir(Super);
        Assert.True(Scr<AutorizadosScr>().BotonImportarLista.gameObject.activeSelf);

        // In the list file, a line of digits sets the class for the emails after it (2, then 3).
        // Empty lines are skipped without logging, and emails are stored lower-cased, so Nuevo.Uno
        // becomes nuevo.uno. Only the repeat in class 2 and the line without an at sign are
        // counted and logged.
        File.WriteAllLines(Path.Combine(Carpeta, "Listados", "EmailsAutorizados.txt"),
            new[] { "2", "Nuevo.Uno@correo.test", "", "profesor@colegio.test", "sin-arroba", "3", "nuevo.dos@correo.test" });
        Pulsar<ImportadorAutorizadosScr>(s => s.ImportarListado());
        Assert.Equal("2 emails se han ignorado. Ver 'Log.txt'", Texto("TextEditStatus"));
        Assert.Equal(new[] { "profesor@colegio.test ya está autorizado en esa clase y se ha ignorado", "sin-arroba no tiene un formato de correo válido y se ha ignorado" },
            File.ReadAllLines(Path.Combine(Carpeta, "Listados", "Log.txt")));
        Assert.Contains(Servidor.D.Autorizados, a => a.Email == "nuevo.uno@correo.test" && a.IdClase == 2 && a.Habilitado == 1 && a.EsProfesor == 0);
        Assert.Contains(Servidor.D.Autorizados, a => a.Email == "nuevo.dos@correo.test" && a.IdClase == 3);

        // A file with no class line puts its emails in class 1, and when nothing is skipped, no
        // Log.txt exists afterwards.
        File.WriteAllLines(Path.Combine(Carpeta, "Listados", "EmailsAutorizados.txt"), new[] { "nuevo.tres@correo.test" });
        Pulsar<ImportadorAutorizadosScr>(s => s.ImportarListado());
        Assert.Equal("Todos los emails autorizados correctamente", Texto("TextEditStatus"));
        Assert.False(File.Exists(Path.Combine(Carpeta, "Listados", "Log.txt")));
        Assert.Contains(Servidor.D.Autorizados, a => a.Email == "nuevo.tres@correo.test" && a.IdClase == 1);

        // A list that can't be read doesn't block the next import, and a save that fails is noted.
        File.Delete(Path.Combine(Carpeta, "Listados", "EmailsAutorizados.txt"));
        Pulsar<ImportadorAutorizadosScr>(s => s.ImportarListado());
        File.WriteAllLines(Path.Combine(Carpeta, "Listados", "EmailsAutorizados.txt"), new[] { "nuevo.cuatro@correo.test" });
        // With SinBaseDeDatos set, the save fails, so the email is counted as ignored and logged
        // with the server-error reason.
        Servidor.SinBaseDeDatos = true;
        Pulsar<ImportadorAutorizadosScr>(s => s.ImportarListado());
        Assert.Equal("1 emails se han ignorado. Ver 'Log.txt'", Texto("TextEditStatus"));
        Assert.Equal(new[] { "nuevo.cuatro@correo.test no se ha podido autorizar por un error del servidor" },
            File.ReadAllLines(Path.Combine(Carpeta, "Listados", "Log.txt")));
    }
}

public class AutClaseTests : Prueba
{
    /// <summary>
    /// Each test starts logged in as the supervisor on the per-class scene; class 1 is placed in
    /// the session before the scene loads, and the title and list come from it.
    /// </summary>
    public AutClaseTests()
    {
        Entrar(Super);
        SesionScr.ClaseSeleccionada = new Clase { Id = 1, NombreClase = "1º ESO A" };
        Cargar("EscenaAutClase");
    }

    [Fact]
    public void ListaLosDeLaClaseConLosProfesoresEnRosa()
    {
        Assert.Equal("USUARIOS AUTORIZADOS\n1º ESO A", Texto("TextTitulo"));
        // Only the class 1 records are listed, and the row colour marks the role: pale cyan (0.75,
        // 1, 1) for non-teachers and pink (1, 0.875, 1) for teachers.
        Assert.Equal(new[] { "familia.gomez@correo.test", "familia.ruiz@correo.test", "profesor@colegio.test" }, Columna());
        Assert.Equal(new[] { new Color(0.75f, 1, 1), new Color(0.75f, 1, 1), new Color(1, 0.875f, 1) },
            Filas().Select(f => f.GetComponent<UnityEngine.UI.Image>().color));
        Assert.True(Boton(0, 0).interactable && Boton(0, 1).interactable);

        // Entrar loads the login scene, so the class scene is loaded again, and for the admin its
        // row buttons are disabled.
        Entrar(Admin);
        Cargar("EscenaAutClase");
        Assert.False(Boton(0, 0).interactable || Boton(0, 1).interactable);
    }

    [Fact]
    public void AnyadirEditarYBorrarEnLaClase()
    {
        Pulsar<AutClaseScr>(s => s.PulsarBotonAnyadir());
        // tutor@colegio is refused as malformed; the corrected address is stored in the session's
        // class 1 as a non-teacher.
        Escribir("EditEmail", "tutor@colegio");
        Pulsar<AutClaseScr>(s => s.PulsarBotonGuardar());
        Assert.Equal("El formato del email no es válido", Texto("TextEditStatus"));
        Escribir("EditEmail", "tutora.tajo@colegio.test");
        Pulsar<AutClaseScr>(s => s.PulsarBotonGuardar());
        Assert.False(Abierto("CanvasEdit"));
        Assert.Contains(Servidor.D.Autorizados, a => a.Email == "tutora.tajo@colegio.test" && a.IdClase == 1 && a.EsProfesor == 0);
        // An email already in this class is refused with its own message, worded differently from
        // the global screen's duplicate message.
        Pulsar<AutClaseScr>(s => s.PulsarBotonAnyadir());
        Escribir("EditEmail", "familia.gomez@correo.test");
        Pulsar<AutClaseScr>(s => s.PulsarBotonGuardar());
        Assert.Equal("Este email ya está autorizado en esta clase", Texto("TextEditStatus"));
        Pulsar<AutClaseScr>(s => s.PulsarBotonCancelar());

        // Here the edit dialog is titled for the role only; turning EsProfesor on updates the
        // single stored record and turns row 0 pink.
        PulsarFila(0, 1);
        Assert.Equal("EDITAR ROL", Texto("TextEditTitulo"));
        Toggle("ToggleEsProfesor").isOn = true;
        Pulsar<AutClaseScr>(s => s.PulsarBotonGuardar());
        Assert.Equal(1, Servidor.D.Autorizados.Single(a => a.Email == "familia.gomez@correo.test").EsProfesor);
        Assert.Equal(new Color(1, 0.875f, 1), Filas()[0].GetComponent<UnityEngine.UI.Image>().color);

        PulsarFila(2, 0);
        Assert.Equal("profesor@colegio.test", Texto("TextBorrarNombre"));
        Pulsar<AutClaseScr>(s => s.PulsarBorrarConfirmar());
        Assert.Equal(new[] { 2, 3 }, Servidor.D.Autorizados.Where(a => a.Email == "profesor@colegio.test").Select(a => a.IdClase));
    }
}
