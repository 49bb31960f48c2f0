/*
 * Lists, adds, edits and deletes the emails authorized for the class held in
 * SesionScr.ClaseSeleccionada, on a Unity screen with a fixed set of list panels and two dialogs.
 * Every server call builds a WWWForm with the admin id and session token and runs AccesoDB_Post,
 * whose callback decides by the reply text alone. A search reply is split into EmailAuth records,
 * sorted by email and shown one page at a time across the panels, so Awake must collect the panels
 * before any search reply arrives. A row's edit or delete button stores that row in
 * PanelSeleccionado, which the update and delete requests read. A successful insert, update or
 * delete closes its dialog and searches again.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.Text.RegularExpressions;
using System.Linq;

public class AutClaseScr : MonoBehaviour {

    public Canvas CanvasBloqueo;
    public Text TextTitulo;

    [Header("BrowseEmailAuths")]
    public Text FiltroEmail;
    public Text TextNumPagina;
    public Text TextTop100;
    public Button BotonBuscar;
    /// <summary>
    /// Scene objects tagged "ElementoListado", sorted by name so panel order on screen follows
    /// their names.
    /// </summary>
    private GameObject[] PanelsListado;
    /// <summary>
    /// One entry per tagged panel; its count is the page size.
    /// </summary>
    private List<PanelEmailAuth> PanelesAuth;
    /// <summary>
    /// The whole last search result, sorted by email; ListarPagina shows a slice of it.
    /// </summary>
    private List<EmailAuth> Auths;
    /// <summary>
    /// One-based; stays within 1..maxPagina through the Anterior/Siguiente buttons.
    /// </summary>
    private int numPagina = 1;
    private int maxPagina;

    [Header("EditarEmailAuth")]
    public Canvas CanvasEdit;
    public Text TextEditTitulo;
    public Text EditEmail;
    public Toggle ToggleHabilitado;
    public Toggle ToggleEsAlumno;
    public Toggle ToggleEsProfesor;
    public Text EditAnyadidoPor;
    public Text TextEditStatus;
    public Button BotonGuardar;
    public Button BotonCancelar;

    [Header("BorrarEmailAuth")]
    public Canvas CanvasBorrar;
    public Text TextBorrarNombre;
    public Text TextBorrarStatus;
    public Button BotonBorrarConfirmar;
    public Button BotonBorrarCancelar;

    /// <summary>
    /// Set by a row's edit or delete button; update and delete send its EmailAuth.Email.
    /// </summary>
    PanelEmailAuth PanelSeleccionado;
    /// <summary>
    /// Chooses between insert and update when Guardar is pressed.
    /// </summary>
    SesionScr.TipoEdicion Edicion;
    /// <summary>
    /// Filled by PulsarBotonGuardar after validation, then read by GuardarEmailAuth or
    /// ActualizarEmailAuth.
    /// </summary>
    string editEmailClean;
    string editHabilitadoStr;
    string editRolStr;

    /// <summary>
    /// Panels are collected here, before Start searches, because the search callback divides by
    /// PanelesAuth.Count and needs at least one tagged panel.
    /// </summary>
    void Awake () {
		TextTitulo.text = "USUARIOS AUTORIZADOS\n"+ SesionScr.ClaseSeleccionada.NombreClase;
		CargarPanelesListado();
    }

    /// <summary>
    /// Both branches search; the first also restores the last filter from the session and blocks
    /// the screen until the reply arrives.
    /// </summary>
    private void Start() {
        if( SesionScr.CargarUltimoFiltroCole ) {
            FiltroEmail.GetComponentInParent<InputField>().text = SesionScr.FiltroNombreColeClean;
            Debug.Log( " LA LOCALIDAD ES "+SesionScr.FiltroLocalidadColeClean);
            BotonBuscar.interactable = false;
            CanvasBloqueo.gameObject.SetActive(true);
            BuscarAuths();
        } else {
			BuscarAuths();
        }
    }

    /// <summary>
    /// Each panel's first two Text children are taken as the email and enabled texts, and its first
    /// two Buttons as delete then edit, in GetComponentsInChildren order.
    /// </summary>
    private void CargarPanelesListado() {
		PanelsListado = GameObject.FindGameObjectsWithTag("ElementoListado");
		PanelsListado = PanelsListado.OrderBy(p=>p.name).ToArray();
		PanelesAuth = new List<PanelEmailAuth>();
		for ( int i = 0; i < PanelsListado.Length; i++) {
			PanelEmailAuth panelAuth = new PanelEmailAuth();
			panelAuth.Panel = PanelsListado[i];
			Text[] childTextsPanel = PanelsListado[i].GetComponentsInChildren<Text>();
			panelAuth.TextEmail = childTextsPanel[0];
			panelAuth.TextHabilitado = childTextsPanel[1];
			Button[] childButtonsPanel = PanelsListado[i].GetComponentsInChildren<Button>();
			panelAuth.BotonBorrar = childButtonsPanel[0];
			panelAuth.BotonEditar = childButtonsPanel[1];
			// panelAuth is declared inside the loop, so each listener captures its own panel.
			panelAuth.BotonBorrar.onClick.AddListener(()=>OnBotonBorrarClick(panelAuth));
			panelAuth.BotonEditar.onClick.AddListener(()=>OnBotonEditarClick(panelAuth));
            // Only NivelAdmin 2 may edit or delete; ListarPagina applies the same rule again on
            // every page.
            if (SesionScr.NivelAdmin != 2) {
                panelAuth.BotonBorrar.interactable = false;
                panelAuth.BotonEditar.interactable = false;
            }
			PanelesAuth.Add(panelAuth);
		}
		// All panels start hidden until a search reply fills them.
		MostrarSinResultados();
    }

    private void OnBotonBorrarClick(PanelEmailAuth panel) {
        PanelSeleccionado = panel;
		CanvasBorrar.gameObject.SetActive(true);
		TextBorrarNombre.text = PanelSeleccionado.EmailAuth.Email;
		TextBorrarStatus.gameObject.SetActive(false);
    }

    /// <summary>
    /// The email field is locked because the update request finds the record by the email it had
    /// when the row was listed.
    /// </summary>
    private void OnBotonEditarClick(PanelEmailAuth panel) {
        Edicion = SesionScr.TipoEdicion.Editando;
        PanelSeleccionado = panel;
		CanvasEdit.gameObject.SetActive(true);
		TextEditTitulo.text = "EDITAR ROL";
		EditEmail.GetComponentInParent<InputField>().interactable = false;
		EditEmail.GetComponentInParent<InputField>().text = PanelSeleccionado.EmailAuth.Email;
		ToggleHabilitado.isOn = PanelSeleccionado.EmailAuth.Habilitado;
        // Rol 0 turns on the student toggle and Rol 1 the teacher toggle; any other value leaves
        // both off.
        ToggleEsAlumno.isOn = PanelSeleccionado.EmailAuth.Rol == 0;
        ToggleEsProfesor.isOn = PanelSeleccionado.EmailAuth.Rol == 1;
		BotonGuardar.interactable = true;
		BotonCancelar.interactable = true;
		TextEditStatus.gameObject.SetActive(false);
    }


    /// <summary>
    /// Also called after a successful save or delete to reload the list; the blocking canvas is
    /// hidden again in BuscarEmailAuths_Callback.
    /// </summary>
    public void PulsarBotonBuscar() {
		BotonBuscar.interactable = false;
		CanvasBloqueo.gameObject.SetActive(true);
		BuscarAuths();
    }
    public void PulsarBotonAnterior() {
		if ( numPagina > 1 ) {
			numPagina--;
			ActualizarIndicadorPagina();
			ListarPagina();
		}
    }
    public void PulsarBotonSiguiente() {
		if ( numPagina < maxPagina ) {
			numPagina++;
			ActualizarIndicadorPagina();
			ListarPagina();
		}
    }

    /// <summary>
    /// The blocking canvas stops further clicks while the scene loads asynchronously.
    /// </summary>
    public void PulsarBotonVolver() {
        CanvasBloqueo.gameObject.SetActive(true);
        SceneManager.LoadSceneAsync("EscenaAlumnos");
    }

    public void PulsarVolverAClases() {
        CanvasBloqueo.gameObject.SetActive(true);
        SceneManager.LoadSceneAsync("EscenaClases");
    }

    /// <summary>
    /// A new entry defaults to enabled and student, with an empty editable email.
    /// </summary>
    public void PulsarBotonAnyadir() {
		Edicion = SesionScr.TipoEdicion.Anyadiendo;
		CanvasEdit.gameObject.SetActive(true);
		TextEditTitulo.text = "NUEVO EMAIL AUTORIZADO";
		EditEmail.GetComponentInParent<InputField>().interactable = true;
		EditEmail.GetComponentInParent<InputField>().text = String.Empty;
		ToggleHabilitado.isOn = true;
        ToggleEsAlumno.isOn = true;
        ToggleEsProfesor.isOn = false;
		BotonGuardar.interactable = true;
		BotonCancelar.interactable = true;
		TextEditStatus.gameObject.SetActive(false);
    }

    //=====================  AUXILIARES  ====================================

    private void BuscarAuths() {
        // Both characters become spaces, e.g. "a|b:c" is sent as "a b c".
        string filtroEmail = FiltroEmail.text.Replace( '|', ' ' ).Replace( ':', ' ' );
		WWWForm formSesion = new WWWForm();
		formSesion.AddField("IdAdmin", SesionScr.IdAdmin );
		formSesion.AddField("TokenSesion", SesionScr.TokenSesion );
        formSesion.AddField("Email", filtroEmail );
        formSesion.AddField("IdClase", SesionScr.ClaseSeleccionada.Id );
        formSesion.AddField("LimiteResults", SesionScr.LIMITE_RESULTADOS_QUERIES);
        BotonBuscar.interactable = false;
        StartCoroutine(AccesoDB_Post("EmoAdmAuthGET.php", formSesion, BuscarEmailAuths_Callback));
    }

    private void BuscarEmailAuths_Callback( string respuesta ) {
        Debug.Log("LA RESPONSE ES "+respuesta);
		BotonBuscar.interactable = true;
        // An empty reply means no matches: panels and the note are hidden.
        if( respuesta.Length == 0 ) {
            MostrarSinResultados();
            TextTop100.gameObject.SetActive(false);
        }
        // A reply that isn't records (an error page, or the "ERROR" of AccesoDB_Post) is not
        // data. Emptying it makes the parsing below add nothing.
        if ( respuesta.Length > 0 && !respuesta.StartsWith("EMAIL:") ) {
            respuesta = String.Empty;
            TextTop100.text = "Error inesperado al buscar colegios.";
            TextTop100.gameObject.SetActive(true);
        }
        Auths = new List<EmailAuth>();
        // Empty pieces are skipped, so an empty reply gives an empty list; ESPROFESOR must be a
        // number that fits in a byte.
        foreach( string s in respuesta.Split( new string[] { "||" }, StringSplitOptions.None)) {
            if( s.Length > 0) {
                string[] itemData = s.Split('|');
                EmailAuth item = new EmailAuth();
                item.Email = GetDataValue( itemData[0], "EMAIL:" );
                item.Habilitado = GetDataValue( itemData[1], "HABILITADO:" ) == "1";
                item.Rol = byte.Parse( GetDataValue( itemData[2], "ESPROFESOR:" ) );
                Auths.Add(item);
            }
        }
        // Sorting here sets list order whatever order the server used.
        Auths = Auths.OrderBy(p=>p.Email).ToList();
        // A list as long as the LimiteResults sent with the search may have been cut short.
        if (Auths.Count == SesionScr.LIMITE_RESULTADOS_QUERIES) {
            TextTop100.text = "Mostrando únicamente los "+SesionScr.LIMITE_RESULTADOS_QUERIES+" primeros resultados. Concrete más los filtros de búsqueda.";
            TextTop100.gameObject.SetActive(true);
        } else if ( respuesta.Length > 0 ) {
            TextTop100.gameObject.SetActive(false);
        }
        numPagina = 1;
        // Ceiling division: 23 records over 10 panels gives (22/10)+1 = 3 pages; 0 records gives
        // (-1/10)+1 = 1, since integer division truncates toward zero.
        maxPagina = (( Auths.Count-1) / PanelesAuth.Count) +1;
		BotonBuscar.interactable = true;
		CanvasBloqueo.gameObject.SetActive(false);
        ActualizarIndicadorPagina();
        ListarPagina();
    }

	private void ActualizarIndicadorPagina() {
		TextNumPagina.text = numPagina.ToString() + " / " + maxPagina.ToString() ;
	}

    /// <summary>
    /// Fills panels from index primer up to ultimo and hides the rest; e.g. page 3 with 10 panels
    /// and 23 records gives primer 20, ultimo min(29, 22) = 22, three panels shown and seven
    /// hidden. With no records ultimo is -1 and every panel is hidden.
    /// </summary>
    private void ListarPagina() {
		int primer = (numPagina -1) * PanelesAuth.Count;
		int ultimo = Math.Min( primer + PanelesAuth.Count - 1, Auths.Count -1);
		int pos = 0;
		for (int i = primer; i <= ultimo; i++) {
			PanelesAuth[pos].Panel.SetActive(true);
			PanelesAuth[pos].EmailAuth = Auths[i];
			PanelesAuth[pos].TextEmail.text = Auths[i].Email;
            // Rol 1 rows get one tint and all other rows another.
            PanelesAuth[pos].TextEmail.GetComponentInParent<Image>().color = Auths[i].Rol == 1 ? new Color ( 1, 0.875F, 1 ) : new Color( 0.75F, 1, 1 )  ;
            PanelesAuth[pos].BotonEditar.interactable = SesionScr.NivelAdmin == 2;
            PanelesAuth[pos].BotonBorrar.interactable = SesionScr.NivelAdmin == 2;
			pos ++;
		}
		for ( int i = pos; i < PanelesAuth.Count; i++) {
			PanelesAuth[i].Panel.SetActive( false );
		}
    }

    private void MostrarSinResultados() {
		foreach (PanelEmailAuth p in PanelesAuth) {
			p.Panel.SetActive(false);
		}
    }

    //=====================  EDITAR/CREAR EMAIL AUTORIZADO  ====================================

    // Con Toggle no requiero validación añadida

    public void PulsarBotonGuardar() {
        editEmailClean = EditEmail.text.Replace( '|', ' ' ).Replace( ':', ' ' );
        editHabilitadoStr = ToggleHabilitado.isOn ? "1" : "0";
        editRolStr = ToggleEsProfesor.isOn ? "1" : "0";
        if (String.IsNullOrEmpty(editEmailClean)) {
            TextEditStatus.text = "Se debe rellenar el email";
            TextEditStatus.gameObject.SetActive(true);
			return;
        } else if ( !Regex.IsMatch( editEmailClean.ToLower(), @"^([\w-\.+]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$" ) ) {
            TextEditStatus.text = "El formato del email no es válido";
            TextEditStatus.gameObject.SetActive(true);
			return;
        }
        // Bloqueo y guardado
        EditEmail.GetComponentInParent<InputField>().interactable = false;
        ToggleHabilitado.interactable = false;
        BotonGuardar.interactable = false;
        BotonCancelar.interactable = false;
		// Edicion was set when the dialog was opened by Anyadir or by a row's edit button.
		if ( Edicion == SesionScr.TipoEdicion.Anyadiendo ) {
			GuardarEmailAuth();
		} else {
			ActualizarEmailAuth();
		}
    }

    /// <summary>
    /// Sends the selected class id, so the new email is authorized only for that class.
    /// </summary>
    private void GuardarEmailAuth() {
        TextEditStatus.text = "Guardando...";
        TextEditStatus.gameObject.SetActive(true);
		WWWForm formSesion = new WWWForm();
		formSesion.AddField("IdAdmin", SesionScr.IdAdmin );
		formSesion.AddField("TokenSesion", SesionScr.TokenSesion );
        formSesion.AddField("Email", editEmailClean );
        formSesion.AddField("IdClase", SesionScr.ClaseSeleccionada.Id );
        formSesion.AddField("Habilitado", editHabilitadoStr);
        formSesion.AddField("EsProfesor", editRolStr);
        StartCoroutine(AccesoDB_Post("EmoAdmAuthPOST.php", formSesion, GuardarEmailAuth_Callback));
    }

    private void GuardarEmailAuth_Callback( string respuesta ) {
        EditEmail.GetComponentInParent<InputField>().interactable = true;
        ToggleHabilitado.interactable = true;
        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;
        // COMPROBACIÓN DE RESULTADO NEGATIVO
        if ( respuesta == "EXISTE" ) {
            TextEditStatus.text = "Este email ya está autorizado en esta clase";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }
        // COMPROBACIÓN DE RESULTADO POSITIVO
        // Any integer reply counts as a successful insert.
        if ( int.TryParse( respuesta, out _ ) ) {
            // Refreshes the list before closing the dialog.
            PulsarBotonBuscar();
            CanvasEdit.gameObject.SetActive(false);
            return;
        }
        // ERROR INESPERADO
        TextEditStatus.text = "Error inesperado insertando el colegio";
        TextEditStatus.gameObject.SetActive(true);
    }

    /// <summary>
    /// The record is identified by the email it had when listed, which the locked field cannot
    /// change.
    /// </summary>
    private void ActualizarEmailAuth() {
        TextEditStatus.text = "Actualizando...";
        TextEditStatus.gameObject.SetActive(true);
		WWWForm formSesion = new WWWForm();
		formSesion.AddField("IdAdmin", SesionScr.IdAdmin );
		formSesion.AddField("TokenSesion", SesionScr.TokenSesion );
        formSesion.AddField("Email", PanelSeleccionado.EmailAuth.Email );
        Debug.Log("ANTES DE ACTUALIZAR EL VALOR DE HAABILITADO ES: "+editHabilitadoStr);
        formSesion.AddField("Habilitado", editHabilitadoStr);
        formSesion.AddField("EsProfesor", editRolStr);
        StartCoroutine(AccesoDB_Post("EmoAdmAuthUPD.php", formSesion, ActualizarEmailAuth_Callback));
    }

    private void ActualizarEmailAuth_Callback( string respuesta ) {
        // The email field stays locked because the dialog is still in edit mode.
        EditEmail.GetComponentInParent<InputField>().interactable = false;
        Debug.Log("LO DESHABILITO!");
        ToggleHabilitado.interactable = true;
        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;
        // COMPROBACIÓN DE RESULTADO NEGATIVO
        if ( respuesta == "EXISTE" ) {
            TextEditStatus.text = "Ya existe otro email con los mismos datos";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }
        // COMPROBACIÓN DE RESULTADO POSITIVO
        if ( respuesta == "OK" ) {
			PulsarBotonBuscar();
            CanvasEdit.gameObject.SetActive(false);
            return;
        }
        // ERROR INESPERADO
        TextEditStatus.text = "Error inesperado actualizando el email";
        TextEditStatus.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only hides the dialog; the next Anyadir or Editar click resets its fields.
    /// </summary>
    public void PulsarBotonCancelar() {
        CanvasEdit.gameObject.SetActive(false);
    }

    //=====================  BORRAR EMAIL AUTORIZADO  ===========================================

    public void PulsarBorrarConfirmar() {
		BorrarEmailAuth();
    }

    /// <summary>
    /// Both buttons stay disabled until the reply arrives, so a second delete can't be sent
    /// meanwhile.
    /// </summary>
    private void BorrarEmailAuth() {
        TextBorrarStatus.text = "Borrando...";
        TextBorrarStatus.gameObject.SetActive(true);
        BotonBorrarConfirmar.interactable = false;
        BotonBorrarCancelar.interactable = false;
		WWWForm formSesion = new WWWForm();
		formSesion.AddField("IdAdmin", SesionScr.IdAdmin );
		formSesion.AddField("TokenSesion", SesionScr.TokenSesion );
        formSesion.AddField("Email", PanelSeleccionado.EmailAuth.Email );
        formSesion.AddField("IdClase", SesionScr.ClaseSeleccionada.Id );
        StartCoroutine(AccesoDB_Post("EmoAdmAuthDEL.php", formSesion, BorrarEmailAuth_Callback));
    }

    /// <summary>
    /// The buttons are re-enabled whatever the reply; on failure the dialog stays open with the
    /// message in the status text already shown.
    /// </summary>
    private void BorrarEmailAuth_Callback(string respuesta) {
        Debug.Log(respuesta);
        BotonBorrarConfirmar.interactable = true;
        BotonBorrarCancelar.interactable = true;
        // COMPROBACIÓN DE RESULTADO POSITIVO
        if ( respuesta == "OK" ) {
            PulsarBotonBuscar();
            CanvasBorrar.gameObject.SetActive(false);
            return;
        }
        // ERROR INESPERADO
        TextBorrarStatus.text = "Error inesperado al borrar el email";
    }

    public void PulsarBorrarCancelar() {
        CanvasBorrar.gameObject.SetActive(false);
    }

    //===================== COMUNES DEL PROYECTO ====================================
    
    private string GetDataValue(string data, string index) {
        string value = data.Substring(data.IndexOf(index)+index.Length);
        if (value.Contains("|")) value = value.Remove(value.IndexOf("|"));
        return value;
    }

    /// <summary>
    /// Posts the form to SesionScr.UrlBase plus the script name and passes the response body to
    /// callback, whatever the HTTP status. The finally block makes the callback run even if the
    /// request throws, and then it receives "ERROR".
    /// </summary>
    private IEnumerator AccesoDB_Post( string urlSesionPhp, WWWForm formSesion, Action<string> callback = null ) {
        string value = "ERROR";
        try {
            using UnityWebRequest www = UnityWebRequest.Post(SesionScr.UrlBase + urlSesionPhp, formSesion);
            yield return www.SendWebRequest();
            value = www.downloadHandler.text;
        } finally {
            callback?.Invoke( value );
        }
    }

}
