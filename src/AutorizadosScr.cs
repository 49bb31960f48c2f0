/*
 * Drives a Unity screen that searches, lists, adds, edits and deletes authorized emails by posting
 * forms to server scripts. Awake collects the tagged row panels into PanelesAuth and hides them. A
 * search posts the filter, and its callback parses the reply into Auths, sorted by email;
 * ListarPagina then fills one page of rows. A row's edit or delete button stores that row in
 * PanelSeleccionado, which the update and delete requests read later. Every request goes through
 * the AccesoDB_Post coroutine, and a successful add, update or delete runs the search again to
 * refresh the list.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;


/// <summary>
/// Binds one on-screen row to its widgets; EmailAuth is filled by ListarPagina and read when that
/// row's delete or edit button is clicked.
/// </summary>
public class PanelEmailAuth
{
	public EmailAuth EmailAuth;
	public GameObject Panel;
	public Text TextEmail;
	public Text TextHabilitado;
	public Button BotonBorrar, BotonEditar, BotonListar;
}

/// <summary>
/// One record parsed from the search reply; Rol comes from the ESPROFESOR field, where 0 checks the
/// student toggle and 1 the teacher toggle.
/// </summary>
public class EmailAuth
{
	public string Email;
	public bool Habilitado;
	public byte Rol;
}


public class AutorizadosScr : MonoBehaviour
{
	public Canvas CanvasBloqueo;

	[Header("BrowseEmailAuths")]
	public Text FiltroEmail;
	public Text TextNumPagina;
	public Text TextTop100; // aviso si sale el top 100+
	public Button BotonBuscar;
	public Button BotonImportarLista;
	/// <summary>
	/// Sorted by object name in CargarPanelesListado, so this order is the on-screen row order.
	/// </summary>
	private GameObject[] PanelsListado;
	private List<PanelEmailAuth> PanelesAuth;
	/// <summary>
	/// numPagina is 1-based; maxPagina stays 0 until the first search callback computes it.
	/// </summary>
	private int maxPagina, numPagina = 1;
	/// <summary>
	/// Null until the first search reply is parsed; ListarPagina indexes into it.
	/// </summary>
	List<EmailAuth> Auths;


	[Header("EditarEmailAuth")]
	public Canvas CanvasEdit;
	public Text TextEditTitulo, EditEmail; // titulo antes del cambio y el nombre...
	public Toggle ToggleHabilitado, ToggleEsAlumno, ToggleEsProfesor;
	public Text EditAnyadidoPor;
	public Text TextEditStatus;
	public Button BotonGuardar, BotonCancelar;


	[Header("BorrarEmailAuth")]
	public Canvas CanvasBorrar;
	public Text TextBorrarNombre;
	public Text TextBorrarStatus;
	public Button BotonBorrarConfirmar, BotonBorrarCancelar;

	// The listed panel currently clicked (for edit or delete)
	private PanelEmailAuth PanelSeleccionado = null;
	/// <summary>
	/// Decides whether PulsarBotonGuardar sends an insert or an update.
	/// </summary>
	private SesionScr.TipoEdicion Edicion;  // Anyadiendo || Editando




	void Awake()
	{
		// El botón importar lista sólo bestá habilitado para root = 2
		BotonImportarLista.gameObject.SetActive(SesionScr.NivelAdmin == 2);
		
		// Must run before any search, because the search callback divides by PanelesAuth.Count.
		CargarPanelesListado();
	}

	// Start is called before the first frame update
	void Start()
    {
		if (SesionScr.CargarUltimoFiltroCole)
		{
			FiltroEmail.GetComponentInParent<InputField>().text = SesionScr.FiltroNombreColeClean;
			Debug.Log(" LA LOCALIDAD ES " + SesionScr.FiltroLocalidadColeClean); 
			BotonBuscar.interactable = false;
			CanvasBloqueo.gameObject.SetActive(true);
			BuscarAuths();
		}
	}


	// Get the Legacy Text component containing the Auths cells
	void CargarPanelesListado()
	{
		// Obtener todos los objetos del listado (tag = ElementoListado) y ordenarlos por nombre
		PanelsListado = GameObject.FindGameObjectsWithTag("ElementoListado");
		// FindGameObjectsWithTag promises no order, so names set row order; the comparison is by
		// string, so "Panel10" sorts before "Panel2".
		PanelsListado = PanelsListado.OrderBy(p => p.name).ToArray();

		// Asignar los componentes del panel a un PanelEmailAuth
		PanelesAuth = new List<PanelEmailAuth>();
		for (int i = 0; i < PanelsListado.Length; i++)
		{
			var panel = PanelsListado[i];

			var panelAuth = new PanelEmailAuth();
			panelAuth.Panel = panel;
			// Assumes each panel has at least two Text and two Button components in hierarchy
			// order: first text is the email, second the status, first button delete, second edit.
			var textos = panel.GetComponentsInChildren<Text>();
			panelAuth.TextEmail = textos[0];
			panelAuth.TextHabilitado = textos[1];
			var botones = panel.GetComponentsInChildren<Button>();
			panelAuth.BotonBorrar = botones[0];
			panelAuth.BotonEditar = botones[1];

			// Add events listeners
            panelAuth.BotonBorrar.onClick.AddListener(() => { OnBotonBorrarClick(panelAuth); });
            // panelAuth is declared inside the loop, so each listener captures its own row.
            panelAuth.BotonEditar.onClick.AddListener(() => { OnBotonEditarClick(panelAuth); });

			// Botons borrar i editar només habilitats per superadmins
			if (SesionScr.NivelAdmin != 2)
			{
				// ListarPagina sets these flags again for every row it fills.
				panelAuth.BotonBorrar.interactable = panelAuth.BotonEditar.interactable = false;
			}

			PanelesAuth.Add(panelAuth);
		}

		// Rows stay hidden until a search fills them.
		MostrarSinResultados();
	}



	void OnBotonBorrarClick(PanelEmailAuth panel)
	{
		// Kept so BorrarEmailAuth can read the email when deletion is confirmed.
		PanelSeleccionado = panel;
		
		CanvasBorrar.gameObject.SetActive(true);
		TextBorrarNombre.text = PanelSeleccionado.EmailAuth.Email;
		TextBorrarStatus.gameObject.SetActive(false);
	}




	void OnBotonEditarClick(PanelEmailAuth panel)
	{
		Edicion = SesionScr.TipoEdicion.Editando;
		PanelSeleccionado = panel;
		CanvasEdit.gameObject.SetActive(true);
		TextEditTitulo.text = "EDITAR EMAIL AUTORIZADO";
		// In edit mode the update sends the email from PanelSeleccionado, so the field is locked.
		EditEmail.GetComponentInParent<InputField>().interactable = false; // no se puede cambiar el nombre
		EditEmail.GetComponentInParent<InputField>().text = PanelSeleccionado.EmailAuth.Email;

		ToggleHabilitado.isOn = PanelSeleccionado.EmailAuth.Habilitado;
		// A Rol other than 0 or 1 leaves both role toggles off.
		ToggleEsAlumno.isOn = PanelSeleccionado.EmailAuth.Rol == 0;
		ToggleEsProfesor.isOn = PanelSeleccionado.EmailAuth.Rol == 1;

		BotonGuardar.interactable = true;
		BotonCancelar.interactable = true;
		TextEditStatus.gameObject.SetActive(false);
	}




	//======================= BOTONES =======================//

	public void PulsarBotonBuscar()
	{
		// The button stays disabled and the blocking canvas visible until
		// BuscarEmailAuths_Callback restores them.
		BotonBuscar.interactable = false;
		CanvasBloqueo.gameObject.SetActive(true);
		BuscarAuths();
	}

	public void PulsarBotonAnterior()
	{
		// Both page buttons are no-ops before a search, since numPagina is 1 and maxPagina 0.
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

	public void PulsarBotonVolver()
	{
		CanvasBloqueo.gameObject.SetActive(true);
		// The blocking canvas stays up while the scene loads.
		SceneManager.LoadSceneAsync("EscenaColegios");
	}

	public void PulsarBotonAnyadir()
	{
		Edicion = SesionScr.TipoEdicion.Anyadiendo;
		CanvasEdit.gameObject.SetActive(true);
		TextEditTitulo.text = "NUEVO EMAIL AUTORIZADO";

		EditEmail.GetComponentInParent<InputField>().interactable = true;
		EditEmail.GetComponentInParent<InputField>().text = string.Empty;
		ToggleHabilitado.isOn = true;
		ToggleEsAlumno.isOn = true;
		ToggleEsProfesor.isOn = false;

		BotonGuardar.interactable = true;
		BotonCancelar.interactable = true;
		TextEditStatus.gameObject.SetActive(false);
	}




	//======================= BUSCAR LISTADO EMAILS =======================//
	void BuscarAuths()
	{
		// '|' and ':' separate fields in the reply, so they are replaced with spaces in the
		// filter.
		var filtroEmail = FiltroEmail.text.Replace('|', ' ').Replace(':', ' ');

		WWWForm form = new WWWForm();
		form.AddField("IdAdmin", SesionScr.IdAdmin);
		form.AddField("TokenSesion", SesionScr.TokenSesion);
		form.AddField("Email", filtroEmail);
		// The callback compares the record count with this same limit to show the truncation
		// warning.
		form.AddField("LimiteResults", SesionScr.LIMITE_RESULTADOS_QUERIES); // Límite de 100 resultados

		BotonBuscar.interactable = false;
		StartCoroutine(AccesoDB_Post("EmoAdmAuthGET.php", form, BuscarEmailAuths_Callback));
	}


	private void BuscarEmailAuths_Callback(string respuesta)
	{
		// EMAIL:x|HABILITADO:x|ESPROFESOR:x || EMAIL:...
		Debug.Log("LA RESPONSE ES " + respuesta);
		BotonBuscar.interactable = true;

		// An empty reply leaves Auths empty; with 10 panels, maxPagina = (0-1)/10+1 = 1 (C#
		// division truncates toward zero), so the indicator shows "1 / 1" and every row is hidden.
		if (respuesta.Length == 0)
		{
			// Ninguna coincidencia, limpiar las líneas
			MostrarSinResultados();
			TextTop100.gameObject.SetActive(false);
		}

		// Error inesperado! Any reply that isn't records, such as an error page.
		if (respuesta.Length > 0 && !respuesta.StartsWith("EMAIL:"))
		{
			respuesta = string.Empty;
			TextTop100.text = "Error inesperado al buscar colegios.";
			TextTop100.gameObject.SetActive(true);
		}

		// Parsear los datos de los emails
		Auths = new List<EmailAuth>();
		// A reply such as "EMAIL:a@b|HABILITADO:1|ESPROFESOR:0||EMAIL:c@d|..." is split on "||"
		// into records, then on '|' into fields.
		foreach (var emailAuth in respuesta.Split(new string[] { "||" }, StringSplitOptions.None))
		{
			if (emailAuth.Length > 0)
			{
				var data = emailAuth.Split('|');

				EmailAuth auth = new EmailAuth();
				// Each field is read by position, so the server must send EMAIL, HABILITADO and
				// ESPROFESOR in that order; byte.Parse throws on a non-numeric role.
				auth.Email = GetDataValue(data[0], "EMAIL:");
				auth.Habilitado = GetDataValue(data[1], "HABILITADO:") == "1";
				auth.Rol = byte.Parse(GetDataValue(data[2], "ESPROFESOR:"));

				Auths.Add(auth);
			}
		}

		// Ordenar por email
		Auths = Auths.OrderBy(p => p.Email).ToList();

		// Text warning if lot the results
		if (Auths.Count == SesionScr.LIMITE_RESULTADOS_QUERIES)
		{
			TextTop100.text = "Mostrando únicamente los " + SesionScr.LIMITE_RESULTADOS_QUERIES + " primeros resultados. Concrete más los filtros de búsqueda.";
			TextTop100.gameObject.SetActive(true);
		}
		else if (respuesta.Length > 0)
		{
			TextTop100.gameObject.SetActive(false);
		}

		// Calcular número de páginas totales
		numPagina = 1;
		// Ceiling division: 25 records over 10 panels gives 24/10+1 = 3 pages.
		maxPagina = (Auths.Count - 1) / PanelesAuth.Count + 1;
		BotonBuscar.interactable = true;
		CanvasBloqueo.gameObject.SetActive(false);

		ActualizarIndicadorPagina();
		ListarPagina();
	}


	void ActualizarIndicadorPagina()
	{
		TextNumPagina.text = numPagina + " / " + maxPagina;
	}




	//========= LISTAR RESULTADOS EN LOS PANELES =========//

	void ListarPagina()
	{
		// id inicial y final segun la pagina
		int firstRecord = (numPagina - 1) * PanelesAuth.Count;
		// Page 3 of 25 records with 10 panels: firstRecord = 20 and lastRecord = min(29, 24) = 24,
		// so five rows are filled and the other five hidden.
		int lastRecord = Math.Min((firstRecord + PanelesAuth.Count - 1), (Auths.Count - 1));

		// Complementar datos y mostrar los paneles necesarios el resto deshabilitados
		int panelId = 0;
		for (int id = firstRecord; id <= lastRecord; id++)
		{
			PanelesAuth[panelId].Panel.SetActive(true);
			PanelesAuth[panelId].EmailAuth = Auths[id];
			PanelesAuth[panelId].TextEmail.text = Auths[id].Email;
			PanelesAuth[panelId].TextHabilitado.text = Auths[id].Habilitado ? "ACTIVO" : "INACTIVO";

			PanelesAuth[panelId].BotonEditar.interactable = SesionScr.NivelAdmin == 2;
			PanelesAuth[panelId].BotonBorrar.interactable = SesionScr.NivelAdmin == 2;
			panelId++;
		}

		for (int id = panelId; id < PanelesAuth.Count; id++)
		{
			PanelesAuth[id].Panel.SetActive(false);
		}
	}


	void MostrarSinResultados()
	{
		foreach (var panel in PanelesAuth)
		{
			panel.Panel.SetActive(false);
		}
	}




	//================== GUARDAR CAMBIOS =================//

	public void PulsarBotonGuardar()
	{
		// These fields are shared with GuardarEmailAuth and ActualizarEmailAuth, which send them.
		editEmailClean = EditEmail.text.Replace('|', ' ').Replace(':', ' ');

		editHabilitadoStr = ToggleHabilitado.isOn ? "1" : "0";
		// EsProfesor is "1" only when the teacher toggle is on; the student toggle is not read.
		editRolStr = ToggleEsProfesor.isOn ? "1" : "0";

		if (string.IsNullOrEmpty(editEmailClean))
		{
			TextEditStatus.text = "Se debe rellenar el email";
			TextEditStatus.gameObject.SetActive(true);
			return;
		}

		// Deshabilitar inputs
		EditEmail.GetComponentInParent<InputField>().interactable = false;
		ToggleHabilitado.interactable = false;
		BotonGuardar.interactable = false;
		BotonCancelar.interactable = false;


		// Guardar el email en la DB
		if (Edicion == SesionScr.TipoEdicion.Anyadiendo)
		{
			GuardarEmailAuth();
		}
		else // Editando email
		{
			ActualizarEmailAuth();
		}
	}

	// Guardar el email autorizado nuevo
	string editEmailClean, editHabilitadoStr, editRolStr;
	/// <summary>
	/// Posts a new authorized email; GuardarEmailAuth_Callback handles the reply.
	/// </summary>
	void GuardarEmailAuth()
	{
		TextEditStatus.text = "Guardando...";
		TextEditStatus.gameObject.SetActive(true);

		WWWForm form = new WWWForm();
		form.AddField("IdAdmin", SesionScr.IdAdmin);
		form.AddField("TokenSesion", SesionScr.TokenSesion);
		form.AddField("Email", editEmailClean);
		form.AddField("Habilitado", editHabilitadoStr);
		form.AddField("EsProfesor", editRolStr);

		StartCoroutine(AccesoDB_Post("EmoAdmAuthPOST.php", form, GuardarEmailAuth_Callback));
	}

	void GuardarEmailAuth_Callback(string respuesta)
	{
		EditEmail.GetComponentInParent<InputField>().interactable = true;
		ToggleHabilitado.interactable = true;
		BotonGuardar.interactable = true;
		BotonCancelar.interactable = true;

		// "EXISTE" means the email is already stored, and the dialog stays open for correction.
		if (respuesta == "EXISTE")
		{
			TextEditStatus.text = "Ya existe este email en la base de datos";
			TextEditStatus.gameObject.SetActive(true);
			return;
		}



		// A numeric reply counts as a successful insert. As after update and delete, the list is
		// searched again.
		if (Int32.TryParse(respuesta, out _))
		{
			PulsarBotonBuscar();
			CanvasEdit.gameObject.SetActive(false);
		}
		else // error del servidor!
		{
			TextEditStatus.text = "Error inesperado insertando el colegio";
			TextEditStatus.gameObject.SetActive(true);
		}
	}


	// Habilitar | deshabilitar | cambiar rol del email autorizado
	void ActualizarEmailAuth()
	{
		// send update...
		TextEditStatus.text = "Actualizando...";
		TextEditStatus.gameObject.SetActive(true);

		WWWForm form = new WWWForm();
		form.AddField("IdAdmin", SesionScr.IdAdmin);
		form.AddField("TokenSesion", SesionScr.TokenSesion);
		form.AddField("Email", PanelSeleccionado.EmailAuth.Email);
		Debug.Log("ANTES DE ACTUALIZAR EL VALOR DE HAABILITADO ES: " + editHabilitadoStr);
		form.AddField("Habilitado", editHabilitadoStr);
		form.AddField("EsProfesor", editRolStr);

		StartCoroutine(AccesoDB_Post("EmoAdmAuthUPD.php", form, ActualizarEmailAuth_Callback));
	}


	void ActualizarEmailAuth_Callback(string respuesta)
	{
		// The email field stays locked after an update reply, since edit mode never changes the
		// email.
		EditEmail.GetComponentInParent<InputField>().interactable = false;

		Debug.Log("LO DESHABILITO!");
		ToggleHabilitado.interactable = true;
		BotonGuardar.interactable = true;
		BotonCancelar.interactable = true;

		if (respuesta == "EXISTE")
		{
			TextEditStatus.text = "Ya existe otro email con los mismos datos";
			TextEditStatus.gameObject.SetActive(true);
			return;
		}

		// Only the exact reply "OK" counts as a successful update.
		if (respuesta == "OK")
		{
			// Volver a buscar para refrescar el listado
			PulsarBotonBuscar();
			CanvasEdit.gameObject.SetActive(false);
			return;
		}

		// error del servidor!
		TextEditStatus.text = "Error inesperado actualizando el email";
		TextEditStatus.gameObject.SetActive(true);
	}




	public void PulsarBotonCancelar()
	{
		CanvasEdit.gameObject.SetActive(false);
	}





	/// <summary>
	/// Acts on PanelSeleccionado, set by OnBotonBorrarClick when the dialog opened.
	/// </summary>
	public void PulsarBorrarConfirmar()
	{
		BorrarEmailAuth();
	}


	// BORRAR (ASYNC)
	void BorrarEmailAuth()
	{
		TextBorrarStatus.text = "Borrando...";
		TextBorrarStatus.gameObject.SetActive(true);
		// Both buttons stay disabled until BorrarEmailAuth_Callback re-enables them.
		BotonBorrarConfirmar.interactable = false;
		BotonBorrarCancelar.interactable = false;

		WWWForm form = new WWWForm();
		form.AddField("IdAdmin", SesionScr.IdAdmin);
		form.AddField("TokenSesion", SesionScr.TokenSesion);
		form.AddField("Email", PanelSeleccionado.EmailAuth.Email);

		StartCoroutine(AccesoDB_Post("EmoAdmAuthDEL.php", form, BorrarEmailAuth_Callback));
	}

	void BorrarEmailAuth_Callback(string respuesta)
	{
		Debug.Log(respuesta);

		BotonBorrarConfirmar.interactable = true;
		BotonBorrarCancelar.interactable = true;

		if (respuesta == "OK")
		{
			PulsarBotonBuscar();
			CanvasBorrar.gameObject.SetActive(false);
			return;
		}

		// The status is already visible from BorrarEmailAuth, so only its text changes and the
		// dialog stays open.
		TextBorrarStatus.text = "Error inesperado al borrar el email";
	}


	public void PulsarBorrarCancelar()
	{
		CanvasBorrar.gameObject.SetActive(false);
	}





	/// <summary>
	/// Returns the text after the first occurrence of index, up to the next '|' if there is one;
	/// for example, "HABILITADO:1" with "HABILITADO:" gives "1".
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




	// GENERIC POST (PHP) + callback (ASYNC)
	IEnumerator AccesoDB_Post(string urlSesionPhp, WWWForm formSesion, Action<string> callback = null)
	{
		string respuesta = "ERROR";
		using (UnityWebRequest www = UnityWebRequest.Post(SesionScr.UrlBase + urlSesionPhp, formSesion))
		{
			yield return www.SendWebRequest();
			// The response text is read inside the using block, before the request is disposed; no
			// result check is made, so callbacks judge success from the content alone.
			respuesta = www.downloadHandler.text;
		}

		// Fer el callback després de que el Using finalitzi :D
		callback?.Invoke(respuesta);
	}

}
