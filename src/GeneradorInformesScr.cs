/*
 * Builds a semicolon-separated CSV progress report for one class or for a whole school.
 * GenerarInformeClase or GenerarInformeCole posts the session credentials and the selected id to a
 * server script through the AccesoDB_Post coroutine, and BuscarAlumnosFull_Callback parses the
 * tagged reply into AlumnoFull records. GenerarInforme then writes the file under the
 * application's data folder, turning stored numeric codes into readable text with the Interpretar
 * helpers. AbrirInforme waits until the file can be opened before it shows the file's path. The
 * generandoTodoCole flag is set by the entry points and decides whether a course column is parsed,
 * how the file is named and how the report is laid out.
 */
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class GeneradorInformesScr : MonoBehaviour
{
    /// <summary>
    /// Shows the error message or the final path. It is hidden once parsing succeeds, and shown
    /// again by AbrirInforme or when the reply is unexpected.
    /// </summary>
    public Text TextFeedback;
    /// <summary>
    /// These are the statement texts of the four pyramids. InterpretarN3Ej1 indexes each array with
    /// the stored 1-based code minus one, so code 1 prints the first entry, and the order of the
    /// entries decides which text each code prints.
    /// </summary>
    string[] N3Ej1Piramide1 =
    {
        "Decirle a un amigo/a que te cae mal su novio/a",
        "Discutir con un amigo o una amiga",
        "Pensar al revés que mis amigos/as",
        "Quedar con amigos y amigas",
        "Que me digan que le caigo mal a alguien"
    };
    string[] N3Ej1Piramide2 =
    {
        "Presentar un amigo o una amiga a mis padres",
        "Discutir con mis padres",
        "Decirle a mis padres que he suspendido",
        "Decirle a mis padres que me compren algo",
        "Que mis padres me castiguen"
        };
    string[] N3Ej1Piramide3 =
    {
        "Que mi cuerpo cambie",
        "Sentir que me falta libertad",
        "Que cambie mi forma de ser",
        "Tener más cambios de humor",
        "No sentirme parte de ningún grupo"
        };
    string[] N3Ej1Piramide4 =
    {
        "Decirle a alguien que me gusta",
        "Decirle a alguien que me ha hecho sentir mal",
        "Expresar mis sentimientos a mis padres",
        "Expresar mis sentimientos a mis amigos/as",
        "Decirle a alguien que le quiero"
        };
    /// <summary>
    /// True for a whole-school report. It is read when the reply arrives and again while the file
    /// is written, not saved when the request starts, so calling the other entry point before a
    /// pending reply is handled changes how that reply is parsed and written.
    /// </summary>
    bool generandoTodoCole = false;
    /// <summary>
    /// Starts the report for the selected class. The result arrives later through
    /// BuscarAlumnosFull_Callback.
    /// </summary>
    public void GenerarInformeClase()
    {
        generandoTodoCole = false;
        var formulario = new WWWForm();
        formulario.AddField("IdAdmin", SesionScr.IdAdmin);
        formulario.AddField("TokenSesion", SesionScr.TokenSesion);
        formulario.AddField("IdClase", SesionScr.ClaseSeleccionada.Id);

        StartCoroutine(AccesoDB_Post("EmoAdmUsuariosFULL_V2.php", formulario, BuscarAlumnosFull_Callback));
    }
    /// <summary>
    /// Starts the report for the selected school. Its reply carries one more field per student,
    /// NOMBRECURSO, at position 49.
    /// </summary>
    public void GenerarInformeCole()
    {
        generandoTodoCole = true;
        var formulario = new WWWForm();
        formulario.AddField("IdAdmin", SesionScr.IdAdmin);
        formulario.AddField("TokenSesion", SesionScr.TokenSesion);
        formulario.AddField("IdCole", SesionScr.ColegioSeleccionado.Id);

        StartCoroutine(AccesoDB_Post("EmoAdmUsuariosColeFULL_V2.php", formulario, BuscarAlumnosFull_Callback));
    }
    /// <summary>
    /// Records are separated by "||" and fields by "|", and each field is "TAG:value" in a fixed
    /// slot from 0 to 48 (49 in school mode). For example, "NOMBRE:Ana|USUARIO:ana1|..." gives
    /// Nombre "Ana". Each tag is only looked for in its expected slot, so the field order matters,
    /// and byte.Parse or int.Parse throws on a value that is not numeric or out of range.
    /// </summary>
    void BuscarAlumnosFull_Callback(string respuesta)
    {
        Debug.Log(respuesta);
        // An empty reply ends quietly, without any message.
        if (respuesta.Length == 0)
            return;
        // A reply that isn't students (an error page, or the "ERROR" of AccesoDB_Post) writes no
        // report.
        else if(!respuesta.StartsWith("NOMBRE:"))
        {
            TextFeedback.text = "Error inesperado al generar informe.";
            TextFeedback.gameObject.SetActive(true);
            return;
        }
        var alumnos = new System.Collections.Generic.List<AlumnoFull>();
        var splitsAlumnosFULL = respuesta.Split(new string[] { "||" }, System.StringSplitOptions.None);
        for (int i=0;i<splitsAlumnosFULL.Length;i++)
        {
            // A leading or trailing "||" leaves empty pieces, and these are skipped.
            if (splitsAlumnosFULL[i].Length == 0)
                continue;
            Debug.Log(splitsAlumnosFULL[i] + "/n");
            // After the split on a single '|', no piece holds a '|', so each piece is exactly one
            // "TAG:value".
            var splitsAlumno = splitsAlumnosFULL[i].Split(new char[] { '|' });
            var alumno = new AlumnoFull();
            alumno.Nombre = GetDataValue(splitsAlumno[0], "NOMBRE:");
            alumno.Usuario = GetDataValue(splitsAlumno[1], "USUARIO:");
            alumno.NombreAvatar = GetDataValue(splitsAlumno[2], "NOMBREAVATAR:");
            alumno.ProgresoNivel = byte.Parse(GetDataValue(splitsAlumno[3], "PROGRESONIVEL:"));
            alumno.ProgresoEjercicio = byte.Parse(GetDataValue(splitsAlumno[4], "PROGRESOEJERCICIO:"));
            alumno.Experiencia = int.Parse(GetDataValue(splitsAlumno[5], "EXPERIENCIA:"));
            alumno.Emoticoins = int.Parse(GetDataValue(splitsAlumno[6], "EMOTICOINS:"));

            alumno.N1Ej1PuntuacionEmos = byte.Parse(GetDataValue(splitsAlumno[7], "N1EJ1PUNTUACIONEMOS:"));
            alumno.N1Ej1Veces = byte.Parse(GetDataValue(splitsAlumno[8], "T1N1Veces:"));
            alumno.N1Ej2Veces = byte.Parse(GetDataValue(splitsAlumno[9], "T1N2Veces:"));
            alumno.N1Ej3Veces = byte.Parse(GetDataValue(splitsAlumno[10], "T1N3Veces:"));
            alumno.N1Ej4Veces = byte.Parse(GetDataValue(splitsAlumno[11], "T1N4Veces:"));
            alumno.N1Ej5Veces = byte.Parse(GetDataValue(splitsAlumno[12], "T1N5Veces:"));
            alumno.N1Ej6Veces = byte.Parse(GetDataValue(splitsAlumno[13], "T1N6Veces:"));
            alumno.N1Ej7Veces = byte.Parse(GetDataValue(splitsAlumno[14], "T1N7Veces:"));
            alumno.N1Ej8Veces = byte.Parse(GetDataValue(splitsAlumno[15], "T1N8Veces:"));

            alumno.N2Ej7Fortalezas = GetDataValue(splitsAlumno[16], "N2EJ7FORTALEZAS:");
            alumno.N2Ej1Veces = byte.Parse(GetDataValue(splitsAlumno[17], "T2N1Veces:"));
            alumno.N2Ej2Veces = byte.Parse(GetDataValue(splitsAlumno[18], "T2N2Veces:"));
            alumno.N2Ej3Veces = byte.Parse(GetDataValue(splitsAlumno[19], "T2N3Veces:"));
            alumno.N2Ej4Veces = byte.Parse(GetDataValue(splitsAlumno[20], "T2N4Veces:"));
            alumno.N2Ej5Veces = byte.Parse(GetDataValue(splitsAlumno[21], "T2N5Veces:"));
            alumno.N2Ej6Veces = byte.Parse(GetDataValue(splitsAlumno[22], "T2N6Veces:"));
            alumno.N2Ej7Veces = byte.Parse(GetDataValue(splitsAlumno[23], "T2N7Veces:"));
            alumno.N2Ej8Veces = byte.Parse(GetDataValue(splitsAlumno[24], "T2N8Veces:"));

            alumno.N3Ej1TopsPiramides = GetDataValue(splitsAlumno[25], "N3EJ1TOPSPIRAMIDES:");
            alumno.N3Ej4TecnicaFav = byte.Parse(GetDataValue(splitsAlumno[26], "N3EJ4TECNICAFAV:"));
            alumno.N3Ej1Veces = byte.Parse(GetDataValue(splitsAlumno[27], "T3N1Veces:"));
            alumno.N3Ej2Veces = byte.Parse(GetDataValue(splitsAlumno[28], "T3N2Veces:"));
            alumno.N3Ej3Veces = byte.Parse(GetDataValue(splitsAlumno[29], "T3N3Veces:"));
            alumno.N3Ej4Veces = byte.Parse(GetDataValue(splitsAlumno[30], "T3N4Veces:"));
            alumno.N3Ej5Veces = byte.Parse(GetDataValue(splitsAlumno[31], "T3N5Veces:"));
            alumno.N3Ej6Veces = byte.Parse(GetDataValue(splitsAlumno[32], "T3N6Veces:"));
            alumno.N3Ej7Veces = byte.Parse(GetDataValue(splitsAlumno[33], "T3N7Veces:"));
            alumno.N3Ej8Veces = byte.Parse(GetDataValue(splitsAlumno[34], "T3N8Veces:"));

            alumno.N4Ej1SemAcertados = GetDataValue(splitsAlumno[35], "N4EJ1SEMACERTADOS:");
            alumno.N4Ej3Estrategia = byte.Parse(GetDataValue(splitsAlumno[36], "N4EJ3ESTRATEGIA:"));
            alumno.N4Ej3ValoracionEstrat = byte.Parse(GetDataValue(splitsAlumno[37], "N4EJ3VALORACIONESTRAT:"));
            alumno.N4Ej6Ingrediente = GetDataValue(splitsAlumno[38], "N4EJ6INGREDIENTE:");
            alumno.N4Ej6OpcionDedica = byte.Parse(GetDataValue(splitsAlumno[39], "N4EJ6OPCIONDEDICA:"));
            alumno.N4Ej7CosasAprendidas = GetDataValue(splitsAlumno[40], "N4EJ7COSASAPRENDIDAS:");
            alumno.N4Ej1Veces = byte.Parse(GetDataValue(splitsAlumno[41], "T4N1Veces:"));
            alumno.N4Ej2Veces = byte.Parse(GetDataValue(splitsAlumno[42], "T4N2Veces:"));
            alumno.N4Ej3Veces = byte.Parse(GetDataValue(splitsAlumno[43], "T4N3Veces:"));
            alumno.N4Ej4Veces = byte.Parse(GetDataValue(splitsAlumno[44], "T4N4Veces:"));
            alumno.N4Ej5Veces = byte.Parse(GetDataValue(splitsAlumno[45], "T4N5Veces:"));
            alumno.N4Ej6Veces = byte.Parse(GetDataValue(splitsAlumno[46], "T4N6Veces:"));
            alumno.N4Ej7Veces = byte.Parse(GetDataValue(splitsAlumno[47], "T4N7Veces:"));
            alumno.N4Ej8Veces = byte.Parse(GetDataValue(splitsAlumno[48], "T4N8Veces:"));
            // Only school mode reads the course. In class mode NombreCurso is not assigned here.
            if (generandoTodoCole)
            {
                alumno.NombreCurso = GetDataValue(splitsAlumno[49], "NOMBRECURSO:");
            }

            alumnos.Add(alumno);
        }
        // Sorting by course and then by name meets GenerarInforme's precondition. When every
        // record has the same course value, as happens in class mode where it is not assigned
        // here, the order comes from the name alone.
        alumnos = alumnos.OrderBy(p => p.NombreCurso).ThenBy(p => p.Nombre).ToList();
        TextFeedback.gameObject.SetActive(false);
        // ClaseSeleccionada is passed in school mode too, but GenerarInforme only reads clase in
        // class mode.
        GenerarInforme(SesionScr.ColegioSeleccionado, SesionScr.ClaseSeleccionada, alumnos);

    }

    /// <summary>PRE: alumnos ordenado alfabéticamente.
    /// </summary>
    public void GenerarInforme(Colegio colegio, Clase clase, System.Collections.Generic.List<AlumnoFull> alumnos)
    {
        // The Reportes folder sits under Application.dataPath and is created the first time a
        // report is written.
        var rutaCarpeta = Application.dataPath + "/Reportes";
        if (!Directory.Exists(rutaCarpeta))
        {
            Directory.CreateDirectory(rutaCarpeta);
        }
        var fechaActual = System.DateTime.Now;
        string nombreArchivo;
        // The date and time parts are not zero-padded, so hour 9, minute 5 and second 7 give
        // "_9-5-7". Names only go down to the second, so two reports of the same scope in the same
        // second share a name, and File.CreateText overwrites the first.
        if (generandoTodoCole)
        {
            nombreArchivo = colegio.Nombre + " " + fechaActual.Year.ToString() + 
                "-" + fechaActual.Month.ToString() + "-" + fechaActual.Day.ToString() + "_" + fechaActual.Hour.ToString() + 
                "-" + fechaActual.Minute.ToString() + "-" + fechaActual.Second.ToString() + ".csv";
        }
        else
        {
            // Class mode adds " - " and the class name, which runs straight into the year digits.
            nombreArchivo = colegio.Nombre + " - " + clase.NombreClase + fechaActual.Year.ToString() + 
                "-" + fechaActual.Month.ToString() + "-" + fechaActual.Day.ToString() + "_" + fechaActual.Hour.ToString() + 
                "-" + fechaActual.Minute.ToString() + "-" + fechaActual.Second.ToString() + ".csv";
        }
        var rutaCompleta = rutaCarpeta + "/" + nombreArchivo;
        // The using block closes the writer before AbrirInforme starts polling the file.
        using (var writer = File.CreateText(rutaCompleta))
        {
            writer.WriteLine("COLEGIO:;" + colegio.Nombre);
            if (!generandoTodoCole)
            {
                writer.WriteLine("CURSO:;" + clase.NombreClase);
            }
            writer.WriteLine();
            // Each value is the fraction of students whose ProgresoNivel is above the threshold,
            // and an empty list gives 0 instead of dividing by zero. For example, 12 of 30
            // students above 1 gives 0.4, which "P0" prints as 40 with the current culture's
            // percent sign. The full row counts only students whose ProgresoNivel equals 5.
            var porcEmosN1 = alumnos.Count > 0 ? (decimal)(alumnos.Where(a => a.ProgresoNivel > 1).Count()) / alumnos.Count : 0;
            var porcEmosN2 = alumnos.Count > 0 ? (decimal)(alumnos.Where(a => a.ProgresoNivel > 2).Count()) / alumnos.Count : 0;
            var porcEmosN3 = alumnos.Count > 0 ? (decimal)(alumnos.Where(a => a.ProgresoNivel > 3).Count()) / alumnos.Count : 0;
            var porcEmosFull = alumnos.Count > 0 ? (decimal)(alumnos.Where(a => a.ProgresoNivel == 5).Count()) / alumnos.Count : 0;
            writer.WriteLine("% ALUMNOS QUE HAN SUPERADO:");
            writer.WriteLine("NIVEL 1 O MÁS;" + porcEmosN1.ToString("P0"));
            writer.WriteLine("NIVEL 2 O MÁS;" + porcEmosN2.ToString("P0"));
            writer.WriteLine("NIVEL 3 O MÁS;" + porcEmosN3.ToString("P0"));
            writer.WriteLine("TODOS LOS NIVELES;" + porcEmosFull.ToString("P0"));
            writer.WriteLine();
            // Block titles are aligned over their columns. The general block has 7 columns (8 with
            // CURSO) plus an empty separator, so eight ';' put "DATOS TERRITORIO 1" in column 9.
            // Territories 1 and 2 have 2 columns each plus a separator (";;;"), and territory 3
            // has 3 (";;;;"). Changing any column list below needs these counts changed too.
            writer.WriteLine("DATOS GENERALES" + (generandoTodoCole ? ";" : "") + ";;;;;;;;DATOS TERRITORIO 1;;;DATOS TERRITORIO 2;;;DATOS TERRITORIO 3;;;;DATOS TERRITORIO 4");
            string datosGenerales = (generandoTodoCole ? "CURSO;" : "") + "ALUMNO;USUARIO;NOMBRE_AVATAR;TERRITORIO;RETO;EXPERIENCIA;EMOTICOINS";
            string datosTerr1 = "R1_PUNTUACIONES_EMOS;T1_REPETICIONES";
            string datosTerr2 = "R7_FORTALEZAS;T2_REPETICIONES";
            string datosTerr3 = "R1_TOPS_PIRAMIDES;R1_TECNICA_FAV;T3_REPETICIONES";
            string datosTerr4 = "R1_SEMAF_ACERTADOS;R3_ESTRATEGIA;R3_VALOR_ESTRATEGIA;R6_INGREDIENTE;R6_DEDICACION;R7_COSAS_APRENDIDAS;T4_REPETICIONES";
            // The ";;" between blocks leaves the empty separator column that the title row counts
            // on.
            writer.WriteLine(datosGenerales + ";;" + datosTerr1 + ";;" + datosTerr2 + ";;" + datosTerr3 + ";;" + datosTerr4);
            foreach (var alumno in alumnos)
            {
                // Values are written as they are, without quoting, so a ';' inside a name or a
                // free text moves every later column in that row.
                string mainInfo = (generandoTodoCole ? alumno.NombreCurso + ";" : "") + alumno.Nombre + ";" + alumno.Usuario + ";" + alumno.NombreAvatar + ";" +
                    alumno.ProgresoNivel.ToString() + ";" + alumno.ProgresoEjercicio.ToString() + ";" +
                    alumno.Experiencia.ToString() + ";" + alumno.Emoticoins.ToString();
                string terr1 = InterpretarN1Ej1(alumno.N1Ej1PuntuacionEmos) + ";" + InterpretarRepes(1, alumno);
                string terr2 = InterpretarN2Ej7(alumno.N2Ej7Fortalezas) + ";" + InterpretarRepes(2, alumno);
                string terr3 = InterpretarN3Ej1(alumno.N3Ej1TopsPiramides) + ";" + InterpretarN3Ej4(alumno.N3Ej4TecnicaFav)+";"+InterpretarRepes(3,alumno);
                // The ingredient text is written raw. The other fields go through their decoders.
                string terr4 = InterpretarN4Ej1(alumno.N4Ej1SemAcertados) + ";" + InterpretarN4Ej3_1(alumno.N4Ej3Estrategia) + ";" + InterpretarN4Ej3_2(alumno.N4Ej3ValoracionEstrat)
                    + ";" + alumno.N4Ej6Ingrediente + ";" + InterpretarN4Ej6(alumno.N4Ej6OpcionDedica) + ";" + InterpretarN4Ej7(alumno.N4Ej7CosasAprendidas) + ";" + InterpretarRepes(4, alumno);
                writer.WriteLine(mainInfo + ";;" + terr1 + ";;" + terr2 + ";;" + terr3 + ";;" + terr4);
            }
        }

        // A coroutine is used so that the path message only appears once the file can be opened.
        StartCoroutine(AbrirInforme(rutaCompleta));
    }
    /// <summary>
    /// Territories 1 to 3 pick their own counters. Any other value, 4 included, uses territory 4.
    /// </summary>
    string InterpretarRepes(byte territorio, AlumnoFull alumno)
    {
        switch (territorio)
        {
            case 1:
                return FormatearRepes(alumno.N1Ej1Veces, alumno.N1Ej2Veces, alumno.N1Ej3Veces, alumno.N1Ej4Veces,
                    alumno.N1Ej5Veces, alumno.N1Ej6Veces, alumno.N1Ej7Veces, alumno.N1Ej8Veces);
            case 2:
                return FormatearRepes(alumno.N2Ej1Veces, alumno.N2Ej2Veces, alumno.N2Ej3Veces, alumno.N2Ej4Veces,
                    alumno.N2Ej5Veces, alumno.N2Ej6Veces, alumno.N2Ej7Veces, alumno.N2Ej8Veces);
            case 3:
                return FormatearRepes(alumno.N3Ej1Veces, alumno.N3Ej2Veces, alumno.N3Ej3Veces, alumno.N3Ej4Veces,
                    alumno.N3Ej5Veces, alumno.N3Ej6Veces, alumno.N3Ej7Veces, alumno.N3Ej8Veces);
            default:
                return FormatearRepes(alumno.N4Ej1Veces, alumno.N4Ej2Veces, alumno.N4Ej3Veces, alumno.N4Ej4Veces,
                    alumno.N4Ej5Veces, alumno.N4Ej6Veces, alumno.N4Ej7Veces, alumno.N4Ej8Veces);
        }
    }
    /// <summary>
    /// Joins the eight per-exercise counts with dashes. For example, 2,0,1,0,0,0,0,0 becomes
    /// "2-0-1-0-0-0-0-0".
    /// </summary>
    string FormatearRepes(byte v1, byte v2, byte v3, byte v4, byte v5, byte v6, byte v7, byte v8)
    {
        return v1.ToString() + "-" + v2.ToString() + "-" + v3.ToString() + "-" + v4.ToString() + "-" + v5.ToString() + "-" + v6.ToString() + "-" + v7.ToString() + "-" + v8.ToString();
    }
    /// <summary>
    /// A score of 0 means there is no score, which gives an empty cell. Scores 1 to 12 are
    /// "manguitos", 13 to 23 are "flota" and 24 or more are "surfea", so 20 gives "20 de 30
    /// (flota)".
    /// </summary>
    string InterpretarN1Ej1(byte puntuacionEmos)
    {
        if (puntuacionEmos == 0)
            return string.Empty;
        string valoracion;
        if (puntuacionEmos < 13)
            valoracion = "manguitos";
        else if (puntuacionEmos < 24)
            valoracion = "flota";
        else
            valoracion = "surfea";
        return puntuacionEmos.ToString() + " de 30 (" + valoracion + ")";
    }
    /// <summary>
    /// Decodes comma-separated codes 1 to 15. The two-digit codes 11 to 15 are replaced before the
    /// single digits so that "11" is not read as two "1"s. "10" is replaced after 6 to 9, which it
    /// does not contain, and before "1". For example, "3,11" gives "Inteligencia | Trabajo en
    /// equipo".
    /// </summary>
    string InterpretarN2Ej7(string fortalezas)
    {
        if (string.IsNullOrEmpty(fortalezas))
            return string.Empty;
        return fortalezas.Replace("11", "Trabajo en equipo").Replace("12", "Saber escuchar").Replace("13", "Saber perdonar")
            .Replace("14", "Paciencia").Replace("15", "Autocontrol").Replace("6", "Valentía").Replace("7", "Esfuerzo")
            .Replace("8", "Sinceridad").Replace("9", "Amor").Replace("10", "Bondad").Replace("1", "Creatividad")
            .Replace("2", "Curiosidad").Replace("3", "Inteligencia").Replace("4", "Ganas de aprender").Replace("5", "Comprensión").Replace(",", " | ");
    }
    /// <summary>
    /// Needs at least four comma-separated codes from 1 to 5, one per pyramid. Fewer values, or a
    /// code outside 1 to 5, throws. For example, "2,1,5,3" gives "SOCIAL: Discutir con un amigo o
    /// una amiga -- FAMILIAR: Presentar un amigo o una amiga a mis padres -- CRECIMIENTO: No
    /// sentirme parte de ningún grupo -- EMOCIONAL: Expresar mis sentimientos a mis padres".
    /// </summary>
    string InterpretarN3Ej1(string topsPiramides)
    {
        if (string.IsNullOrEmpty(topsPiramides))
            return string.Empty;
        var splitsValores = topsPiramides.Split(new char[] { ',' });
        var valor1 = int.Parse(splitsValores[0])-1;
        var pir1 = "SOCIAL: " + N3Ej1Piramide1[valor1];
        var valor2 = int.Parse(splitsValores[1])-1;
        var pir2 = " -- FAMILIAR: " + N3Ej1Piramide2[valor2];
        var valor3 = int.Parse(splitsValores[2])-1;
        var pir3 = " -- CRECIMIENTO: " + N3Ej1Piramide3[valor3];
        var valor4 = int.Parse(splitsValores[3])-1;
        var pir4 = " -- EMOCIONAL: " + N3Ej1Piramide4[valor4];
        return pir1 + pir2 + pir3 + pir4;
    }
    /// <summary>
    /// A code of 0 or any unlisted code gives an empty cell.
    /// </summary>
    string InterpretarN3Ej4(byte tecnica)
    {
        switch (tecnica)
        {
            case 1:
                return "Muscular";
            case 2:
                return "Respiración";
            case 3:
                return "Relajación evocada";
            default:
                return string.Empty;

        }
    }
    /// <summary>
    /// Only turns commas into " | ". The codes stay as they are.
    /// </summary>
    string InterpretarN4Ej1(string semaforosAcertados)
    {
        return semaforosAcertados.Replace(",", " | ");
    }
    string InterpretarN4Ej3_1(byte valorEstrategia)
    {
        switch (valorEstrategia)
        {
            case 1:
                return "Rumiación";
            case 2:
                return "Evitación";
            case 3:
                return "Reinterpretación";
            case 4:
                return "Buscar apoyo social";
            case 5:
                return "Supresión";
            default:
                return string.Empty;

        }
    }
    /// <summary>
    /// A rating of 0 means no rating and gives an empty cell. Any other value is printed as a
    /// number.
    /// </summary>
    string InterpretarN4Ej3_2(byte valoracion)
    {
        if (valoracion == 0)
            return string.Empty;
        else
            return valoracion.ToString();
    }
    string InterpretarN4Ej6(byte opcion)
    {
        switch (opcion)
        {
            case 1:
                return "No todos los días le presto atención";
            case 2:
                return "Todos los días unos minutos";
            case 3:
                return "Todos los días unas horas";
            default:
                return string.Empty;
        }
    }
    /// <summary>
    /// Joins with "|" without spaces, unlike the " | " used by InterpretarN2Ej7 and
    /// InterpretarN4Ej1.
    /// </summary>
    string InterpretarN4Ej7(string cosasAprendidas)
    {
        if (string.IsNullOrEmpty(cosasAprendidas))
            return string.Empty;
        return cosasAprendidas.Replace(",","|");
    }
    /// <summary>
    /// Decoders are picked by field name, and an unknown name returns "". For TIPO_SEXO, 1 gives
    /// "Chico", 2 gives "Chica" and 0 gives "". VALORSLIDER swaps a culture's decimal comma for a
    /// dot, so "0,75" becomes "0.75".
    /// </summary>
    public string Interpretar(string nombreEjercicio, float valor)
    {
        switch (nombreEjercicio)
        {
            case "TIPO_SEXO":
                return valor.ToString().Replace("0", "").Replace("1","Chico").Replace("2","Chica");
            case "VALORSLIDER":
                return valor.ToString().Replace(',', '.');
            default:
                return "";
        }
    }
    /// <summary>
    /// Each decimal digit of the value is replaced by its word. For N1EJ1_PUNT a byte can't be
    /// negative, so only 0 gives "", and 18 gives "18 de 30". The emotion lists differ between
    /// cases: 4 means Miedo under N1EJ2 but Enfado under N3EJ1.
    /// </summary>
    public string Interpretar(string nombreEjercicio, byte valor)
    {
        switch (nombreEjercicio)
        {
            case "N1EJ1_PUNT":
                if (valor <= 0)
                {
                    return "";
                }
                else
                {
                    return valor.ToString() + " de 30";
                }
            case "N1EJ2_EMOCION":
                return valor.ToString().Replace("1", "Alegría").Replace("2", "Sorpresa").Replace("3", "Amor")
                    .Replace("5", "Enfado").Replace("4", "Miedo").Replace("6", "Tristeza");
            case "N1EJ5_EMOCION":
                return valor.ToString().Replace("1", "Alegría").Replace("2", "Sorpresa").Replace("3", "Amor")
                    .Replace("5", "Enfado").Replace("4", "Miedo").Replace("6", "Tristeza");
            case "N2EJ2_VALOREMOCION1":
            case "N2EJ2_VALOREMOCION3":
                return valor.ToString().Replace("1","Miedo").Replace("2","Alegría").Replace("3","Tristeza").Replace("4","Enfado")
                    .Replace("0", "").Replace(",","|");
            case "N2EJ4_EMO1A":
            case "N2EJ4_EMO1B":
            case "N2EJ4_EMO1C":
                return valor.ToString().Replace("1", "Orgullo").Replace("2", "Vergüenza").Replace("3", "Enfado");
            case "N2EJ4_EMO2A":
            case "N2EJ4_EMO2B":
            case "N2EJ4_EMO2C":
                return valor.ToString().Replace("1", "Alegría").Replace("2", "Enfado").Replace("3", "Tristeza");
            case "N3EJ1_EMOCION":
                return valor.ToString().Replace("1", "Alegría").Replace("2", "Sorpresa").Replace("3", "Amor").Replace("4", "Enfado")
                    .Replace("5", "Miedo").Replace("6", "Tristeza");
            case "N4EJ4_PRUDENCIA1":
                return valor.ToString().Replace("1", "Subo").Replace("2", "No subo");
            case "N4EJ4_HONESTIDAD1":
                return valor.ToString().Replace("1", "Robo").Replace("2", "No robo");
            case "N4EJ4_BONDAD1":
                return valor.ToString().Replace("1", "Aviso").Replace("2", "Paso");
            case "N4EJ4_JUSTICIA1":
                return valor.ToString().Replace("1", "Devuelvo").Replace("2", "Quedo");
            case "N4EJ6_EMOCION":
                return valor.ToString().Replace("1", "Alegría").Replace("2", "Sorpresa").Replace("3", "Amor")
                    .Replace("4", "Enfado").Replace("5", "Miedo").Replace("6", "Tristeza");
            case "N4EJ7_EMOCION1":
                return valor.ToString().Replace("1", "Alegría").Replace("2", "Confianza").Replace("3", "Sorpresa")
                    .Replace("4", "Tristeza").Replace("5", "Miedo").Replace("6", "Enfado");
            case "N4EJ7_EMOCION2":
                return valor.ToString().Replace("1", "Miedo").Replace("2", "Confianza").Replace("3", "Culpa")
                    .Replace("4", "Agradecimiento").Replace("5", "Alegría").Replace("6", "Sorpresa");
            default:
                return "";
        }
    }

    /// <summary>
    /// Decodes comma-separated lists of single-digit codes, replacing each digit with its word and
    /// each comma with "|". For example, N1EJ1_PALABRAS "1,3" gives "Cuerpo|Estímulo". In the N2EJ2
    /// cases a 0 code disappears, so "1,0" gives "Miedo|".
    /// </summary>
    public string Interpretar(string nombreEjercicio, string valor)
    {
        switch (nombreEjercicio)
        {
            case "ENUM_COMAS":
                return valor.Replace(",", "|");
            case "N1EJ1_PALABRAS":
                return valor.Replace("1","Cuerpo").Replace("2","Experiencia").Replace("3","Estímulo").Replace("4","Interpretación")
                    .Replace("5","Significado").Replace("6","Razón").Replace("7","Concentración").Replace("8","Expresión")
                    .Replace("9","Velocidad").Replace(",", "|");
            case "N1EJ7_OPCIONES":
                return valor.Replace("1", "Alegría").Replace("2", "Tristeza").Replace("3", "Miedo").Replace("4", "Enfado")
                    .Replace("5", "Asco").Replace("6", "Sorpresa").Replace(",", "|");
            case "N1EJ8_OPCIONES1":
                return valor.Replace("1", "Libertad").Replace("2", "Alivio").Replace("3", "Tranquilidad").Replace("4", "Orgullo")
                    .Replace("5", "Compasión").Replace("6", "Alegría").Replace("7", "Curiosidad").Replace("8", "Optimismo").Replace(",", "|");
            case "N1EJ8_OPCIONES2":
                return valor.Replace("1", "Rencor").Replace("2", "Angustia").Replace("3", "Miedo").Replace("4", "Envidia")
                    .Replace("5", "Soledad").Replace("6", "Enfado").Replace("7", "Indiferencia").Replace("8", "Nostalgia").Replace(",", "|");
            case "N1EJ8_OPCIONES3":
                return valor.Replace("1", "Alegría").Replace("2", "Felicidad").Replace("3", "Sorpresa").Replace("4", "Euforia")
                    .Replace("5", "Curiosidad").Replace("6", "Ilusión").Replace("7", "Tristeza").Replace("8", "Excitación").Replace(",", "|");
            case "N1EJ8_OPCIONES4":
                return valor.Replace("1", "Odio").Replace("2", "Tristeza").Replace("3", "Vergüenza").Replace("4", "Frustración")
                    .Replace("5", "Miedo").Replace("6", "Rabia").Replace("7", "Rencor").Replace("8", "Terror").Replace(",", "|");
            case "N1EJ8_OPCIONES5":
                return valor.Replace("1", "Euforia").Replace("2", "Alegría").Replace("3", "Amor").Replace("4", "Entusiasmo")
                    .Replace("5", "Confianza").Replace("6", "Alivio").Replace("7", "Felicidad").Replace("8", "Tranquilidad").Replace(",", "|");
            case "N1EJ8_OPCIONES6":
                return valor.Replace("1", "Tristeza").Replace("2", "Soledad").Replace("3", "Inquietud").Replace("4", "Miedo")
                    .Replace("5", "Frustración").Replace("6", "Culpa").Replace("7", "Irritación").Replace("8", "Nostalgia").Replace(",", "|");
            case "N1EJ8_OPCIONES7":
                return valor.Replace("1", "Confianza").Replace("2", "Amor").Replace("3", "Alegría").Replace("4", "Orgullo")
                    .Replace("5", "Timidez").Replace("6", "Curiosidad").Replace("7", "Euforia").Replace("8", "Optimismo").Replace(",", "|");
            case "N2EJ2_VALOREMOCION1":
            case "N2EJ2_VALOREMOCION2":
            case "N2EJ2_VALOREMOCION3":
            case "N2EJ2_VALOREMOCION4":
                return valor.Replace("1", "Miedo").Replace("2", "Alegría").Replace("3", "Tristeza").Replace("4", "Enfado")
                    .Replace("0", "").Replace(",", "|");
            case "N4EJ8_RESPUESTA1":
            case "N4EJ8_RESPUESTA2":
                return valor.Replace(",", "|");
            default:
                return "";
        }
    }
    /// <summary>
    /// Polls every half second until ArchivoEnUso returns false. There is no limit on retries.
    /// </summary>
    IEnumerator AbrirInforme(string rutaCompleta)
    {
        while (ArchivoEnUso(rutaCompleta))
        {
            yield return new WaitForSeconds(.5f);
        }
        TextFeedback.gameObject.SetActive(true);
        TextFeedback.text = "Informe creado en directorio:\n" + rutaCompleta;
    }
    /// <summary>
    /// Opening the file for reading fails with IOException while another process holds it.
    /// FileNotFoundException derives from IOException, so a path that does not exist also returns
    /// true.
    /// </summary>
    public static bool ArchivoEnUso(string rutaFichero)
    {
        try
        {
            using (File.OpenRead(rutaFichero))
            {
                return false;
            }
        }
        catch (IOException)
        {
            return true;
        }
    }
    /// <summary>
    /// Returns the text after the first occurrence of the tag, cut at the first '|' if one follows.
    /// For example, "EXPERIENCIA:120" with tag "EXPERIENCIA:" gives "120".
    /// </summary>
    string GetDataValue(string data, string index)
    {
        string value = data.Substring(data.IndexOf(index) + index.Length);
        if (value.Contains("|"))
        {
            value = value.Remove(value.IndexOf("|"));
        }
        return value;
    }
    /// <summary>
    /// Posts the form to SesionScr.UrlBase plus the script name and hands the reply body to the
    /// callback. Because respuesta starts as "ERROR" and the call sits in finally, a throw during
    /// the request or the read still runs the callback with "ERROR", which
    /// BuscarAlumnosFull_Callback rejects because it lacks the "NOMBRE:" prefix.
    /// </summary>
    IEnumerator AccesoDB_Post(string urlSesionPhp, WWWForm formSesion, System.Action<string> callback = null)
    {
        var respuesta = "ERROR";
        try
        {
            using UnityWebRequest www = UnityWebRequest.Post(SesionScr.UrlBase + urlSesionPhp, formSesion);
            // Suspends the coroutine until the request finishes. The body is then read without
            // looking at the result, so an error page also reaches the callback, where its missing
            // "NOMBRE:" prefix rejects it.
            yield return www.SendWebRequest();
            respuesta = www.downloadHandler.text;
        }
        finally
        {
            if (callback != null)
                callback.Invoke(respuesta);
        }
    }
}
