/*
 * Checks the class list from two entry points: an admin loading it for a school placed in the
 * session, and a teacher whose login lands on their own classes. Opening a row must leave the
 * chosen class, and on the teacher path its school too, in SesionScr for the next scene. The
 * whole-school report is read back from the Reportes folder under the test directory.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ClasesTests : Prueba
{
    [Fact]
    public void UnAdminVeLasClasesDelColegioYAbreSusAlumnos()
    {
        Entrar(Admin);
        SesionScr.ColegioSeleccionado = new Colegio { Id = 2, Nombre = "CEIP Los Olivos" };
        Cargar("EscenaClases");
        Assert.Equal("CLASES DEL COLEGIO\nCEIP Los Olivos", Texto("TextTitulo"));
        Assert.Equal(new[] { "1º ESO A", "1º ESO B" }, Columna());

        // Row 1 is 1º ESO B; its button 0 opens the pupils scene and stores the class id 2 and its
        // name in the session.
        PulsarFila(1, 0);
        Assert.Equal(("EscenaAlumnos", 2, "1º ESO B"), (Motor.EscenaActual, SesionScr.ClaseSeleccionada.Id, SesionScr.ClaseSeleccionada.NombreClase));
    }

    [Fact]
    public void UnProfesorVeSusClasesHabilitadasYAbreUnaConSuColegio()
    {
        Entrar(Profe);
        Assert.Equal("CLASES DE\nTomás Profesor", Texto("TextTitulo"));
        Assert.Equal(new[] { "1º ESO A", "1º ESO B" }, Columna());
        Assert.Equal("1 / 1", Texto("TextNumPagina"));

        // A teacher opening a class goes to a different pupils scene, and the session's school is
        // filled from the class, since no school was picked on this path.
        PulsarFila(0, 0);
        Assert.Equal(("EscenaProfeAlumnos", 1), (Motor.EscenaActual, SesionScr.ClaseSeleccionada.Id));
        Assert.Equal((2, "CEIP Los Olivos"), (SesionScr.ColegioSeleccionado.Id, SesionScr.ColegioSeleccionado.Nombre));
    }

    [Fact]
    public void ElInformeDelColegioEntero()
    {
        Entrar(Admin);
        SesionScr.ColegioSeleccionado = new Colegio { Id = 2, Nombre = "CEIP Los Olivos" };
        Cargar("EscenaClases");
        Pulsar<GeneradorInformesScr>(s => s.GenerarInformeCole());

        string informe = Directory.GetFiles(Path.Combine(Carpeta, "Reportes")).Single();
        Assert.StartsWith("CEIP Los Olivos 20", Path.GetFileName(informe));
        Assert.StartsWith("Informe creado en directorio:", Texto("TextFeedback"));
        string[] lineas = File.ReadAllLines(informe);
        Assert.Equal("COLEGIO:;CEIP Los Olivos", lineas[0]);
        Assert.DoesNotContain(lineas, l => l.StartsWith("CURSO:"));
        Assert.StartsWith("CURSO;ALUMNO;USUARIO;", lineas[9]);
        Assert.Equal(13, lineas.Skip(10).Count());
        Assert.StartsWith("1º ESO B;Elena Prieto;elena2013;Lobo;2;0;", lineas.Single(l => l.Contains("elena2013")));
    }
}
