/*
 * Tests the two student screens, the admin's and the teacher's, for one fixed school and class,
 * checking both the UI and the students held in ServidorAdmin.Servidor.D. Abrir signs in and sets
 * the school and class that SesionScr holds as selected before it loads the scene, whose title
 * then shows that class. Informe finds the one report file a test produced and returns its lines,
 * whose fields are separated by semicolons. The tests cover paging, the student save rules,
 * editing with or without keeping the password, deletion, per-student progress and the report's
 * layout.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Servidor = ServidorAdmin.Servidor;

public class AlumnosTests : Prueba
{
    private static void Abrir(string email, string escena)
    {
        Entrar(email);
        SesionScr.ColegioSeleccionado = new Colegio { Id = 2, Nombre = "CEIP Los Olivos" };
        SesionScr.ClaseSeleccionada = new Clase { Id = 1, NombreClase = "1º ESO A" };
        Cargar(escena);
    }

    private static string[] Informe()
    {
        // Single makes the test fail unless exactly one report was written into the Reportes
        // folder under Carpeta.
        string informe = Directory.GetFiles(Path.Combine(Carpeta, "Reportes")).Single();
        // The file name opens with the school and class names joined by " - "; of what follows,
        // only the first two characters are checked.
        Assert.StartsWith("CEIP Los Olivos - 1º ESO A20", Path.GetFileName(informe));
        return File.ReadAllLines(informe);
    }

    [Fact]
    public void ListaPaginadaDeLosAlumnosDeLaClase()
    {
        Abrir(Admin, "EscenaAlumnos");
        // The title puts the class on a second line; the class's eleven students fill two pages,
        // and the second holds one row.
        Assert.Equal(("USUARIOS REGISTRADOS\n1º ESO A", "1 / 2"), (Texto("TextTitulo"), Texto("TextNumPagina")));
        Assert.Equal("alvaro2013", Columna()[0]);
        Scr<AlumnosScr>().PulsarBotonSiguiente();
        Assert.Equal(new[] { "sofia2013" }, Columna());
        // For the admin, both row buttons are enabled.
        Assert.True(Boton(0, 0).interactable && Boton(0, 1).interactable);
    }

    [Fact]
    public void AnyadirValidaLaPasswordYRechazaUnUsuarioQueYaExiste()
    {
        Abrir(Admin, "EscenaAlumnos");
        Pulsar<AlumnosScr>(s => s.PulsarBotonAnyadir());
        Escribir("EditUsuario", "Nuevo2014");
        Escribir("EditPassword", "Corta1");
        Pulsar<AlumnosScr>(s => s.PulsarBotonGuardar());
        // Student passwords must have 8 to 14 characters, unlike the admins' 8 to 20.
        Assert.Equal("La contraseña debe contener entre 8 y 14 caracteres", Texto("TextEditStatus"));
        Escribir("EditPassword", "Clave_Nueva1");
        Pulsar<AlumnosScr>(s => s.PulsarBotonGuardar());
        // The underscore is outside the allowed set; the 14-character password saved next shows
        // that 14 is still in range.
        Assert.Equal("La contraseña solo puede contener letras, números y los caracteres !@#$%()+=", Texto("TextEditStatus"));
        Escribir("EditPassword", "ClaveNueva15xx");
        Pulsar<AlumnosScr>(s => s.PulsarBotonGuardar());
        Assert.False(Abierto("CanvasEdit"));
        Assert.Contains("nuevo2014", Columna());
        // The user is stored lower-cased as both name and email, in the selected class 1, with the
        // adder recorded by id.
        Assert.Contains(Servidor.D.Alumnos, a => a.Nombre == "nuevo2014" && a.Email == "nuevo2014" && a.IdClase == 1 && a.AnyadidoPorId == 2);

        Pulsar<AlumnosScr>(s => s.PulsarBotonAnyadir());
        Escribir("EditUsuario", "PABLO2013");
        Pulsar<AlumnosScr>(s => s.PulsarBotonGenerarPass());
        // A generated student password has 9 characters, which is inside the 8 to 14 range.
        Assert.Equal(9, Texto("EditPassword").Length);
        Pulsar<AlumnosScr>(s => s.PulsarBotonGuardar());
        // An existing user typed in upper case still counts as a duplicate.
        Assert.Equal("Ya existe un alumno con ese usuario", Texto("TextEditStatus"));
        Escribir("EditUsuario", "otro2014");
        Pulsar<AlumnosScr>(s => s.PulsarBotonGuardar());
        Assert.Equal(Texto("EditPassword"), Servidor.D.Alumnos.Single(a => a.Email == "otro2014").Password);
    }

    [Fact]
    public void EditarYBorrarUnAlumno()
    {
        Abrir(Admin, "EscenaAlumnos");
        PulsarFila(0, 1);
        // Editing fills in the user but leaves the password empty; row 0 is the student with Id 8.
        Assert.Equal(("EDITAR ALUMNO", "alvaro2013", ""), (Texto("TextEditTitulo"), Texto("EditUsuario"), Texto("EditPassword")));
        Escribir("EditUsuario", "alvaro2014");
        Escribir("EditPassword", "ClaveNueva14");
        Pulsar<AlumnosScr>(s => s.PulsarBotonGuardar());
        Assert.Equal(("alvaro2014", "ClaveNueva14"), (Servidor.D.Alumnos.Single(a => a.Id == 8).Email, Servidor.D.Alumnos.Single(a => a.Id == 8).Password));

        PulsarFila(1, 0);
        Assert.Equal("Carla Torres", Texto("TextBorrarNombre"));
        Pulsar<AlumnosScr>(s => s.PulsarBorrarConfirmar());
        Assert.False(Abierto("CanvasBorrar"));
        Assert.DoesNotContain(Servidor.D.Alumnos, a => a.Id == 9);
        // After one deletion the remaining students fit on a single page.
        Assert.Equal("1 / 1", Texto("TextNumPagina"));
    }

    [Fact]
    public void ElInformeDeLaClase()
    {
        Abrir(Admin, "EscenaAlumnos");
        // With SinBaseDeDatos set, the report fails: the feedback text shows the error and no
        // Reportes folder is created.
        Servidor.SinBaseDeDatos = true;
        Pulsar<AlumnosScr>(s => s.PulsarGenerarInforme());
        Assert.Equal("Error inesperado al generar informe.", Texto("TextFeedback"));
        Assert.False(Directory.Exists(Path.Combine(Carpeta, "Reportes")));

        Servidor.SinBaseDeDatos = false;
        Pulsar<AlumnosScr>(s => s.PulsarGenerarInforme());
        string[] lineas = Informe();
        Assert.Equal(new[] { "COLEGIO:;CEIP Los Olivos", "CURSO:;1º ESO A" }, lineas.Take(2));
        Assert.StartsWith("ALUMNO;USUARIO;", lineas[10]);
        Assert.Equal(11, lineas.Length - 11);
    }

    [Fact]
    public void ElProfesorVeElProgresoDeCadaAlumno()
    {
        Abrir(Profe, "EscenaProfeAlumnos");
        Assert.Equal("ALUMNOS DE LA CLASE:\n1º ESO A", Texto("TextTitulo"));
        string[] nombres = Columna();
        // In the teacher's view, column 0 holds names and column 1 holds the progress text; the
        // fifth Image of the row, in hierarchy order, shows progress as its fill, 1 for this
        // finished row.
        Assert.Equal(("Completado", 1f), (Columna(1)[6], Filas()[6].GetComponentsInChildren<UnityEngine.UI.Image>()[4].fillAmount));
        // This row expects a fill of 20/32, which is 0.625.
        Assert.Equal(("Territorio 3 - Reto 5", 20 / 32f), (Columna(1)[9], Filas()[9].GetComponentsInChildren<UnityEngine.UI.Image>()[4].fillAmount));
        Assert.Equal(("Lucía Gómez", "Pablo Ruiz"), (nombres[6], nombres[9]));
    }

    [Fact]
    public void ElProfesorAnyadeEditaYBorraAlumnos()
    {
        Abrir(Profe, "EscenaProfeAlumnos");
        Pulsar<ProfeAlumnosScr>(s => s.PulsarBotonAnyadir());
        // When a student is added there is no password to keep, so the keep toggle is disabled.
        Assert.False(Toggle("EditToggleMantenerPass").interactable);
        Escribir("EditNombreAlumno", "Rosa Luna");
        Escribir("EditUsuario", "rosa.2014");
        Escribir("EditPassword", "ClaveRosa14");
        Pulsar<ProfeAlumnosScr>(s => s.PulsarBotonGuardar());
        Assert.Equal("El usuario sólo puede contener números y letras", Texto("TextEditStatus"));
        Escribir("EditUsuario", "rosa14");
        Pulsar<ProfeAlumnosScr>(s => s.PulsarBotonGuardar());
        // The user is checked before the password: the dot fails the letters-and-digits rule, and
        // then six characters fail the 8 to 14 length.
        Assert.Equal("El usuario debe contener entre 8 y 14 caracteres", Texto("TextEditStatus"));
        Escribir("EditUsuario", "RosaLuna2014");
        Pulsar<ProfeAlumnosScr>(s => s.PulsarBotonGuardar());
        Assert.False(Abierto("CanvasEdit"));
        // The user is stored lower-cased, and on the teacher's screen the adder is recorded by
        // name.
        Assert.Contains(Servidor.D.Alumnos, a => a.Nombre == "Rosa Luna" && a.Email == "rosaluna2014" && a.AnyadidoPor == "Tomás Profesor");
        Scr<ProfeAlumnosScr>().PulsarBotonSiguiente();
        // The new student lands on the second page with no progress yet, which shows as Solo
        // registro.
        Assert.Equal(("Rosa Luna", "Solo registro"), (Columna()[0], Columna(1)[0]));
        Scr<ProfeAlumnosScr>().PulsarBotonAnterior();

        PulsarFila(3, 1);
        Assert.Equal(("Hugo Díaz", "hugo2013"), (Texto("EditNombreAlumno"), Texto("EditUsuario")));
        // Editing starts with keep-password on, so saving only a new name leaves the stored
        // password unchanged.
        Assert.True(Toggle("EditToggleMantenerPass").isOn);
        Escribir("EditNombreAlumno", "Hugo Díaz Pérez");
        Pulsar<ProfeAlumnosScr>(s => s.PulsarBotonGuardar());
        Assert.Equal("Hugo Díaz Pérez", Columna()[3]);
        Assert.Equal("ClaveHugo2026", Servidor.D.Alumnos.Single(a => a.Id == 4).Password);

        PulsarFila(0, 0);
        Assert.Equal("Álvaro Gil", Texto("TextBorrarNombre"));
        Pulsar<ProfeAlumnosScr>(s => s.PulsarBorrarConfirmar());
        Assert.DoesNotContain("Álvaro Gil", Columna());
        Assert.DoesNotContain(Servidor.D.Alumnos, a => a.Id == 8);
    }

    [Fact]
    public void ElInformeDeLaClaseDelProfesor()
    {
        Abrir(Profe, "EscenaProfeAlumnos");
        Pulsar<ProfeAlumnosScr>(s => s.PulsarGenerarInforme());
        // The teacher's report row starts with the student's name and packs several answers into
        // some fields, joined by " | ", "|", "-" or " -- "; the test checks only fragments of the
        // row.
        string lucia = Informe().Single(l => l.StartsWith("Lucía Gómez;"));
        Assert.Contains(";27 de 30 (surfea);1-1-1-1-1-1-1-1;;Creatividad | Valentía | Paciencia;", lucia);
        Assert.Contains("SOCIAL: Discutir con un amigo o una amiga -- FAMILIAR: Presentar", lucia);
        Assert.EndsWith(";Reinterpretación;4;Paciencia;Todos los días unos minutos;Escuchar|Respirar;1-1-3-1-1-1-1-1", lucia);
    }
}
