/*
 * Drives the admin-accounts screen through its UI and checks both what it shows and the accounts
 * held in ServidorAdmin.Servidor.D. Each test signs in with one of the Prueba accounts, reaches
 * the screen through the schools screen and a search, then presses buttons, types into fields and
 * flips toggles before it asserts on texts, table columns and stored accounts. Together the tests
 * pin down paging, which rows each level may edit or delete, the order of the save checks, and how
 * the level comes from the toggle group.
 */
using System.Linq;
using ServidorAdmin;
using Xunit;
using Servidor = ServidorAdmin.Servidor;

public class AdminsTests : Prueba
{
    /// <summary>
    /// The search runs at once, so the table already has rows before a test reads it.
    /// </summary>
    private static void Abrir(string email)
    {
        Entrar(email);
        Pulsar<ColegiosScr>(s => s.PulsarBotonAdministrarAdmins());
        Pulsar<AdminsScr>(s => s.PulsarBotonBuscar());
    }

    private static void Guardar() => Pulsar<AdminsScr>(s => s.PulsarBotonGuardar());
    /// <summary>
    /// Pairs the row's edit button (column 1) with its delete button (column 0), in that order, so
    /// {true, false} means the row may be edited but not deleted.
    /// </summary>
    private static bool[] Permisos(int fila) => new[] { Boton(fila, 1).interactable, Boton(fila, 0).interactable };

    [Fact]
    public void BuscaPaginaYPermiteEditarYBorrarSegunElNivel()
    {
        // The eight extra accounts push the list onto two pages; the second page holds only the
        // level 0 account, which the level 1 admin may both edit and delete.
        for (int i = 0; i < 8; i++)
            Servidor.D.Cuentas.Add(new Cuenta { Id = 10 + i, Nombre = "Profe " + i, Email = "p" + i + "@colegio.test", Password = "Profesor2026" });
        Abrir(Admin);
        Assert.Equal("1 / 2", Texto("TextNumPagina"));
        Scr<AdminsScr>().PulsarBotonSiguiente();
        Assert.Equal(new[] { "Tomás Profesor" }, Columna());
        Assert.Equal(new[] { true, true }, Permisos(0));

        // Both filters ignore case: the upper-case domain still matches, and the name filter S
        // keeps only names containing an s, which drops the eight added accounts.
        Escribir("FiltroUsuario", "COLEGIO.test");
        Escribir("FiltroNombre", "S");
        Pulsar<AdminsScr>(s => s.PulsarBotonBuscar());
        Assert.Equal(new[] { "Andrés Admin", "Sara Supervisora", "Tomás Profesor" }, Columna());
        Assert.Equal(new[] { "1", "2", "0" }, Columna(2));
        // Signed in at level 1, the admin may edit but not delete its own row, and may do nothing
        // to the level 2 row.
        Assert.Equal(new[] { true, false }, Permisos(0));
        Assert.Equal(new[] { false, false }, Permisos(1));

        Abrir(Super);
        Assert.Equal(new[] { true, true }, Permisos(0));
        // A level 2 account may edit and delete a level 1 row, but on its own row it may only
        // edit; that row is found by name rather than by position.
        Assert.Equal(new[] { true, false }, Permisos(Columna().ToList().IndexOf("Sara Supervisora")));
    }

