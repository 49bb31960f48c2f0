/*
 * Runs a teacher's screen that lists the students of the class in SesionScr.ClaseSeleccionada,
 * pages through them, and opens dialogs to add, edit or delete a student. Awake gathers the
 * scene's tagged row panels into PanelesAlumnos. Start posts a query, and its callback parses the
 * "||"-separated records into Alumnos, sorts them by name and fills the first page. The add, edit
 * and delete dialogs check their input, send a form through AccesoDB_Post and, on "OK", call
 * BuscarAlumnos again, so the list and the paging are rebuilt from the server's data.
 * PanelSeleccionado and Edicion carry the row and the mode picked by the button that opened a
 * dialog through to the save or delete that follows it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;

public class ProfeAlumnosScr : MonoBehaviour
{
    public Canvas CanvasBloqueo;

    [Header("BrowseAlumnos")]
    public Text TextTitulo;
    public Text TextNumPagina;
    public Text TextTop100;

    /// <summary>
    /// The rows are found once, in Awake; their count is the page size used by the paging
    /// arithmetic.
    /// </summary>
    GameObject[] PanelsListado;
    List<PanelAlumno> PanelesAlumnos; //GRUPO DE PANELES: EN EL LISTADO
    List<Alumno> Alumnos; //DATOS DE LOS ALUMNOS

    /// <summary>
    /// One-based. Each search callback resets it to 1, and the arrow buttons keep it between 1 and
    /// maxPagina.
    /// </summary>
    int numPagina = 1; //PÁGINA ACTIVA
    /// <summary>
    /// Stays 0 until the first search callback sets it, so PulsarBotonSiguiente does nothing before
    /// the data arrives.
    /// </summary>
    int maxPagina;

    [Header("EditarAlumno")]
    public Canvas CanvasEdit;
    public Text TextEditTitulo;
    public Text EditNombreAlumno;
    public Text EditUsuario;
    public Text EditPassword;
    public Toggle EditToggleMantenerPass;
    public Button BotonGenerarPass;
    public Text EditAnyadidoPor;
    public Text TextEditStatus;
    public Button BotonGuardar;
    public Button BotonCancelar;

    [Header("BorrarAlumno")]
    public Canvas CanvasBorrar;
    public Text TextBorrarNombre;
    public Text TextBorrarStatus;
    public Button BotonBorrarConfirmar;
    public Button BotonBorrarCancelar;

    public Image PanelReporteNoDisp;

    /// <summary>
    /// Set by the row button that opened a dialog; ActualizarAlumno and BorrarAlumno read the
    /// student Id from it.
    /// </summary>
    PanelAlumno PanelSeleccionado;
    SesionScr.TipoEdicion Edicion;
    /// <summary>
    /// The values PulsarBotonGuardar checked, held for GuardarAlumno or ActualizarAlumno to put in
    /// the form.
    /// </summary>
    string editAlumnoClean;
    string editUsuario;
    string editPassword;
    bool editMantenerPassActual;

    void Awake()
    {
        // Reads SesionScr.ClaseSeleccionada, so a class must already be chosen when this scene
        // loads.
        TextTitulo.text = "ALUMNOS DE LA CLASE:\n" + SesionScr.ClaseSeleccionada.NombreClase;

        CargarPanelesListado();
    }

    private void Start()
    {
        // BUSCAR LOS ALUMNOS DE LA CLASE EN LA BBDD
        BuscarAlumnos();

    }

    void CargarPanelesListado()
    {
        //CARGO LOS PANELES DEL LISTADO
        PanelsListado = GameObject.FindGameObjectsWithTag("ElementoListado");
        // The tag search gives no set order, so the rows are sorted by object name. The comparison
        // is on strings: "Panel10" sorts before "Panel2".
        PanelsListado = PanelsListado.OrderBy(p => p.name).ToArray();

        PanelesAlumnos = new List<PanelAlumno>();
        foreach (GameObject panelGO in PanelsListado)
        {
            PanelAlumno pa = new PanelAlumno();
            pa.Panel = panelGO;

            // Position in the child hierarchy decides each reference. TextEmail is the first Text
            // and, despite its name, shows the student's name; TextUsuario shows the challenge
            // text; the fifth Image is the progress bar.
            Text[] data = panelGO.GetComponentsInChildren<Text>();
            pa.TextEmail = data[0];
            pa.TextUsuario = data[1];

            Image[] images = panelGO.GetComponentsInChildren<Image>();
            pa.BarraProgreso = images[4];

            // The first Button deletes and the second edits; pa is declared inside the loop, so
            // each listener hands on its own row.
            Button[] botones = panelGO.GetComponentsInChildren<Button>();
            pa.BotonBorrar = botones[0];
            pa.BotonEditar = botones[1];
            pa.BotonBorrar.onClick.AddListener(() => OnBotonBorrarClick(pa));
            pa.BotonEditar.onClick.AddListener(() => OnBotonEditarClick(pa));

            PanelesAlumnos.Add(pa);
        }

        // DESACTIVO TODOS LOS ALUMNOS
        MostrarSinResultados();
    }

    /// <summary>
    /// The row's Alumno is the one ListarPagina last placed there, and the confirm button deletes
    /// that student.
    /// </summary>
    void OnBotonBorrarClick(PanelAlumno panel)
    {
        // MENSAJES PARA EL BORRADO
        PanelSeleccionado = panel;
        CanvasBorrar.gameObject.SetActive(true);
        TextBorrarNombre.text = PanelSeleccionado.Alumno.NombreAlumno;
        TextBorrarStatus.gameObject.SetActive(false);


    }

    //PULSAR EDITAR ALUMNO
    void OnBotonEditarClick(PanelAlumno panel)
    {
        Edicion = SesionScr.TipoEdicion.Editando;
        PanelSeleccionado = panel;

        CanvasEdit.gameObject.SetActive(true);
        TextEditTitulo.text = "EDITAR ALUMNO";

        Debug.Log("AÑADIDO POR " + PanelSeleccionado.Alumno.AnyadidoPor);

        EditNombreAlumno.GetComponentInParent<InputField>().text = PanelSeleccionado.Alumno.NombreAlumno;
        EditUsuario.GetComponentInParent<InputField>().text = PanelSeleccionado.Alumno.Usuario;
        // The stored password is never shown. The field is cleared and locked because the toggle
        // starts on keep the current password.
        EditPassword.GetComponentInParent<InputField>().text = "";
        EditPassword.GetComponentInParent<InputField>().interactable = false;

        editMantenerPassActual = true;
        EditToggleMantenerPass.interactable = true;
        EditToggleMantenerPass.isOn = true;

        EditAnyadidoPor.GetComponentInParent<InputField>().text = PanelSeleccionado.Alumno.AnyadidoPor;

        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;
        TextEditStatus.gameObject.SetActive(false);

    }

    public void PulsarBotonAnterior()
    {

        // Both arrows ignore clicks past the ends, so no page outside 1..maxPagina is ever listed.
        if (numPagina > 1)
        {
            numPagina--;
            ActualizarIndicadorPagina();
            ListarPagina();
        }

    }

    public void PulsarBotonSiguiente()
    {
        if (numPagina < maxPagina)
        {
            numPagina++;
            ActualizarIndicadorPagina();
            ListarPagina();
        }

    }

    public void PulsarBotonAnyadir()
    {
        Edicion = SesionScr.TipoEdicion.Anyadiendo;
        CanvasEdit.gameObject.SetActive(true);
        TextEditTitulo.text = "NUEVO ALUMNO";
        EditNombreAlumno.GetComponentInParent<InputField>().text = string.Empty;
        EditUsuario.GetComponentInParent<InputField>().text = string.Empty;
        EditPassword.GetComponentInParent<InputField>().text = string.Empty;

        // In add mode the toggle is forced off and locked, so PulsarBotonGuardar requires a
        // password.
        editMantenerPassActual = false;
        EditToggleMantenerPass.isOn = false;
        EditToggleMantenerPass.interactable = false;

        // Display only: GuardarAlumno sends SesionScr.NombreAdmin itself rather than this field.
        EditAnyadidoPor.GetComponentInParent<InputField>().text = SesionScr.NombreAdmin;

        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;
        TextEditStatus.gameObject.SetActive(false);

    }

    public void PulsarVolverAClases()
    {
        // The blocking canvas stays up while the other scene loads, so the list can't be clicked
        // meanwhile.
        CanvasBloqueo.gameObject.SetActive(true);
        SceneManager.LoadSceneAsync("EscenaProfeClases");
    }

    public void PulsarGenerarInforme()
    {
        GetComponent<GeneradorInformesScr>().GenerarInformeClase();
    }

    public void CerrarPanelInformeNoDisp()
    {
        PanelReporteNoDisp.gameObject.SetActive(false);
    }

    /// <summary>
    /// The session fields identify the admin and the class. This also runs after every successful
    /// add, edit or delete to refresh the list.
    /// </summary>
    void BuscarAlumnos()
    {
        WWWForm form = new WWWForm();

        form.AddField("IdAdmin", SesionScr.IdAdmin);
        form.AddField("TokenSesion", SesionScr.TokenSesion);
        form.AddField("IdClase", SesionScr.ClaseSeleccionada.Id);

        StartCoroutine(AccesoDB_Post("EmoAdmAlumnosProfeGET.php", form, BuscarAlumnos_Callback));

    }

    void BuscarAlumnos_Callback(string respuesta)
    {
        Debug.Log(respuesta);
        // An empty reply hides every row. Execution then goes on: splitting "" gives one empty
        // string, which the loop skips, so Alumnos ends up empty.
        if (respuesta.Length == 0) MostrarSinResultados();

        // A response that isn't records, such as an error page, is treated as an error, and the
        // list is emptied.
        bool errorBusqueda = false;
        if (respuesta.Length > 0 && !respuesta.StartsWith("ID:"))
        {
            respuesta = string.Empty;
            TextTop100.text = "Error inesperado al buscar alumnos.";
            TextTop100.gameObject.SetActive(true);
            errorBusqueda = true;
        }

        // Records are separated by "||" and fields by "|". Each field is "KEY:value", in the fixed
        // order ID, NOMBRE, EMAIL, ANYADIDOPOR, ANYADIDOPORID, NIVEL, RETO.
        string[] datosAlumnos = respuesta.Split(new string[] { "||" },
            System.StringSplitOptions.None);

        //LISTA DE ALUMNOS VACIA
        Alumnos = new List<Alumno>();

        //RELLENAMOS UNA ESTRUCTURA DE DATOS CON TODOS LOS ALUMNOS
        foreach (string datosAlumno in datosAlumnos)
        {
            if (datosAlumno.Length > 0)
            {
                string[] data = datosAlumno.Split('|');


                Alumno a = new Alumno();

                // A record with fewer than seven fields, or with a non-numeric ID, ANYADIDOPORID,
                // NIVEL or RETO, throws here, and the rest of the callback does not run.
                a.Id = int.Parse(GetDataValue(data[0], "ID:"));
                a.NombreAlumno = GetDataValue(data[1], "NOMBRE:");
                a.Usuario = GetDataValue(data[2], "EMAIL:");
                a.AnyadidoPor = GetDataValue(data[3], "ANYADIDOPOR:");
                a.AnyadidoPorId = int.Parse(GetDataValue(data[4], "ANYADIDOPORID:"));

                a.Nivel = int.Parse(GetDataValue(data[5], "NIVEL:"));
                a.Reto = int.Parse(GetDataValue(data[6], "RETO:"));

                Alumnos.Add(a);

            }

        }

        // Sorted before paging, so every page shows a consecutive alphabetical slice.
        Alumnos = Alumnos.OrderBy(p => p.NombreAlumno).ToList();

        //GESTIÓN DE PÁGINAS
        TextTop100.gameObject.SetActive(errorBusqueda);
        numPagina = 1;
        // Ceiling division by the page size. With 10 rows, 23 students give 22/10+1 = 3 pages and
        // 20 give 2. Zero students give -1/10+1 = 1, because integer division truncates toward
        // zero, so the indicator shows "1 / 1".
        maxPagina = (Alumnos.Count - 1) / PanelesAlumnos.Count + 1;
        CanvasBloqueo.gameObject.SetActive(false);
        ActualizarIndicadorPagina();
        ListarPagina();



    }

    void ActualizarIndicadorPagina()
    {
        TextNumPagina.text = numPagina.ToString() + " / " + maxPagina.ToString();
    }

    void ListarPagina()
    {
        // With 10 rows and 23 students, page 3 gives inicio 20 and fin min(29, 22) = 22, filling
        // rows 0 to 2. On an empty list fin is -1 and the loop does not run.
        int inicio = (numPagina - 1) * PanelesAlumnos.Count;
        int fin = Math.Min(inicio + PanelesAlumnos.Count - 1, Alumnos.Count - 1);
        int p = 0;//limite pagina activa
        for (int i = inicio; i <= fin; i++)
        {
            PanelesAlumnos[p].Panel.SetActive(true);
            PanelesAlumnos[p].Alumno = Alumnos[i];
            PanelesAlumnos[p].TextEmail.text = Alumnos[i].NombreAlumno;

            string retoActual = CalcularTextoRetoActual(Alumnos[i]);
            PanelesAlumnos[p].TextUsuario.text = retoActual;

            float porcentajeProgreso = CalcularProgreso(Alumnos[i]);
            PanelesAlumnos[p].BarraProgreso.fillAmount = porcentajeProgreso;

            p++;
        }

        //ALUMNOS QUE FALTAN
        for (int i = p; i < PanelesAlumnos.Count; i++)
        {
            PanelesAlumnos[i].Panel.SetActive(false);
        }
    }

    /// <summary>
    /// Nivel 0 means only registered and 5 means finished; other levels show the territory and the
    /// challenge, where reto 0 is the start. Nivel 2 with reto 0 gives "Territorio 2 - Inicio", and
    /// nivel 3 with reto 4 gives "Territorio 3 - Reto 4".
    /// </summary>
    string CalcularTextoRetoActual(Alumno alumno)
    {
        int nivel = alumno.Nivel;
        int reto = alumno.Reto;



        if (nivel == 0)
        {
            return "Solo registro";
        }

        if (nivel == 5)
        {
            return "Completado";
        }

        return "Territorio " + nivel + (reto == 0 ? " - Inicio" : " - Reto " + reto);


    }

    float CalcularProgreso(Alumno alumno)
    {
        int nivel = alumno.Nivel;
        int reto = alumno.Reto;

        if (nivel == 0)
        {
            return 0; //NO TIENE NINGÚN PROGRESO
        }

        reto = Math.Max(reto, 1); //simula que el inicio es el reto 1

        // Counts eight challenges for each finished level. Nivel 3 with reto 4 gives 2*8 + 3 = 19,
        // so the bar fills to 19/32, about 0.59. Nivel 1 at its start gives 0, and nivel 5 at reto
        // 0 or 1 gives 32/32 = 1.
        int totalretossuperados = ((nivel - 1) * 8) + (reto - 1);

        //total 32
        return totalretossuperados / 32f;
    }


    void MostrarSinResultados()
    {

        foreach (PanelAlumno pa in PanelesAlumnos)
        {
            pa.Panel.SetActive(false);
        }

    }

    public void PulsarBotonGuardar()
    {
        // '|' and ':' separate fields and keys in the listing reply parsed by
        // BuscarAlumnos_Callback, so they are replaced in names before saving.
        editAlumnoClean = EditNombreAlumno.text.Replace('|', ' ').Replace(':', ' ');
        // The username is lowercased before the checks, and in that form it is sent.
        editUsuario = EditUsuario.text.ToLower();
        editPassword = EditPassword.text;


        // A password is required only when the current one isn't kept, and that is always the case
        // in add mode.
        if (string.IsNullOrEmpty(editAlumnoClean) || 
            string.IsNullOrEmpty(editUsuario) ||
            ((false == editMantenerPassActual) && string.IsNullOrEmpty(editPassword)))
        {
            TextEditStatus.text = "Se debe rellenar todos los campos";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }

        string patronUsuario = "[^A-Za-z0-9]+";

        // The pattern matches any character outside ASCII letters and digits, so a match means the
        // input is invalid; "ñ" is rejected too.
        if (Regex.Match(editUsuario, patronUsuario).Success)
        {
            TextEditStatus.text = "El usuario sólo puede contener números y letras";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }

        // Checked after the character rule. "ana2024" has 7 characters and is rejected.
        if (editUsuario.Length < 8 || editUsuario.Length > 14)
        {
            TextEditStatus.text = "El usuario debe contener entre 8 y 14 caracteres";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }

        if (false == editMantenerPassActual)
        {
            // The generator's symbols "!@#$%+=" are a subset of these, and its 9 characters fit 8
            // to 14, so a generated password passes both checks.
            string patronPassword = "[^A-Za-z0-9!@#$%()+=]+";

            if (Regex.Match(editPassword, patronPassword).Success)
            {
                TextEditStatus.text = "La contraseña solo puede contener letras, números y los caracteres !@#$%()+=";
                TextEditStatus.gameObject.SetActive(true);
                return;
            }

            if (editPassword.Length < 8 || editPassword.Length > 14)
            {
                TextEditStatus.text = "La contraseña debe contener entre 8 y 14 caracteres";
                TextEditStatus.gameObject.SetActive(true);
                return;
            }
        }



        // The inputs and buttons stay locked until the callback, so a second save can't be sent
        // while one is pending.
        EditNombreAlumno.GetComponentInParent<InputField>().interactable = false;
        EditUsuario.GetComponentInParent<InputField>().interactable = false;
        EditPassword.GetComponentInParent<InputField>().interactable = false;

        BotonGuardar.interactable = false;
        BotonCancelar.interactable = false;

        // Edicion was set by whichever button opened the dialog: PulsarBotonAnyadir or a row's
        // edit button.
        if (Edicion == SesionScr.TipoEdicion.Anyadiendo) GuardarAlumno();
        else ActualizarAlumno();



    }

    public void PulsarBotonMantenerPassActual()
    {
        // Turning keep on clears and locks the password field and the generate button; turning it
        // off unlocks both.
        editMantenerPassActual = EditToggleMantenerPass.isOn;
        var input = EditPassword.transform.parent.gameObject.GetComponent<InputField>();

        if (editMantenerPassActual)
        {
            input.text = "";
            input.interactable = false;

            BotonGenerarPass.interactable = false;
        }
        else
        {
            input.interactable = true;
            BotonGenerarPass.interactable = true;
        }
    }

    void GuardarAlumno()
    {
        TextEditStatus.text = "Guardando...";
        TextEditStatus.gameObject.SetActive(true);

        WWWForm form = new WWWForm();

        form.AddField("IdAdmin", SesionScr.IdAdmin);
        form.AddField("TokenSesion", SesionScr.TokenSesion);
        form.AddField("IdClase", SesionScr.ClaseSeleccionada.Id);

        form.AddField("Nombre", editAlumnoClean);
        form.AddField("Email", editUsuario);
        form.AddField("Password", editPassword);
        form.AddField("Anyadido", SesionScr.NombreAdmin);
        form.AddField("AnyadidoId", SesionScr.IdAdmin);

        StartCoroutine(AccesoDB_Post("EmoAdmUsuariosPOST_V2.php", form, GuardarAlumno_Callback));
    }

    void GuardarAlumno_Callback(string respuesta)
    {
        Debug.Log(respuesta);

        EditNombreAlumno.GetComponentInParent<InputField>().interactable = true;
        EditUsuario.GetComponentInParent<InputField>().interactable = true;
        EditPassword.GetComponentInParent<InputField>().interactable = true;

        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;

        // "EXISTE" means the username is taken and "OK" means success; anything else is shown as
        // an error. On failure the dialog stays open with the inputs unlocked so the values can be
        // corrected.
        if (respuesta == "EXISTE")
        {
            TextEditStatus.text = "Ya existe un alumno con ese usuario";
            TextEditStatus.gameObject.SetActive(true);
        }
        else if (respuesta == "OK")
        {
            //VOLVER A CARGAR LOS ALUMNOS
            BuscarAlumnos();

            //CERRAR VENTANA DE EDICIÓN
            CanvasEdit.gameObject.SetActive(false);
        }
        else
        {
            TextEditStatus.text = "Error inesperado insertando el alumno";
            TextEditStatus.gameObject.SetActive(true);
        }

    }

    void ActualizarAlumno()
    {
        TextEditStatus.text = "Actualizando...";
        TextEditStatus.gameObject.SetActive(true);

        WWWForm form = new WWWForm();

        form.AddField("IdAdmin", SesionScr.IdAdmin);
        form.AddField("TokenSesion", SesionScr.TokenSesion);
        // The update is keyed by the student Id of the selected row; unlike an insert, it sends no
        // IdClase.
        form.AddField("Id", PanelSeleccionado.Alumno.Id);

        form.AddField("Nombre", editAlumnoClean);
        form.AddField("Email", editUsuario);

        if (editMantenerPassActual)
        {
            // "_" can't be confused with a password the user typed, since the checks reject '_'
            // and anything shorter than 8 characters.
            form.AddField("Password", "_");
        }
        else
        {
            form.AddField("Password", editPassword);

        }

        StartCoroutine(AccesoDB_Post("EmoAdmUsuariosUPD_V2.php", form, ActualizarAlumno_Callback));
    }

    void ActualizarAlumno_Callback(string respuesta)
    {
        Debug.Log(respuesta);

        EditNombreAlumno.GetComponentInParent<InputField>().interactable = true;
        EditUsuario.GetComponentInParent<InputField>().interactable = true;
        // Locked while the current password is kept, as the toggle left it.
        EditPassword.GetComponentInParent<InputField>().interactable = !editMantenerPassActual;

        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;

        if (respuesta == "EXISTE")
        {
            TextEditStatus.text = "Ya existe otro alumno con ese usuario";
            TextEditStatus.gameObject.SetActive(true);
        }
        else if (respuesta == "OK")
        {
            //VOLVER A CARGAR LOS ALUMNOS
            BuscarAlumnos();

            //CERRAR VENTANA DE EDICIÓN
            CanvasEdit.gameObject.SetActive(false);
        }
        else
        {
            TextEditStatus.text = "Error inesperado actualizando el alumno";
            TextEditStatus.gameObject.SetActive(true);
        }
    }


    public void PulsarBotonGenerarPass()
    {
        AleatorioSeguro r = new AleatorioSeguro();

        int longitudPass = 9;

        //generar caracteres aleatorios de un tipo
        string especiales = "!@#$%+=";
        // The upper bound is exclusive, so a password has 1 or 2 symbols, 2 or 3 digits, and
        // letters in the remaining 4 to 6 of the 9 places. For example, 2 symbols and 3 digits
        // leave 4 letters.
        int numEspeciales = r.Next(1, 3);
        // Digits 0 and 1 are left out, and letras leaves out i, l and o, so neither case of those
        // letters ever appears.
        string numeros = "23456789";
        int numNumeros = r.Next(2, 4);
        string letras = "abcdefghjkmnpqrstuvwxyz"; //minusculas

        char[] chars = new char[longitudPass];
        List<int> indexesDisponibles = new List<int>();

        // Free positions are drawn from this list and removed, so no position is written twice,
        // and the final loop runs until every position holds a character.
        for (int i = 0; i < longitudPass; i++)
        {
            indexesDisponibles.Add(i);
        }

        for (int i = 0; i < numEspeciales; i++)
        {
            char caracter = especiales[r.Next(0, especiales.Length)];
            int pos = indexesDisponibles[r.Next(0, indexesDisponibles.Count)];
            indexesDisponibles.Remove(pos);
            chars[pos] = caracter;
        }

        for (int i = 0; i < numNumeros; i++)
        {
            char caracter = numeros[r.Next(0, numeros.Length)];
            int pos = indexesDisponibles[r.Next(0, indexesDisponibles.Count)];
            indexesDisponibles.Remove(pos);
            chars[pos] = caracter;
        }

        while (indexesDisponibles.Count > 0)
        {
            char caracter = letras[r.Next(0, letras.Length)];

            int pos = indexesDisponibles[r.Next(0, indexesDisponibles.Count)];
            indexesDisponibles.Remove(pos);

            // A coin flip makes each letter upper or lower case.
            chars[pos] = r.Next(0, 2) == 0 ? caracter : caracter.ToString().ToUpper()[0];

        }

        string pass = new string(chars);

        // Writes into the InputField, so the password is visible before saving and is sent by
        // PulsarBotonGuardar like one typed by hand.
        var input = EditPassword.transform.parent.gameObject.GetComponent<InputField>();
        input.text = pass;

    }

    public void PulsarBotonCancelar()
    {
        CanvasEdit.gameObject.SetActive(false);
    }

    public void PulsarBorrarConfirmar()
    {
        BorrarAlumno();
    }

    void BorrarAlumno()
    {
        TextBorrarStatus.text = "Borrando...";
        TextBorrarStatus.gameObject.SetActive(true);
        // Both buttons stay locked until BorrarAlumno_Callback unlocks them.
        BotonBorrarConfirmar.interactable = false;
        BotonBorrarCancelar.interactable = false;


        WWWForm form = new WWWForm();

        form.AddField("IdAdmin", SesionScr.IdAdmin);
        form.AddField("TokenSesion", SesionScr.TokenSesion);
        form.AddField("Id", PanelSeleccionado.Alumno.Id);

        StartCoroutine(AccesoDB_Post("EmoAdmUsuariosDEL_V2.php", form, BorrarAlumno_Callback));
    }

    void BorrarAlumno_Callback(string respuesta)
    {
        Debug.Log(respuesta);
        BotonBorrarConfirmar.interactable = true;
        BotonBorrarCancelar.interactable = true;

        if (respuesta == "OK")
        {
            //VOLVER A CARGAR LOS ALUMNOS
            BuscarAlumnos();

            //CERRAR VENTANA DE BORRADO
            CanvasBorrar.gameObject.SetActive(false);
        }
        else
        {
            // On failure the dialog stays open; the status text is already visible from
            // BorrarAlumno.
            TextBorrarStatus.text = "Error inesperado al borrar el alumno";
        }
    }

    public void PulsarBorrarCancelar()
    {
        CanvasBorrar.gameObject.SetActive(false);
    }

    public void PulsarBotonAutorizados()
    {
        SceneManager.LoadSceneAsync("EscenaAutClase");
    }

    /// <summary>
    /// Returns the text after the first occurrence of the key, cut at a '|'.
    /// GetDataValue("NOMBRE:Ana", "NOMBRE:") gives "Ana".
    /// </summary>
    string GetDataValue(string data, string index)
    {
        string value = data.Substring(data.IndexOf(index) + index.Length);
        if (value.Contains("|")) value = value.Remove(value.IndexOf("|"));
        return value;
    }

    /// <summary>
    /// Posts the form to SesionScr.UrlBase plus the script name, waits for the reply, and passes
    /// its body text to the callback, which may be null.
    /// </summary>
    IEnumerator AccesoDB_Post(string urlSesionPhp, WWWForm formSesion, System.Action<string> callback = null)
    {
        string resultado = "ERROR";

        using (UnityWebRequest www = UnityWebRequest.Post(SesionScr.UrlBase + urlSesionPhp, formSesion))
        {
            yield return www.SendWebRequest();

            resultado = www.downloadHandler.text;
        }

        callback?.Invoke(resultado);

    }

    // GENERADOR ALEATORIO CRIPTOGRÁFICO PARA CONTRASEÑAS
    class AleatorioSeguro
    {
        /// <summary>
        /// One generator and one buffer serve every draw of this instance; PulsarBotonGenerarPass
        /// creates a new instance for each password.
        /// </summary>
        readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();
        readonly byte[] buffer = new byte[4];

        public int Next(int min, int max)
        {
            // Gives an integer in [min, max), with max exclusive; when max equals min it returns
            // min.
            uint rango = (uint)(max - min);
            if (rango == 0) return min;

            // Rejection sampling keeps valor % rango uniform. For rango 7, uint.MaxValue % 7 is 3,
            // so limite is 4294967292; the four values from there up are drawn again, and the
            // 4294967292 values kept are an exact multiple of 7.
            uint limite = uint.MaxValue - (uint.MaxValue % rango);
            uint valor;
            do
            {
                rng.GetBytes(buffer);
                valor = BitConverter.ToUInt32(buffer, 0);
            } while (valor >= limite);

            return (int)(min + valor % rango);
        }
    }

}
