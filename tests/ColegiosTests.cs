/*
 * Exercises the schools screen as the admin: searching with three filters and paging, adding,
 * editing and deleting, which rows may be changed, and coming back from a school's classes. Buscar
 * writes all three filters on every call, so a left-out argument clears that filter instead of
 * keeping the earlier one. Changes are checked both on the screen and in Servidor.D.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Servidor = ServidorAdmin.Servidor;

public class ColegiosTests : Prueba
{
    public ColegiosTests() => Entrar(Admin);

    private static void Buscar(string nombre = "", string localidad = "", string provincia = "")
    {
        Escribir("FiltroNombre", nombre);
        Escribir("FiltroLocalidad", localidad);
        Escribir("FiltroProvincia", provincia);
        Pulsar<ColegiosScr>(s => s.PulsarBotonBuscar());
    }

    [Fact]
    public void BuscaPorNombreLocalidadYProvinciaYPagina()
    {
        // An empty search finds eleven schools, ten per page, so page 1 is full and page 2 holds
        // only the eleventh.
        Buscar();
        Assert.Equal("1 / 2", Texto("TextNumPagina"));
        Assert.Equal(10, Filas().Length);
        Assert.Equal("CEIP El Pinar", Columna()[0]);
        Scr<ColegiosScr>().PulsarBotonSiguiente();
        Assert.Equal("2 / 2", Texto("TextNumPagina"));
        Assert.Equal(new[] { "IES Río Tajo" }, Columna());

        // Filters match fragments regardless of case, and all three must hold at once; column 2
        // reads Madrid for both results.
        Buscar("colegio", "MADRID", "mad");
        Assert.Equal(new[] { "Colegio de pruebas", "Colegio San Blas" }, Columna());
        Assert.Equal(new[] { "Madrid", "Madrid" }, Columna(2));
    }

    [Fact]
    public void AnyadirPideTodosLosCamposYRechazaUnoQueYaExiste()
    {
        // The AnyadidoPor field shows the logged-in admin's name, and the stored school gets that
        // account's id, 2.
        Pulsar<ColegiosScr>(s => s.PulsarBotonAnyadir());
        Assert.Equal("Andrés Admin", Texto("EditAnyadidoPor"));
        Escribir("EditNombre", "CEIP Los Olivos");
        Escribir("EditLocalidad", "Dos Hermanas");
        // A missing province is refused with the all-fields message, and matching an existing
        // school's name, locality and province is refused next.
        Pulsar<ColegiosScr>(s => s.PulsarBotonGuardar());
        Assert.Equal("Se debe rellenar todos los campos", Texto("TextEditStatus"));

        Escribir("EditProvincia", "Sevilla");
        Pulsar<ColegiosScr>(s => s.PulsarBotonGuardar());
        Assert.Equal("Ya existe un colegio con los mismos datos", Texto("TextEditStatus"));

        // Colons and pipes are each replaced by a space before saving, so "CEIP Nuevo: Sur|Este"
        // is stored as "CEIP Nuevo  Sur Este", with two spaces where ": " was.
        Escribir("EditNombre", "CEIP Nuevo: Sur|Este");
        Pulsar<ColegiosScr>(s => s.PulsarBotonGuardar());
        Assert.False(Abierto("CanvasEdit"));
        Assert.Contains(Servidor.D.Colegios, c => c.Nombre == "CEIP Nuevo  Sur Este" && c.AnyadidoPorId == 2);
    }

    [Fact]
    public void EditarRechazaLosDatosDeOtroYListaDeNuevoAlGuardar()
    {
        // Button 1 opens the edit dialog filled with the school of id 2.
        Buscar("olivos");
        PulsarFila(0, 1);
        Assert.Equal(("EDITAR COLEGIO", "Dos Hermanas"), (Texto("TextEditTitulo"), Texto("EditLocalidad")));
        // Editing into another school's exact data gets a message about another school, worded
        // differently from the one on add.
        Escribir("EditNombre", "IES Río Tajo");
        Escribir("EditLocalidad", "Toledo");
        Escribir("EditProvincia", "Toledo");
        Pulsar<ColegiosScr>(s => s.PulsarBotonGuardar());
        Assert.Equal("Ya existe otro colegio con los mismos datos", Texto("TextEditStatus"));

        // After a good save, the dialog closes and the list is searched again with the same
        // filter, so the renamed school is the only row.
        Escribir("EditNombre", "CEIP Los Olivos Viejos");
        Pulsar<ColegiosScr>(s => s.PulsarBotonGuardar());
        Assert.False(Abierto("CanvasEdit"));
        Assert.Equal(new[] { "CEIP Los Olivos Viejos" }, Columna());
        Assert.Equal("Toledo", Servidor.D.Colegios.Single(c => c.Id == 2).Localidad);
    }

    [Fact]
    public void BorrarSoloUnColegioSinClases()
    {
        // The filter "ceip l" lists three schools. Row 2 still has classes, so its delete is
        // refused and the dialog shows why; deleting row 0 succeeds, leaving Las Dunas and Los
        // Olivos.
        Buscar("ceip l");
        PulsarFila(2, 0);
        Assert.Equal("CEIP Los Olivos", Texto("TextBorrarNombre"));
        Pulsar<ColegiosScr>(s => s.PulsarBorrarConfirmar());
        Assert.Equal("El colegio no puede ser borrado porque aún contiene clases", Texto("TextBorrarStatus"));

        Pulsar<ColegiosScr>(s => s.PulsarBorrarCancelar());
        PulsarFila(0, 0);
        Pulsar<ColegiosScr>(s => s.PulsarBorrarConfirmar());
        Assert.False(Abierto("CanvasBorrar"));
        Assert.Equal(new[] { "CEIP Las Dunas", "CEIP Los Olivos" }, Columna());
    }

    [Fact]
    public void ElColegio1YTodosParaUnProfesorNoSeEditanNiBorran()
    {
        // In the "colegio" search, row 0 can be neither edited nor deleted while the other two
        // can; button 2, which opens the classes, stays usable.
        Buscar("colegio");
        Assert.Equal(new[] { false, true, true }, Filas().Select((f, i) => Boton(i, 1).interactable && Boton(i, 0).interactable));
        Assert.True(Boton(0, 2).interactable);

        // For the teacher, no listed school can be edited or deleted.
        Entrar(Profe);
        Cargar("EscenaColegios");
        Buscar();
        Assert.DoesNotContain(Filas().Select((f, i) => Boton(i, 0).interactable || Boton(i, 1).interactable), b => b);
    }

    [Fact]
    public void VolverDeLasClasesRecuperaLosFiltrosYLaBusqueda()
    {
        // Button 2 opens the school's classes and stores it in the session. Volver restores the
        // typed filters and runs the search again, and the blocking canvas is closed once it is
        // done.
        Buscar("ceip", "", "sevilla");
        PulsarFila(0, 2);
        Assert.Equal(("EscenaClases", 2), (Motor.EscenaActual, SesionScr.ColegioSeleccionado.Id));

        Pulsar<ClasesScr>(s => s.PulsarBotonVolver());
        Assert.Equal("EscenaColegios", Motor.EscenaActual);
        Assert.Equal(("ceip", "", "sevilla"), (Texto("FiltroNombre"), Texto("FiltroLocalidad"), Texto("FiltroProvincia")));
        Assert.Equal(new[] { "CEIP Los Olivos" }, Columna());
        Assert.False(Abierto("CanvasBloqueo"));
    }
}