    [Fact]
    public void AnyadirValidaCamposEmailYPasswordYTomaElNivelDeLosToggles()
    {
        Abrir(Admin);
        Pulsar<AdminsScr>(s => s.PulsarBotonAnyadir());
        // At level 1 a new account cannot be made an admin, and the profesor toggle starts on, so
        // level 0 is the default.
        Assert.False(Toggle("ToggleEsAdmin").interactable);
        Assert.True(Toggle("ToggleEsProfesor").isOn);
        Escribir("EditNombreAdmin", "Nuria Nueva");
        Escribir("EditUsuario", "nuria@colegio");
        Guardar();
        Assert.Equal("Se debe rellenar todos los campos", Texto("TextEditStatus"));
        Escribir("EditPassword", "Nuria 2026");
        // The checks run in a fixed order: empty fields first, then the email format, then the
        // characters allowed in the password.
        Guardar();
        Assert.Equal("El formato del email no es válido", Texto("TextEditStatus"));
        Escribir("EditUsuario", "Nuria@Colegio.test");
        Guardar();
        Assert.Equal("La contraseña solo puede contener letras, números y los caracteres !@#$%()+=", Texto("TextEditStatus"));
        Escribir("EditPassword", "Nuria(26)");
        Guardar();
        Assert.False(Abierto("CanvasEdit"));
        // The email is stored lower-cased, the level is 0 from the profesor toggle, and the
        // inviter is the signed-in account's name.
        Assert.Contains(Servidor.D.Cuentas, c => c.Email == "nuria@colegio.test" && c.Nivel == 0 && c.InvitadoPor == "Andrés Admin" && c.Password == "Nuria(26)");

        Abrir(Super);
        Pulsar<AdminsScr>(s => s.PulsarBotonAnyadir());
        Escribir("EditNombreAdmin", "Otra");
        Escribir("EditUsuario", "nuria@colegio.test");
        Escribir("EditPassword", "Corta1");
        Guardar();
        Assert.Equal("La contraseña debe contener entre 8 y 20 caracteres", Texto("TextEditStatus"));
        Escribir("EditPassword", "Larga12345678901234567");
        Guardar();
        // Six and twenty-two characters both fail, so the length must be 8 to 20; the
        // duplicate-email check is reached only after that.
        Assert.Equal("La contraseña debe contener entre 8 y 20 caracteres", Texto("TextEditStatus"));
        Escribir("EditPassword", "Otra2026");
        Guardar();
        Assert.Equal("Ya existe un admin ese usuario", Texto("TextEditStatus"));
        Escribir("EditUsuario", "otra@colegio.test");
        // The level toggles form a group, so turning super-admin on turns profesor off, and the
        // save then stores level 2.
        Toggle("ToggleEsSuperAdmin").isOn = true;
        Assert.False(Toggle("ToggleEsProfesor").isOn);
        Guardar();
        Assert.Equal(2, Servidor.D.Cuentas.Single(c => c.Email == "otra@colegio.test").Nivel);
    }

    [Fact]
    public void EditarConservaOCambiaLaPasswordYNoCambiaElNivelPropio()
    {
        Abrir(Super);
        // Row 2, column 1 opens the edit form for the level 0 account, with its title, email and
        // level toggle filled in.
        PulsarFila(2, 1);
        Assert.Equal(("EDITAR ADMINISTRADOR", "profesor@colegio.test"), (Texto("TextEditTitulo"), Texto("EditUsuario")));
        Assert.True(Toggle("ToggleEsProfesor").isOn);
        Escribir("EditNombreAdmin", "Tomás Tutor");
        Toggle("ToggleEsAdmin").isOn = true;
        Guardar();
        Cuenta tomas = Servidor.D.Cuentas.Single(c => c.Id == 3);
        // Only the name and the level change; because the password was left alone, the stored one
        // is kept.
        Assert.Equal(("Tomás Tutor", 1, "Profesor2026"), (tomas.Nombre, tomas.Nivel, tomas.Password));
        Assert.Contains("Tomás Tutor", Columna());

        PulsarFila(1, 1);
        // Row 1 holds the level 2 account with Id 1; all three level toggles are locked for it, so
        // its level is still 2 after saving.
        Assert.False(Toggle("ToggleEsSuperAdmin").interactable || Toggle("ToggleEsAdmin").interactable || Toggle("ToggleEsProfesor").interactable);
        Toggle("EditToggleMantenerPass").isOn = false;
        // The keep-password toggle is turned off and its button pressed, so the typed password
        // replaces the old one.
        Pulsar<AdminsScr>(s => s.PulsarBotonMantenerPassActual());
        Escribir("EditPassword", "Renovada2026");
        Guardar();
        Assert.Equal(("Renovada2026", 2), (Servidor.D.Cuentas.Single(c => c.Id == 1).Password, Servidor.D.Cuentas.Single(c => c.Id == 1).Nivel));
    }

    [Fact]
    public void BorrarUnaCuenta()
    {
        Abrir(Super);
        PulsarFila(2, 0);
        Assert.Equal("Tomás Profesor", Texto("TextBorrarNombre"));
        // Confirming closes the dialog, reloads the list and removes the account from the server.
        Pulsar<AdminsScr>(s => s.PulsarBorrarConfirmar());
        Assert.False(Abierto("CanvasBorrar"));
        Assert.Equal(new[] { "Andrés Admin", "Sara Supervisora" }, Columna());
        Assert.DoesNotContain(Servidor.D.Cuentas, c => c.Id == 3);
    }

    [Fact]
    public void UnaPasswordGeneradaPasaLasReglasDelGuardado()
    {
        Abrir(Admin);
        Pulsar<AdminsScr>(s => s.PulsarBotonAnyadir());
        Escribir("EditNombreAdmin", "Generada");
        Escribir("EditUsuario", "generada@colegio.test");
        Pulsar<AdminsScr>(s => s.PulsarBotonGenerarPass());
        string password = Texto("EditPassword");
        // A generated admin password has 10 characters and passes every save check, so it is
        // stored exactly as shown.
        Assert.Equal(10, password.Length);
        Guardar();
        Assert.Equal(password, Servidor.D.Cuentas.Single(c => c.Email == "generada@colegio.test").Password);
    }
}
