/*
 * Lists the students of the class held in SesionScr, spreads them over a fixed set of tagged scene
 * panels page by page, and lets an admin add, edit or delete them through POST requests to PHP
 * endpoints. Awake builds the panel wrappers first, then Start asks the server for the list. The
 * callback parses the reply into Alumno records, sorts them by name and shows page 1. The save and
 * delete replies call BuscarAlumnos again on "OK", so the list and paging are rebuilt from the
 * server. PanelSeleccionado and Edicion carry which student and which mode the open dialog is
 * about, from the button click until the server replies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AlumnosScr : MonoBehaviour {

    public Canvas CanvasBloqueo;

    [Header("BrowseAlumnos")]
    public Text TextTitulo;
    public Text TextNumPagina;
    public Text TextTop100;

    /// <summary>
    /// Kept sorted by GameObject name, so index i here and in PanelesAlumnos is the i-th slot of
    /// every page.
    /// </summary>
    private GameObject[] PanelsListado;
    private List<PanelAlumno> PanelesAlumnos;

    private List<Alumno> Alumnos;
    /// <summary>
    /// Pages are 1-based; maxPagina is set only when a list reply arrives and is never below 1.
    /// </summary>
    private int numPagina = 1;
    private int maxPagina;

    [Header("EditarAlumno")]
    public Canvas CanvasEdit;
    public Text TextEditTitulo;
    public Text EditUsuario;
    public Text EditPassword;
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

    // Control edición
    private PanelAlumno PanelSeleccionado;
    /// <summary>
    /// Set by the add and edit clicks and read by PulsarBotonGuardar to choose between insert and
    /// update.
    /// </summary>
    private SesionScr.TipoEdicion Edicion;
    /// <summary>
    /// Holds the same lowercased text as editUsuario and is sent as the student name on insert.
    /// </summary>
    private string editAlumnoClean;
    private string editUsuario;
    private string editPassword;

    /// <summary>
    /// Runs before Start, so PanelesAlumnos exists before the list reply divides by its count;
    /// SesionScr.ClaseSeleccionada must already be set.
    /// </summary>
    private void Awake() {
        TextTitulo.text = "USUARIOS REGISTRADOS\n"
            + SesionScr.ClaseSeleccionada.NombreClase;
        CargarPanelesListado();
    }

    private void Start() {
        BuscarAlumnos();
    }

    private void CargarPanelesListado() {
        // FindGameObjectsWithTag gives no guaranteed order, hence the sort by name on the next
        // line.
        PanelsListado = GameObject.FindGameObjectsWithTag("ElementoListado");
        PanelsListado = PanelsListado.OrderBy(p => p.name).ToArray();
        PanelesAlumnos = new List<PanelAlumno>();
        for (int i = 0; i < PanelsListado.Length; i++) {
            GameObject p = PanelsListado[i];
            PanelAlumno panelAlumno = new PanelAlumno();
            panelAlumno.Panel = p;

            // Each panel must have its user label as its first Text child, and Delete and Edit as
            // its first and second Button children.
            Text[] textComp = p.GetComponentsInChildren<Text>();
            panelAlumno.TextUsuario = textComp[0];
            Button[] buttonComp = p.GetComponentsInChildren<Button>();
            panelAlumno.BotonBorrar = buttonComp[0];
            panelAlumno.BotonEditar = buttonComp[1];

            // panelAlumno is declared inside the loop, so each lambda captures its own panel
            // rather than the last one.
            panelAlumno.BotonBorrar.onClick.AddListener(() => OnBotonBorrarClick(panelAlumno));
            panelAlumno.BotonEditar.onClick.AddListener(() => OnBotonEditarClick(panelAlumno));

            // Admins below level 1 see the list read-only; ListarPagina applies the same rule
            // again each time a page is drawn.
            if (SesionScr.NivelAdmin < 1) {
                panelAlumno.BotonBorrar.interactable = false;
                panelAlumno.BotonEditar.interactable = false;
            }

            PanelesAlumnos.Add(panelAlumno);
        }
        // Every slot stays hidden until the server reply fills a page.
        MostrarSinResultados();
    }

    private void OnBotonBorrarClick(PanelAlumno panel) {
        // Remembered so BorrarAlumno can read the student's Id when the user confirms.
        PanelSeleccionado = panel;
        CanvasBorrar.gameObject.SetActive(true);
        TextBorrarNombre.text = PanelSeleccionado.Alumno.NombreAlumno;
        TextBorrarStatus.gameObject.SetActive(false);
    }

    private void OnBotonEditarClick(PanelAlumno panel) {
        Edicion = SesionScr.TipoEdicion.Editando;
        PanelSeleccionado = panel;
        CanvasEdit.gameObject.SetActive(true);
        TextEditTitulo.text = "EDITAR ALUMNO";
        Debug.Log("AÑADIDO POR " + PanelSeleccionado.Alumno.AnyadidoPor);
        EditUsuario.GetComponentInParent<InputField>().text = PanelSeleccionado.Alumno.Usuario;
        // The password is cleared, and PulsarBotonGuardar rejects passwords shorter than 8, so
        // saving an edit always sets a new password.
        EditPassword.GetComponentInParent<InputField>().text = "";
        // EditUsuario and the other Text fields sit inside InputFields, and the InputField text is
        // what the user sees and edits.
        EditAnyadidoPor.GetComponentInParent<InputField>().text = PanelSeleccionado.Alumno.AnyadidoPor;
        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;
        TextEditStatus.gameObject.SetActive(false);
    }

    public void PulsarBotonAnterior() {
        // The page bounds are 1 and maxPagina; the indicator is updated before the panels are
        // refilled.
        if (numPagina > 1) {
            numPagina--;
            ActualizarIndicadorPagina();
            ListarPagina();
        }
    }

    public void PulsarBotonSiguiente() {
        if (numPagina < maxPagina) {
            numPagina++;
            ActualizarIndicadorPagina();
            ListarPagina();
        }
    }

    public void PulsarBotonAnyadir() {
        Edicion = SesionScr.TipoEdicion.Anyadiendo;
        CanvasEdit.gameObject.SetActive(true);
        TextEditTitulo.text = "NUEVO ALUMNO";
        EditUsuario.GetComponentInParent<InputField>().text = string.Empty;
        EditPassword.GetComponentInParent<InputField>().text = string.Empty;
        // This shows the current admin, but GuardarAlumno sends SesionScr.NombreAdmin directly and
        // does not read this field.
        EditAnyadidoPor.GetComponentInParent<InputField>().text = SesionScr.NombreAdmin;
        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;
        TextEditStatus.gameObject.SetActive(false);
    }

    public void PulsarVolverAClases() {
        // Shows the blocking canvas so no button can be pressed while the next scene loads.
        CanvasBloqueo.gameObject.SetActive(true);
        SceneManager.LoadSceneAsync("EscenaClases");
    }

    public void PulsarGenerarInforme() {
        GetComponent<GeneradorInformesScr>().GenerarInformeClase();
    }

    public void CerrarPanelInformeNoDisp() {
        PanelReporteNoDisp.gameObject.SetActive(false);
    }

    /// <summary>
    /// The request carries the session credentials and the class id; CanvasBloqueo is hidden only
    /// when the reply reaches BuscarAlumnos_Callback.
    /// </summary>
    private void BuscarAlumnos() {
        WWWForm formSesion = new WWWForm();
        formSesion.AddField("IdAdmin", SesionScr.IdAdmin);
        formSesion.AddField("TokenSesion", SesionScr.TokenSesion);
        formSesion.AddField("IdClase", SesionScr.ClaseSeleccionada.Id);
        StartCoroutine(AccesoDB_Post("EmoAdmUsuariosGET_V2.php", formSesion, BuscarAlumnos_Callback));
    }

    // Llena la pantalla con todos los datos obtenidos
    private void BuscarAlumnos_Callback(string respuesta) {
        Debug.Log(respuesta);
        // An empty reply hides the panels and then goes on: the split gives one empty part, which
        // is skipped, so the list ends up empty.
        if (respuesta.Length == 0) {
            MostrarSinResultados();
        }
        bool errorBusqueda = false;
        // A reply that isn't records (a server error page, or the "ERROR" of AccesoDB_Post) is
        // treated as an error: the text is cleared so the list ends up empty and the error label
        // stays visible.
        if (respuesta.Length > 0 && !respuesta.StartsWith("ID:")) {
            respuesta = string.Empty;
            TextTop100.text = "Error inesperado al buscar alumnos.";
            TextTop100.gameObject.SetActive(true);
            errorBusqueda = true;
        }

        Alumnos = new List<Alumno>();

        // Records are separated by "||" and fields by "|", in a fixed order, e.g.
        // "ID:5|NOMBRE:ana|EMAIL:ana|ANYADIDOPOR:x|ANYADIDOPORID:2".
        string[] parts = respuesta.Split(new string[] { "||" },
            StringSplitOptions.None);
        for (int i = 0; i < parts.Length; i++) {
            string dataPart = parts[i];
            if (dataPart.Length == 0) {
                continue;
            }
            string[] data = dataPart.Split('|');
            Alumno alumno = new Alumno();
            alumno.Id = int.Parse(GetDataValue(data[0], "ID:"));
            alumno.NombreAlumno = GetDataValue(data[1], "NOMBRE:");
            alumno.Usuario = GetDataValue(data[2], "EMAIL:");
            alumno.AnyadidoPor = GetDataValue(data[3], "ANYADIDOPOR:");
            alumno.AnyadidoPorId = int.Parse(GetDataValue(data[4], "ANYADIDOPORID:"));
            Alumnos.Add(alumno);
        }
        // Sorting by name makes the pages alphabetical, whatever order the server sent.
        Alumnos = Alumnos.OrderBy(p => p.NombreAlumno).ToList();
        TextTop100.gameObject.SetActive(errorBusqueda);
        // A fresh list always reopens on page 1, including after a save or delete.
        numPagina = 1;
        // Integer division rounds toward zero: 13 students on 6 panels give 12/6+1 = 3 pages, and
        // 0 students give -1/6+1 = 1 page.
        maxPagina = (Alumnos.Count - 1) / PanelesAlumnos.Count + 1;
        CanvasBloqueo.gameObject.SetActive(false);
        ActualizarIndicadorPagina();
        ListarPagina();
    }

    private void ActualizarIndicadorPagina() {
        TextNumPagina.text = numPagina + " / " + maxPagina;
    }

    /// <summary>
    /// Example with 6 panels and 8 students on page 2: iniLista = 6 and finLista = min(11, 7) = 7,
    /// so slots 0–1 are filled and 2–5 are hidden. With no students finLista is -1 and every slot
    /// is hidden.
    /// </summary>
    private void ListarPagina() {
        int iniLista = (numPagina - 1) * PanelesAlumnos.Count;
        int finLista = Math.Min(iniLista + PanelesAlumnos.Count - 1, Alumnos.Count - 1);

        int pos = 0;
        for (int i = iniLista; i <= finLista; i++) {
            PanelesAlumnos[pos].Panel.SetActive(true);
            // The Alumno is stored on the slot so the delete and edit handlers know which record
            // was clicked.
            PanelesAlumnos[pos].Alumno = Alumnos[i];

            PanelesAlumnos[pos].TextUsuario.text = Alumnos[i].Usuario;
            if (SesionScr.NivelAdmin >= 1) {
                PanelesAlumnos[pos].BotonEditar.interactable = true;
                PanelesAlumnos[pos].BotonBorrar.interactable = true;
            } else {
                PanelesAlumnos[pos].BotonEditar.interactable = false;
                PanelesAlumnos[pos].BotonBorrar.interactable = false;
            }
            pos++;
        }
        for (int i = pos; i < PanelesAlumnos.Count; i++) {
            PanelesAlumnos[i].Panel.SetActive(false);
        }
    }

    private void MostrarSinResultados() {
        foreach (PanelAlumno panel in PanelesAlumnos) {
            panel.Panel.SetActive(false);
        }
    }

    public void PulsarBotonGuardar() {
        // The username is lowercased before it is checked and sent.
        editUsuario = EditUsuario.text.ToLower();
        editAlumnoClean = editUsuario;
        editPassword = EditPassword.text;

        // Validar password. Restricciones iguales a las del login del utilizador.
        string passExprNeg = @"[^A-Za-z0-9!@#$%()+=]+";
        Match m = Regex.Match(editPassword, passExprNeg);
        if (m.Success) {
            TextEditStatus.text = "La contraseña solo puede contener letras, números y los caracteres !@#$%()+=";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }
        if (editPassword.Length < 8 || editPassword.Length > 14) {
            TextEditStatus.text = "La contraseña debe contener entre 8 y 14 caracteres";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }
        // Both buttons stay disabled until the save or update callback turns them back on, which
        // blocks a second request.
        BotonGuardar.interactable = false;
        BotonCancelar.interactable = false;

        if (Edicion == SesionScr.TipoEdicion.Anyadiendo) {
            GuardarAlumno();
        } else {
            ActualizarAlumno();
        }
    }

    public void PulsarBotonMantenerPassActual() {
        // Turns the password InputField and the generate button back on.
        EditPassword.transform.parent.gameObject.GetComponent<InputField>().interactable = true;
        BotonGenerarPass.interactable = true;
    }

    private void GuardarAlumno() {
        TextEditStatus.text = "Guardando...";
        TextEditStatus.gameObject.SetActive(true);
        WWWForm formSesion = new WWWForm();
        formSesion.AddField("IdAdmin", SesionScr.IdAdmin);
        formSesion.AddField("TokenSesion", SesionScr.TokenSesion);
        formSesion.AddField("IdClase", SesionScr.ClaseSeleccionada.Id);
        // Name and email both get the lowercased username; the added-by name and id come from the
        // session.
        formSesion.AddField("Nombre", editAlumnoClean);
        formSesion.AddField("Email", editUsuario);
        formSesion.AddField("Password", editPassword);
        formSesion.AddField("Anyadido", SesionScr.NombreAdmin);
        formSesion.AddField("AnyadidoId", SesionScr.IdAdmin);
        StartCoroutine(AccesoDB_Post("EmoAdmUsuariosPOST_V2.php", formSesion, GuardarAlumno_Callback));
    }

    private void GuardarAlumno_Callback(string respuesta) {
        // EXISTE, OK o ERROR
        Debug.Log(respuesta);
        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;
        // The server replies "EXISTE" for a taken username. Any other text that is not "OK",
        // including "ERROR" from AccesoDB_Post, counts as an unexpected error.
        if (respuesta == "EXISTE") {
            TextEditStatus.text = "Ya existe un alumno con ese usuario";
            TextEditStatus.gameObject.SetActive(true);
        } else if (respuesta == "OK") {
            // Reloading rebuilds the list and resets paging before the dialog closes.
            BuscarAlumnos();
            CanvasEdit.gameObject.SetActive(false);
        } else {
            TextEditStatus.text = "Error inesperado insertando el alumno";
            TextEditStatus.gameObject.SetActive(true);
        }
    }

    private void ActualizarAlumno() {
        TextEditStatus.text = "Actualizando...";
        TextEditStatus.gameObject.SetActive(true);
        WWWForm formSesion = new WWWForm();
        formSesion.AddField("IdAdmin", SesionScr.IdAdmin);
        formSesion.AddField("TokenSesion", SesionScr.TokenSesion);
        // The update is keyed by the Id of the clicked panel's student and sends no class id.
        formSesion.AddField("Id", PanelSeleccionado.Alumno.Id);
        formSesion.AddField("Nombre", editUsuario);
        formSesion.AddField("Email", editUsuario);
        formSesion.AddField("Password", editPassword);
        StartCoroutine(AccesoDB_Post("EmoAdmUsuariosUPD_V2.php", formSesion, ActualizarAlumno_Callback));
    }

    private void ActualizarAlumno_Callback(string respuesta) {
        // EXISTE, OK o ERROR
        Debug.Log(respuesta);
        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;
        if (respuesta == "EXISTE") {
            TextEditStatus.text = "Ya existe otro alumno con ese usuario";
            TextEditStatus.gameObject.SetActive(true);
        } else if (respuesta == "OK") {
            BuscarAlumnos();
            CanvasEdit.gameObject.SetActive(false);
        } else {
            TextEditStatus.text = "Error inesperado actualizando el alumno";
            TextEditStatus.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Builds a 9-character password: 1–2 symbols, 2–3 digits, and letters for the rest. With 2
    /// symbols and 3 digits, 4 letters remain. The symbol set lies inside the one
    /// PulsarBotonGuardar accepts, so the result passes validation.
    /// </summary>
    public void PulsarBotonGenerarPass() {
        AleatorioSeguro random = new AleatorioSeguro();
        int longitudPass = 9;
        string simbolos = @"!@#$%+=";
        int simb = random.Next(1, 3); // Entre 1 y 2 puestos reservados para los simbolos
        // These sets leave out 0, 1, i, l and o.
        string numeros = "23456789";
        int num = random.Next(2, 4); // Entre 2 y 3 puestos reservados para los numeros
        string caracteres = "abcdefghjkmnpqrstuvwxyz";

        char[] password = new char[longitudPass];

        // Positions are drawn from this pool and removed once used, so every index is filled
        // exactly once and the symbols and digits land at random places.
        List<int> availablePlaces = new List<int>();
        for (int i = 0; i < longitudPass; i++) {
            availablePlaces.Add(i);
        }

        for (int i = 0; i < simb; i++) {
            char cUsar = simbolos[random.Next(0, simbolos.Length)];
            int iUsar = availablePlaces[random.Next(0, availablePlaces.Count)];
            availablePlaces.Remove(iUsar);
            password[iUsar] = cUsar;
        }
        for (int i = 0; i < num; i++) {
            char cUsar = numeros[random.Next(0, numeros.Length)];
            int iUsar = availablePlaces[random.Next(0, availablePlaces.Count)];
            availablePlaces.Remove(iUsar);
            password[iUsar] = cUsar;
        }
        while (availablePlaces.Count > 0) {
            // Elegir si mayúscula o minúscula
            char cUsar = caracteres[random.Next(0, caracteres.Length)];
            int iUsar = availablePlaces[random.Next(0, availablePlaces.Count)];
            availablePlaces.Remove(iUsar);
            // Each letter gets a coin flip between lower and upper case.
            password[iUsar] = random.Next(0, 2) == 0 ? cUsar : cUsar.ToString().ToUpper()[0];
        }
        string pass = new string(password);
        // The password is written into the InputField, so the user sees it and PulsarBotonGuardar
        // reads it from there.
        EditPassword.transform.parent.gameObject.GetComponent<InputField>().text = pass;
    }

    public void PulsarBotonCancelar() {
        CanvasEdit.gameObject.SetActive(false);
    }

    public void PulsarBorrarConfirmar() {
        BorrarAlumno();
    }


    private void BorrarAlumno() {
        TextBorrarStatus.text = "Borrando...";
        TextBorrarStatus.gameObject.SetActive(true);
        // Both dialog buttons stay disabled until BorrarAlumno_Callback replies.
        BotonBorrarConfirmar.interactable = false;
        BotonBorrarCancelar.interactable = false;

        WWWForm formSesion = new WWWForm();
        formSesion.AddField("IdAdmin", SesionScr.IdAdmin);
        formSesion.AddField("TokenSesion", SesionScr.TokenSesion);
        formSesion.AddField("Id", PanelSeleccionado.Alumno.Id);
        StartCoroutine(AccesoDB_Post("EmoAdmUsuariosDEL_V2.php", formSesion, BorrarAlumno_Callback));
    }

    private void BorrarAlumno_Callback(string respuesta) {
        // OK o ERROR
        Debug.Log(respuesta);
        BotonBorrarConfirmar.interactable = true;
        BotonBorrarCancelar.interactable = true;
        // On failure the dialog stays open, and the status label, already visible from
        // "Borrando...", shows the error.
        if (respuesta == "OK") {
            BuscarAlumnos();
            CanvasBorrar.gameObject.SetActive(false);
        } else {
            TextBorrarStatus.text = "Error inesperado al borrar el alumno";
        }
    }

    public void PulsarBorrarCancelar() {
        CanvasBorrar.gameObject.SetActive(false);
    }


    public void PulsarBotonAutorizados() {
        SceneManager.LoadSceneAsync("EscenaAutClase");
    }

    /// <summary>
    /// Returns the text after the first occurrence of the key, cut at the first '|'. For example,
    /// "ID:12" with key "ID:" gives "12". Because the caller has already split on '|', the cut
    /// normally finds nothing to remove.
    /// </summary>
    private string GetDataValue(string data, string index) {
        string value = data.Substring(data.IndexOf(index) + index.Length);
        if (value.Contains("|")) {
            value = value.Remove(value.IndexOf("|"));
        }
        return value;
    }

    /// <summary>
    /// The endpoint name is appended to SesionScr.UrlBase. The reply starts as "ERROR", so if the
    /// request throws before the body is read, the finally block still hands the callback a value
    /// that every caller treats as a failure.
    /// </summary>
    IEnumerator AccesoDB_Post(string urlSesionPhp, WWWForm formSesion, Action<string> callback = null) {
        string respuesta = "ERROR";
        try {
            using UnityWebRequest conexionSesion = UnityWebRequest.Post(SesionScr.UrlBase + urlSesionPhp, formSesion);
            // Request and wait for the desired page.
            yield return conexionSesion.SendWebRequest();
            respuesta = conexionSesion.downloadHandler.text;
        } finally {
            // Because this runs in finally, the callback fires once when the coroutine ends,
            // whether the request completed or threw.
            callback?.Invoke(respuesta);
        }
    }

    /// <summary>
    /// Gives integers in [minValue, maxValue) from a cryptographic generator, reusing one 4-byte
    /// buffer across calls.
    /// </summary>
    private sealed class AleatorioSeguro {
        private readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();
        private readonly byte[] buffer = new byte[4];

        public int Next(int minValue, int maxValue) {
            uint rango = (uint)(maxValue - minValue);
            if (rango == 0) {
                return minValue;
            }
            // limite is the largest multiple of rango that fits in a uint, and draws at or above
            // it are redrawn so the modulo is not biased. For rango 7, uint.MaxValue % 7 is 3, so
            // limite is 4294967292 and the top 4 values are rejected.
            uint limite = uint.MaxValue - uint.MaxValue % rango;
            uint valor;
            do {
                rng.GetBytes(buffer);
                valor = BitConverter.ToUInt32(buffer, 0);
            } while (valor >= limite);
            return (int)(minValue + valor % rango);
        }
    }
}

/// <summary>
/// Wraps one on-screen slot. CargarPanelesListado sets Panel, TextUsuario, BotonBorrar and
/// BotonEditar, and ListarPagina sets Alumno to the record shown in the slot.
/// </summary>
public class PanelAlumno {
    public Alumno Alumno;
    public GameObject Panel;
    public Text TextEmail;
    public Text TextUsuario;
    public Image BarraProgreso;
    public Button BotonBorrar;
    public Button BotonEditar;
    public Button BotonListar;
}

/// <summary>
/// BuscarAlumnos_Callback fills Id, NombreAlumno, Usuario, AnyadidoPor and AnyadidoPorId from each
/// server record.
/// </summary>
public class Alumno {
    public int Id;
    public int IdClase;
    public string NombreAlumno;
    public string Usuario;
    public string Password;
    public string AnyadidoPor;
    public int AnyadidoPorId;
    public int Nivel;
    public int Reto;
}
