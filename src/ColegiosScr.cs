/*
 * Runs the school list screen. It searches schools on the server, shows the results a page at a
 * time in a fixed set of scene panels, and adds, edits or deletes a school through modal canvases.
 * Every server call goes through AccesoDB_Post, a coroutine that posts a form and hands the reply
 * text to a callback. The callbacks parse the replies, re-enable the controls and rerun the search
 * to refresh the list. State passes to other scenes through the static SesionScr fields: session
 * credentials, the last filters and the selected school.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class ColegiosScr : MonoBehaviour
{
    //CANVAS GENERALES
    public Canvas CanvasBloqueo;
    //CONTROLES COLEGIOS
    [Header("BrowseColegios")]
    public Text FiltroNombre;
    public Text FiltroLocalidad;
    public Text FiltroProvincia;
    public Text TextNumPagina;
    public Text TextTop100;
    public Button BotonBuscar;
    //PANELES DINAMICOS COLEGIOS
    private GameObject[] PanelsListado;
    private List<PanelColegio> PanelesColegios;
    /// <summary>
    /// Holds the full result of the last search, sorted by name. Pages are slices of this list,
    /// taken without another server call.
    /// </summary>
    private List<Colegio> Colegios;
    /// <summary>
    /// 1-based current page. maxPagina is recomputed by every search.
    /// </summary>
    private int numPagina = 1;
    private int maxPagina;
    //EDICION COLEGIOS
    [Header("EditarColegio")]
    public Canvas CanvasEdit;
    public Text TextEditTitulo;
    public Text EditNombre;
    public Text EditLocalidad;
    public Text EditProvincia;
    public Text EditAnyadidoPor;
    public Text TextEditStatus;
    public Button BotonGuardar;
    public Button BotonCancelar;
    //BORRAR COLEGIO
    [Header("BorrarColegio")]
    public Canvas CanvasBorrar;
    public Text TextBorrarNombre;
    public Text TextBorrarStatus;
    public Button BotonBorrarConfirmar;
    public Button BotonBorrarCancelar;
    //VARIABLES INTERNAS
    private PanelColegio PanelSeleccionado;
    /// <summary>
    /// Chooses between insert and update when PulsarBotonGuardar runs.
    /// </summary>
    private SesionScr.TipoEdicion Edicion;
    
    #region UNITY FUNCTIONS

    /// <summary>
    /// The panels are built here, before Start, because Start may launch a search whose callback
    /// pages through PanelesColegios.
    /// </summary>
    void Awake()
    {
        CargarPanelesListado();
    }

    /// <summary>
    /// When SesionScr.CargarUltimoFiltroCole is set, restores the filters saved when the user left
    /// for the class list, and repeats that search.
    /// </summary>
    void Start()
    {
        //cargar los datos previos del usuario
        if (SesionScr.CargarUltimoFiltroCole)
        {
            //cargar filtros de la ultima búsqueda
            FiltroNombre.GetComponentInParent<InputField>().text = SesionScr.FiltroNombreColeClean;
            Debug.Log(" LA LOCALIDAD ES " + SesionScr.FiltroLocalidadColeClean);
            FiltroLocalidad.GetComponentInParent<InputField>().text = SesionScr.FiltroLocalidadColeClean;
            FiltroProvincia.GetComponentInParent<InputField>().text = SesionScr.FiltroProvinciaColeClean;
            //hacer la busqueda
            BotonBuscar.interactable = false;
            CanvasBloqueo.gameObject.SetActive(true);
            BuscarColegios();
        }
    }
    #endregion
    #region CARGAR LISTADO

    void CargarPanelesListado()
    {
        //Obtener los elementos del listado
        PanelsListado = GameObject.FindGameObjectsWithTag("ElementoListado");

        //Guardar los componentes en cada panel listado colegio
        PanelsListado = PanelsListado.OrderBy(p => p.name).ToArray();

        PanelesColegios = new List<PanelColegio>();
        for (int i = 0; i < PanelsListado.Length; i++)
        {
            GameObject panel = PanelsListado[i];
            PanelColegio panelCole = new PanelColegio();
            panelCole.Panel = panel;
            // Index-based lookup depends on hierarchy order: the first three Text children must be
            // name, town and province, and the first three Buttons must be delete, edit and list.
            Text[] panelTexts = panel.GetComponentsInChildren<Text>();
            panelCole.TextNombre = panelTexts[0];
            panelCole.TextLocalidad = panelTexts[1];
            panelCole.TextProvincia = panelTexts[2];
            Button[] panelButtons = panel.GetComponentsInChildren<Button>();
            panelCole.BotonBorrar = panelButtons[0];
            panelCole.BotonEditar = panelButtons[1];
            panelCole.BotonListar = panelButtons[2];
            
            // panelCole is declared inside the loop, so each lambda captures its own panel and
            // reads that panel's current Colegio when clicked.
            panelCole.BotonBorrar.onClick.AddListener(() => OnBotonBorrarClick(panelCole));
            panelCole.BotonEditar.onClick.AddListener(() => OnBotonEditarClick(panelCole));
            panelCole.BotonListar.onClick.AddListener(() => OnBotonListarClick(panelCole));

            PanelesColegios.Add(panelCole);
        }
            
        // Rows stay hidden until a search fills them.
        MostrarSinResultados();
    }

    #endregion

    #region BOTONES PANEL COLEGIO
    //pulsar boton borrar
    private void OnBotonBorrarClick(PanelColegio panel)
    {
        // Opens the delete confirmation for this row's school and hides any status left from a
        // previous attempt.
        PanelSeleccionado = panel;
        CanvasBorrar.gameObject.SetActive(true);
        TextBorrarNombre.text = PanelSeleccionado.Colegio.Nombre;
        TextBorrarStatus.gameObject.SetActive(false);
    }

    //pulsar boton editar
    private void OnBotonEditarClick(PanelColegio panel)
    {
        // Fills the edit dialog from the row's school and marks the mode so PulsarBotonGuardar
        // sends an update.
        Edicion = SesionScr.TipoEdicion.Editando;
        PanelSeleccionado = panel;
        CanvasEdit.gameObject.SetActive(true); 

        TextEditTitulo.text = "EDITAR COLEGIO";
        EditNombre.GetComponentInParent<InputField>().text = PanelSeleccionado.Colegio.Nombre;
        EditLocalidad.GetComponentInParent<InputField>().text = PanelSeleccionado.Colegio.Localidad;
        EditProvincia.GetComponentInParent<InputField>().text = PanelSeleccionado.Colegio.Provincia;
        EditAnyadidoPor.GetComponentInParent<InputField>().text = PanelSeleccionado.Colegio.AnyadidoPor;
        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;
        TextEditStatus.gameObject.SetActive(false);
    }

    //pulsar boton ver clases de colegio
    private void OnBotonListarClick(PanelColegio panel)
    {
        //guardar los filtros usados
        SesionScr.FiltroNombreColeClean = FiltroNombre.text;
        SesionScr.FiltroLocalidadColeClean = FiltroLocalidad.GetComponentInParent<InputField>().text;
        SesionScr.FiltroProvinciaColeClean = FiltroProvincia.text;
        //guardar el colegio seleccionado
        SesionScr.ColegioSeleccionado = panel.Colegio;
        //ir a listar las clases del colegio seleccionado
        CanvasBloqueo.gameObject.SetActive(true);
        SceneManager.LoadSceneAsync("EscenaClases");
    }
    #endregion

    #region PULSAR BOTONES SCREEN COLEGIOS
    public void PulsarBotonBuscar()
    {
        BotonBuscar.interactable = false;
        CanvasBloqueo.gameObject.SetActive(true);
        BuscarColegios();
    }

    public void PulsarBotonAnterior()
    {
        // Paging only moves within 1..maxPagina and reuses the loaded list.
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

    public void PulsarBotonAdministrarAdmins()
    {
        CanvasBloqueo.gameObject.SetActive(true);
        SceneManager.LoadSceneAsync("EscenaAdmins");
    }

    public void PulsarBotonAdministrarEmails()
    {
        CanvasBloqueo.gameObject.SetActive(true);
        SceneManager.LoadSceneAsync("EscenaAutorizados");
    }

    public void PulsarBotonAvanzado()
    {
        CanvasBloqueo.gameObject.SetActive(true);
        SceneManager.LoadSceneAsync("EscenaAvanzado");
    }

    //Pulsar boton anyadir colegio
    public void PulsarBotonAnyadir()
    {
        // Opens the same edit dialog in insert mode with empty fields.
        Edicion = SesionScr.TipoEdicion.Anyadiendo;
        CanvasEdit.gameObject.SetActive(true);

        TextEditTitulo.text = "NUEVO COLEGIO";
        EditNombre.GetComponentInParent<InputField>().text = string.Empty;
        EditLocalidad.GetComponentInParent<InputField>().text = string.Empty;
        EditProvincia.GetComponentInParent<InputField>().text = string.Empty;
        // Only a display value: GuardarColegio sends SesionScr.NombreAdmin and IdAdmin, not this
        // field.
        EditAnyadidoPor.GetComponentInParent<InputField>().text = SesionScr.NombreAdmin;
        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;
        TextEditStatus.gameObject.SetActive(false);
    }
    #endregion
    #region ACCESO DB

    //Buscar colegios 
    void BuscarColegios()
    {
        // '|' and ':' are the separators of the reply format parsed below, so they are turned into
        // spaces before sending, e.g. "A:B|C" becomes "A B C".
        string nombreLimpio = FiltroNombre.text.Replace('|', ' ').Replace(':', ' ');
        string locaLimpio = FiltroLocalidad.text.Replace('|', ' ').Replace(':', ' ');
        string provLimpio = FiltroProvincia.text.Replace('|', ' ').Replace(':', ' ');

        WWWForm form = new WWWForm();
        form.AddField("IdAdmin", SesionScr.IdAdmin);
        form.AddField("TokenSesion", SesionScr.TokenSesion);
        form.AddField("Nombre", nombreLimpio);
        form.AddField("Provincia", provLimpio);
        form.AddField("Localidad", locaLimpio);
        // The server is asked for at most this many rows; the callback compares the count against
        // it to warn about truncation.
        form.AddField("LimiteResults", SesionScr.LIMITE_RESULTADOS_QUERIES);

        BotonBuscar.interactable = false;
        StartCoroutine(AccesoDB_Post("EmoAdmColegiosGET_V2.php", form, BuscarColegios_Callback));
    }
    /// <summary>
    /// Parses the reply into Colegios, sets the truncation or error note, resets to page 1 and
    /// draws it. It also unlocks the search button and blocking canvas.
    /// </summary>
    void BuscarColegios_Callback(string respuesta)
    {
        BotonBuscar.interactable = true;
        // An empty reply hides the panels and TextTop100 but does not return. The parse below then
        // gives an empty list and, with more than one panel, page "1 / 1".
        if (respuesta.Length == 0)
        {
            //no hay resultados en esta busqueda
            MostrarSinResultados();
            TextTop100.gameObject.SetActive(false);
        }

        // A reply that isn't records (an error page, or the "ERROR" of AccesoDB_Post) is taken as
        // a server error. It is blanked so the list comes out empty, and the error shows in
        // TextTop100.
        if(respuesta.Length > 0 && !respuesta.StartsWith("ID:"))
        {
            respuesta = string.Empty;
            TextTop100.text = "Error inesperado al buscar colegios.";
            TextTop100.gameObject.SetActive(true);
        }

        Colegios = new List<Colegio>();
        // Records are separated by "||" and fields by "|". A reply such as
        // "ID:3|NOMBRE:A|...||ID:4|..." gives two records; empty pieces, such as one after a
        // trailing "||", are skipped.
        string[] dataColegios = respuesta.Split(new string[] { "||" }, StringSplitOptions.None);
        foreach (string dataColegio in dataColegios)
        {
            if(dataColegio.Length == 0)
            {
                continue;
            }
            // Fields are read by position and must arrive in the order ID, NOMBRE, LOCALIDAD,
            // PROVINCIA, ANYADIDOPOR, ANYADIDOPORID.
            string[] dataStr = dataColegio.Split('|');
            Colegio colegio = new Colegio();
            colegio.Id = int.Parse(GetDataValue(dataStr[0], "ID:"));
            colegio.Nombre = GetDataValue(dataStr[1], "NOMBRE:");
            colegio.Localidad = GetDataValue(dataStr[2], "LOCALIDAD:");
            colegio.Provincia = GetDataValue(dataStr[3], "PROVINCIA:");
            colegio.AnyadidoPor = GetDataValue(dataStr[4], "ANYADIDOPOR:");
            colegio.AnyadidoPorId = int.Parse(GetDataValue(dataStr[5], "ANYADIDOPORID:"));
            Colegios.Add(colegio);
        }

        Colegios = Colegios.OrderBy(p => p.Nombre).ToList();
        // Exactly the limit means the server probably cut the result, so the user is told to
        // narrow the filters.
        if (Colegios.Count == SesionScr.LIMITE_RESULTADOS_QUERIES)
        {
            TextTop100.text = "Mostrando únicamente los " + SesionScr.LIMITE_RESULTADOS_QUERIES + " primeros resultados. Concrete más los filtros de búsqueda.";
            TextTop100.gameObject.SetActive(true);
        }
        else if(respuesta.Length > 0)
        {
            TextTop100.gameObject.SetActive(false);
        }
        numPagina = 1;
        // Ceiling division. With 10 panels and 25 schools, (24 / 10) + 1 gives 3 pages; with 20
        // schools, (19 / 10) + 1 gives 2.
        maxPagina = ((Colegios.Count - 1) / PanelesColegios.Count) + 1;
        BotonBuscar.interactable = true;
        CanvasBloqueo.gameObject.SetActive(false);
        ActualizarIndicadorPagina();
        ListarPagina();
    }

    #endregion
    #region FUNCIONES AUXILIARES

    void ActualizarIndicadorPagina()
    {
        TextNumPagina.text = numPagina.ToString() + " / " + maxPagina.ToString();
    }

    /// <summary>
    /// Maps the current page onto the panels. With 10 panels, 25 schools and page 3: firstIndex is
    /// 20 and lastIndex is min(29, 24) = 24, so five panels are filled and the other five are
    /// hidden.
    /// </summary>
    void ListarPagina()
    {
        int firstIndex = (numPagina - 1) * PanelesColegios.Count;
        int lastIndex = Math.Min(firstIndex + PanelesColegios.Count - 1, Colegios.Count - 1);
        int indexPanel = 0;
        
        //Mostrar los resultados existentes
        for (int i = firstIndex; i <= lastIndex; i++)
        {
            PanelesColegios[indexPanel].Panel.SetActive(true);
            // The panel keeps the school so its button listeners act on whatever row is on screen
            // now.
            PanelesColegios[indexPanel].Colegio = Colegios[i];
            PanelesColegios[indexPanel].TextNombre.text = Colegios[i].Nombre;
            PanelesColegios[indexPanel].TextLocalidad.text = Colegios[i].Localidad;
            PanelesColegios[indexPanel].TextProvincia.text = Colegios[i].Provincia;
            // Edit and delete are enabled only for schools other than Id 1 and only when
            // NivelAdmin is at least 1.
            if (PanelesColegios[indexPanel].Colegio.Id != 1 && SesionScr.NivelAdmin >= 1)
            {
                PanelesColegios[indexPanel].BotonEditar.interactable = true;
                PanelesColegios[indexPanel].BotonBorrar.interactable = true;
            }
            else
            {
                PanelesColegios[indexPanel].BotonEditar.interactable = false;
                PanelesColegios[indexPanel].BotonBorrar.interactable = false;
            }
            indexPanel += 1;
        }

        //Ocultar paneles no usados
        for (int i = indexPanel; i < PanelesColegios.Count; i++)
        {
            PanelesColegios[i].Panel.SetActive(false);
        }
    }

    void MostrarSinResultados()
    {
        foreach (PanelColegio panel in PanelesColegios)
        {
            panel.Panel.SetActive(false);
        }
    }
    #endregion
    #region EDITAR COLEGIO

    /// <summary>
    /// The cleaned edit values go into the session filter fields, which serve as the values sent by
    /// GuardarColegio and ActualizarColegio. They are also what Start restores as filters on a
    /// later return to this scene.
    /// </summary>
    public void PulsarBotonGuardar()
    {
        SesionScr.FiltroNombreColeClean = EditNombre.text.Replace('|', ' ').Replace(':', ' ');
        SesionScr.FiltroLocalidadColeClean = EditLocalidad.text.Replace('|', ' ').Replace(':', ' ');
        SesionScr.FiltroProvinciaColeClean = EditProvincia.text.Replace('|', ' ').Replace(':', ' ');

        //Contiene Campos vacios
        if (String.IsNullOrEmpty(SesionScr.FiltroNombreColeClean) || String.IsNullOrEmpty(SesionScr.FiltroLocalidadColeClean) || String.IsNullOrEmpty(SesionScr.FiltroProvinciaColeClean))
        {
            TextEditStatus.text = "Se debe rellenar todos los campos";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }

        // Inputs and buttons are locked while the request runs; both save callbacks unlock them
        // whatever the reply.
        EditNombre.GetComponentInParent<InputField>().interactable = false;
        EditLocalidad.GetComponentInParent<InputField>().interactable = false;
        EditProvincia.GetComponentInParent<InputField>().interactable = false;
        BotonGuardar.interactable = false;
        BotonCancelar.interactable = false;

        if (Edicion == SesionScr.TipoEdicion.Anyadiendo)
        {
            GuardarColegio();
        }
        else
        {
            ActualizarColegio();
        }
    }

    void GuardarColegio()
    {
        TextEditStatus.text = "Guardando...";
        TextEditStatus.gameObject.SetActive(true);

        WWWForm form = new WWWForm();
        form.AddField("IdAdmin", SesionScr.IdAdmin);
        form.AddField("TokenSesion", SesionScr.TokenSesion);
        form.AddField("Nombre", SesionScr.FiltroNombreColeClean);
        form.AddField("Provincia", SesionScr.FiltroProvinciaColeClean);
        form.AddField("Localidad", SesionScr.FiltroLocalidadColeClean);
        form.AddField("Anyadido", SesionScr.NombreAdmin);
        form.AddField("AnyadidoId", SesionScr.IdAdmin);

        StartCoroutine(AccesoDB_Post("EmoAdmColegiosPOST_V2.php", form, GuardarColegio_Callback));
    }

    /// <summary>
    /// "EXISTE" reports a duplicate, and any reply that parses as an integer counts as success.
    /// Anything else, including the "ERROR" from AccesoDB_Post, shows a generic error.
    /// </summary>
    void GuardarColegio_Callback(string respuesta)
    {
        EditNombre.GetComponentInParent<InputField>().interactable = true;
        EditLocalidad.GetComponentInParent<InputField>().interactable = true;
        EditProvincia.GetComponentInParent<InputField>().interactable = true;
        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;

        if (respuesta == "EXISTE")
        {
            TextEditStatus.text = "Ya existe un colegio con los mismos datos";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }
        else if(Int32.TryParse(respuesta, out _))
        {
            // Success reruns the search with the current filter inputs, so the list shows the
            // change, then closes the dialog.
            PulsarBotonBuscar();
            CanvasEdit.gameObject.SetActive(false);
            return;
        }
        else
        {
            TextEditStatus.text = "Error inesperado insertando el colegio";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }
    }

    void ActualizarColegio()
    {
        TextEditStatus.text = "Actualizando...";
        TextEditStatus.gameObject.SetActive(true);

        WWWForm form = new WWWForm();
        form.AddField("IdAdmin", SesionScr.IdAdmin);
        form.AddField("TokenSesion", SesionScr.TokenSesion);
        form.AddField("Id", PanelSeleccionado.Colegio.Id);
        form.AddField("Nombre", SesionScr.FiltroNombreColeClean);
        form.AddField("Provincia", SesionScr.FiltroProvinciaColeClean);
        form.AddField("Localidad", SesionScr.FiltroLocalidadColeClean);

        StartCoroutine(AccesoDB_Post("EmoAdmColegiosUPD_V2.php", form, ActualizarColegio_Callback));
    }

    /// <summary>
    /// Same flow as GuardarColegio_Callback, except that success is the literal reply "OK".
    /// </summary>
    void ActualizarColegio_Callback(string respuesta)
    {
        EditNombre.GetComponentInParent<InputField>().interactable = true;
        EditLocalidad.GetComponentInParent<InputField>().interactable = true;
        EditProvincia.GetComponentInParent<InputField>().interactable = true;
        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;
        if (respuesta == "EXISTE")
        {
            TextEditStatus.text = "Ya existe otro colegio con los mismos datos";
            TextEditStatus.gameObject.SetActive(true);
            
        }
        else if(respuesta == "OK")
        {
            PulsarBotonBuscar();
            CanvasEdit.gameObject.SetActive(false);
            return;
        }
        else
        {
            TextEditStatus.text = "Error inesperado actualizando el colegio";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }
    }

    public void PulsarBotonCancelar()
    {
        CanvasEdit.gameObject.SetActive(false);
    }
    #endregion
    #region BORRAR COLEGIO

    public void PulsarBorrarConfirmar() { BorrarColegio(); }

    void BorrarColegio()
    {
        TextBorrarStatus.text = "Borrando...";
        TextBorrarStatus.gameObject.SetActive(true);

        BotonBorrarConfirmar.interactable = false;
        BotonBorrarCancelar.interactable = false;

        WWWForm form = new WWWForm();
        form.AddField("IdAdmin", SesionScr.IdAdmin);
        form.AddField("TokenSesion", SesionScr.TokenSesion);
        form.AddField("Id", PanelSeleccionado.Colegio.Id);

        StartCoroutine(AccesoDB_Post("EmoAdmColegiosDEL_V2.php", form, BorrarColegio_Callback));
    }

    /// <summary>
    /// "NOVACIO" means the school still has classes and cannot be deleted; "OK" refreshes the list
    /// and closes the dialog. The status text was already made visible by BorrarColegio, so only
    /// its text changes here.
    /// </summary>
    void BorrarColegio_Callback(string respuesta)
    {
        Debug.Log(respuesta);
        BotonBorrarConfirmar.interactable = true;
        BotonBorrarCancelar.interactable = true;
        if (respuesta == "NOVACIO")
        {
            TextBorrarStatus.text = "El colegio no puede ser borrado porque aún contiene clases";
            return;
        }
        else if(respuesta == "OK")
        {
            PulsarBotonBuscar();
            CanvasBorrar.gameObject.SetActive(false);
            return;
        }
        else
        {
            TextBorrarStatus.text = "Error inesperado al borrar el colegio";
            return;
        }
    }

    public void PulsarBorrarCancelar()
    {
        CanvasBorrar.gameObject.SetActive(false);
    }
    #endregion
    #region ACCESO SERVIDOR

    /// <summary>
    /// Returns the text after the first occurrence of the key, cut at the next '|'. For example,
    /// "NOMBRE:Foo" with key "NOMBRE:" gives "Foo".
    /// </summary>
    private string GetDataValue(string data, string index)
    {
        string valor = data.Substring(data.IndexOf(index) + index.Length);
        if (valor.Contains("|"))
        {
            valor = valor.Remove(valor.IndexOf("|"));
        }
        return valor;
    }

    /// <summary>
    /// The finally block makes the callback run even if creating or sending the request throws. In
    /// that case it receives "ERROR", and every callback in this class treats that as an unexpected
    /// reply. Otherwise it receives the body text.
    /// </summary>
    private IEnumerator AccesoDB_Post(string urlSesionPhp, WWWForm formSesion, Action<string> callback = null)
    {
        string respuesta = "ERROR";
        try
        {
            using UnityWebRequest request = UnityWebRequest.Post(SesionScr.UrlBase + urlSesionPhp, formSesion);
            yield return request.SendWebRequest();
            respuesta = request.downloadHandler.text;
        }
        finally
        {
            callback?.Invoke(respuesta);
        }
    }
    #endregion
}

#region CLASES
/// <summary>
/// Binds one on-screen row to its widgets and to the school it currently shows. Colegio is null
/// until a page is listed.
/// </summary>
public class PanelColegio
{
    public Colegio Colegio;
    public GameObject Panel;
    public Text TextNombre;
    public Text TextLocalidad;
    public Text TextProvincia;
    public Button BotonBorrar;
    public Button BotonEditar;
    public Button BotonListar;
}

/// <summary>
/// One school as parsed from a search reply.
/// </summary>
public class Colegio
{
    public int Id;
    public string Nombre;
    public string Localidad;
    public string Provincia;
    public string AnyadidoPor;
    public int AnyadidoPorId;
}
#endregion
