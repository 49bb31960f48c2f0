/*
 * Checks the teacher's own password change while logged in as the teacher, then the moves between
 * the advanced menu, schools and admins screens, and which account level sees the list
 * authorisation button. Cambiar types a password, saves it and returns the status text, so each
 * call is one attempt on the same open screen.
 */
using UnityEngine;
using Xunit;
using Servidor = ServidorAdmin.Servidor;

public class ProfePasswordTests : Prueba
{
    public ProfePasswordTests() => Entrar(Profe);

    private static string Cambiar(string password)
    {
        Escribir("EditPassword", password);
        Pulsar<ProfePasswordScr>(s => s.ActualizarAdmin());
        return Texto("TextEditStatus");
    }

    [Fact]
    public void RechazaCaracteresYLongitudesYLaNuevaSirveParaEntrar()
    {
        // The colon is outside the allowed set, and 7 and 21 characters fall outside 8 to 20;
        // Cuentas[2], the teacher's record, keeps its old password through all three attempts.
        Assert.Equal("La contraseña solo puede contener letras, números y los caracteres !@#$%()+=", Cambiar("Nueva:2026"));
        Assert.Equal("La contraseña debe contener entre 8 y 20 caracteres", Cambiar("Nueva26"));
        Assert.Equal("La contraseña debe contener entre 8 y 20 caracteres", Cambiar("Nueva2026Nueva2026Nue"));
        Assert.Equal("Profesor2026", Servidor.D.Cuentas[2].Password);

        // Parentheses are allowed; level, name and email are left as they were, and the new
        // password works for the next login.
        Assert.Equal("Contraseña actualizada", Cambiar("Nueva(2026)"));
        Assert.Equal((0, "Tomás Profesor", "profesor@colegio.test"), (Servidor.D.Cuentas[2].Nivel, Servidor.D.Cuentas[2].Nombre, Servidor.D.Cuentas[2].Email));
        Entrar(Profe, "Nueva(2026)");
        Assert.Equal("EscenaProfeClases", Motor.EscenaActual);
    }

    [Fact]
    public void UnaPasswordGeneradaSeAcepta()
    {
        // A generated password is 10 characters long and is stored exactly as shown.
        Pulsar<ProfePasswordScr>(s => s.PulsarBotonGenerarPass());
        string password = Texto("EditPassword");
        Assert.Equal(10, password.Length);
        Pulsar<ProfePasswordScr>(s => s.ActualizarAdmin());
        Assert.Equal(("Contraseña actualizada", password), (Texto("TextEditStatus"), Servidor.D.Cuentas[2].Password));

        // Closing the dialog hides the field, so Texto returns null.
        Pulsar<ProfePasswordScr>(s => s.PulsarCerrarPassword());
        Assert.Null(Texto("EditPassword"));
    }
}

public class NavegacionTests : Prueba
{
    [Fact]
    public void ElMenuAvanzadoLlevaAColegiosYAdmins()
    {
        Entrar(Admin);
        // From schools, the advanced menu leads to admins; from there it leads back to the menu
        // and then to schools.
        Pulsar<ColegiosScr>(s => s.PulsarBotonAvanzado());
        Assert.Equal("EscenaAvanzado", Motor.EscenaActual);
        Pulsar<AvanzadoScr>(s => s.PulsarAdmins());
        Assert.Equal("EscenaAdmins", Motor.EscenaActual);
        Pulsar<AdminsScr>(s => s.PulsarBotonAvanzado());
        Pulsar<AvanzadoScr>(s => s.PulsarColegios());
        Assert.Equal("EscenaColegios", Motor.EscenaActual);
    }

    [Fact]
    public void ElBotonDeAutorizarListasSoloLoVeElNivel2()
    {
        // The admin does not see the list button; the supervisor, level 2, does.
        Entrar(Admin);
        Assert.False(Scr<PanelNavegacionScr>().BotonAutorizarListas.activeSelf);
        Entrar(Super);
        Assert.True(Scr<PanelNavegacionScr>().BotonAutorizarListas.activeSelf);
    }
}
