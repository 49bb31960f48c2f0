/*
 * Checks rules shared by the list screens: the cap on search results, the page bounds, and what
 * searches, saves and deletes do when the server replacement fails through SinBaseDeDatos. The
 * first test adds schools straight to Servidor.D before logging in, so the seed data grows without
 * any screen.
 */
using System.Linq;
using ServidorAdmin;
using Xunit;
using Servidor = ServidorAdmin.Servidor;

public class ReglasTests : Prueba
{
    [Fact]
    public void CienResultadosPidenAcotarYLasPaginasNoSeSalenDeLosLimites()
    {
        // 120 added schools plus the 11 seeded make 131 matches, over the cap, so only 100 are
        // shown, ten per page over 10 pages, with a notice asking for narrower filters.
        for (int i = 0; i < 120; i++)
            Servidor.D.Colegios.Add(new ServidorAdmin.Colegio { Id = 100 + i, Nombre = "Escuela " + i.ToString("000"), Localidad = "Lugo", Provincia = "Lugo" });
        Entrar(Admin);
        Pulsar<ColegiosScr>(s => s.PulsarBotonBuscar());
        Assert.Equal("Mostrando únicamente los 100 primeros resultados. Concrete más los filtros de búsqueda.", Texto("TextTop100"));
        Assert.Equal("1 / 10", Texto("TextNumPagina"));
        // Anterior on page 1 stays on 1, and ten Siguiente presses from page 1 stop at page 10.
        Scr<ColegiosScr>().PulsarBotonAnterior();
        Assert.Equal("1 / 10", Texto("TextNumPagina"));
        for (int i = 0; i < 10; i++) Scr<ColegiosScr>().PulsarBotonSiguiente();
        Assert.Equal("10 / 10", Texto("TextNumPagina"));

        // "escuela 00" matches Escuela 000 to 009, ten schools on one page, so the notice is
        // hidden and Texto returns null.
        Escribir("FiltroNombre", "escuela 00");
        Pulsar<ColegiosScr>(s => s.PulsarBotonBuscar());
        Assert.Null(Texto("TextTop100"));
        Assert.Equal(new[] { "1 / 1", "Escuela 009" }, new[] { Texto("TextNumPagina"), Columna().Last() });
    }

    [Fact]
    public void UnaBusquedaConErrorDelServidorOSinSesionDejaLaListaVacia()
    {
        Entrar(Super);
        Pulsar<ColegiosScr>(s => s.PulsarBotonBuscar());
        // A failing search empties the list, resets the page to 1 / 1, shows an error and closes
        // the blocking canvas.
        Servidor.SinBaseDeDatos = true;
        Pulsar<ColegiosScr>(s => s.PulsarBotonBuscar());
        Assert.Equal(("Error inesperado al buscar colegios.", "1 / 1"), (Texto("TextTop100"), Texto("TextNumPagina")));
        Assert.Empty(Filas());
        Assert.False(Abierto("CanvasBloqueo"));

        // The admins and pupils screens show their own error messages; the pupils scene searches
        // as soon as it loads.
        Pulsar<ColegiosScr>(s => s.PulsarBotonAdministrarAdmins());
        Pulsar<AdminsScr>(s => s.PulsarBotonBuscar());
        Assert.Equal("Error inesperado al buscar admins.", Texto("TextTop100"));
        SesionScr.ClaseSeleccionada = new Clase { Id = 1, NombreClase = "1º ESO A" };
        Cargar("EscenaAlumnos");
        Assert.Equal("Error inesperado al buscar alumnos.", Texto("TextTop100"));
        Assert.Empty(Filas());

        // Iniciar lays the seed data anew and the failure stops, so the pupils scene loads with no
        // error, yet still shows no rows.
        Servidor.Iniciar();
        Cargar("EscenaAlumnos");
        Assert.Equal(("1 / 1", null), (Texto("TextNumPagina"), Texto("TextTop100")));
        Assert.Empty(Filas());
    }

    [Fact]
    public void UnGuardadoOBorradoFallidoAvisaYDejaElDialogoAbierto()
    {
        Entrar(Super);
        Pulsar<ColegiosScr>(s => s.PulsarBotonBuscar());
        // A failed insert keeps the dialog open with its button and fields usable for another try;
        // a failed delete likewise keeps its dialog and confirm button.
        Servidor.SinBaseDeDatos = true;
        Pulsar<ColegiosScr>(s => s.PulsarBotonAnyadir());
        Escribir("EditNombre", "Nuevo");
        Escribir("EditLocalidad", "Lugo");
        Escribir("EditProvincia", "Lugo");
        Pulsar<ColegiosScr>(s => s.PulsarBotonGuardar());
        Assert.Equal("Error inesperado insertando el colegio", Texto("TextEditStatus"));
        Assert.True(Abierto("CanvasEdit") && Scr<ColegiosScr>().BotonGuardar.interactable && Campo("EditNombre").interactable);
        PulsarFila(4, 0);
        Pulsar<ColegiosScr>(s => s.PulsarBorrarConfirmar());
        Assert.Equal("Error inesperado al borrar el colegio", Texto("TextBorrarStatus"));
        Assert.True(Abierto("CanvasBorrar") && Scr<ColegiosScr>().BotonBorrarConfirmar.interactable);

        Servidor.SinBaseDeDatos = false;
        Pulsar<ColegiosScr>(s => s.PulsarBotonAdministrarAdmins());
        Pulsar<AdminsScr>(s => s.PulsarBotonBuscar());
        // A failed admin update keeps the dialog usable, and the stored name of Cuentas[1] is
        // unchanged.
        PulsarFila(0, 1);
        Servidor.SinBaseDeDatos = true;
        Pulsar<AdminsScr>(s => s.PulsarBotonGuardar());
        Assert.Equal("Error inesperado actualizando el admin", Texto("TextEditStatus"));
        Assert.True(Abierto("CanvasEdit") && Toggle("ToggleEsSuperAdmin").interactable);
        Assert.Equal("Andrés Admin", Servidor.D.Cuentas[1].Nombre);
    }
}
