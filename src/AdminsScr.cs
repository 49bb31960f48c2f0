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

/// <summary>
/// Screen for searching, paging, adding, editing and deleting admins. Every backend call goes
/// through AccesoDB_Post, and each callback re-enables the controls that were disabled before the
/// call.
/// </summary>
public class AdminsScr : MonoBehaviour
{

    // Ventana de bloqueo
    public Canvas CanvasBloqueo;

    [Header("BrowseAdmins")]
    // Panel para admin y colegios
    public Text FiltroNombre;
    public Text FiltroUsuario;
    public Text TextNumPagina;
    public Text TextTop100;
    public Button BotonBuscar;
    private GameObject[] PanelsListado;
    private List<PanelAdmin> PanelesAdmins;
    private List<Admin> Admins;
    int numPagina = 1;
    int maxPagina;


    [Header("EditarAdmin")]
    // Ventana edición de admin
    public Canvas CanvasEdit;
    public Text TextEditTitulo;
    public Text EditNombreAdmin;
    public Text EditUsuario;
    public Text EditPassword;
    public Toggle EditToggleMantenerPass;
    public Button BotonGenerarPass;
    public Text EditAnyadidoPor;
    public Toggle ToggleEsProfesor;
    public Toggle ToggleEsAdmin;
    public Toggle ToggleEsSuperAdmin;
    public Text TextEditStatus;
    public Button BotonAnyadirAdmin;
    public Button BotonGuardar;
    public Button BotonCancelar;

    [Header("BorrarAdmin")]
    // Ventana borrado de admin
    public Canvas CanvasBorrar;
    public Text TextBorrarNombre;
    public Text TextBorrarStatus;
    public Button BotonBorrarConfirmar;
    public Button BotonBorrarCancelar;

    // Panel seleccionado y variables de edición y borrado
    private PanelAdmin PanelSeleccionado;
    private SesionScr.TipoEdicion Edicion;
    private string editAdminClean;
    private string editUsuario;
    private string editPassword;
    private bool editMantenerPassActual;

    private void Awake()
    {       
        // Carga del listado y paneles        
        CargarPanelesListado();      

        // Seres normales no pueden anyadir supervisores
        ToggleEsSuperAdmin.isOn = false;
    }

    // Start is called before the first frame update
    void Start()
    {   
        
    }

    private void CargarPanelesListado()
    {
        // Carga de los paneles
        PanelsListado = GameObject.FindGameObjectsWithTag("ElementoListado");
        // Ordenar le array de paneles antes de rellenarlo
        PanelsListado = PanelsListado.OrderBy(p => p.name).ToArray();

        // Guardar los componentes text y botones de cada panel
        PanelesAdmins = new List<PanelAdmin>();
        for (int i = 0; i < PanelsListado.Length; i++)
        {
            GameObject panel = PanelsListado[i];
            PanelAdmin elemento = new PanelAdmin();

            // Componente panel entero
            elemento.Panel = panel;

            // Texts del panel
            Text[] textosPanel = panel.GetComponentsInChildren<Text>();
            elemento.TextNombreAdmin = textosPanel[0];
            elemento.TextUsuario = textosPanel[1];
            elemento.TextSuperAdmin = textosPanel[2];

            // Botonoes del panel
            Button[] botonesPanel = panel.GetComponentsInChildren<Button>();
            elemento.BotonBorrar = botonesPanel[0];
            elemento.BotonEditar = botonesPanel[1];

            // Asignar eventos de clicks a los botones
            elemento.BotonBorrar.onClick.AddListener(() => OnBotonBorrarClick(elemento));
            elemento.BotonEditar.onClick.AddListener(() => OnBotonEditarClick(elemento));

            // Agregar a la lista de paneles
            PanelesAdmins.Add(elemento);
        }

        // Mostrar 0 resultados
        MostrarSinResultados();
    }

    private void OnBotonBorrarClick(PanelAdmin panel)
    {
        PanelSeleccionado = panel;
        // Ventana modal de confirmación
        CanvasBorrar.gameObject.SetActive(true);
        TextBorrarNombre.text = PanelSeleccionado.Admin.NombreAdmin;
        TextBorrarStatus.gameObject.SetActive(false);
        
    }
    private void OnBotonEditarClick(PanelAdmin panel)
    {
        Edicion = SesionScr.TipoEdicion.Editando;
        PanelSeleccionado = panel;
        // Ventana modal de edición
        CanvasEdit.gameObject.SetActive(true);
        TextEditTitulo.text = "EDITAR ADMINISTRADOR";
        EditNombreAdmin.GetComponentInParent<InputField>().text = PanelSeleccionado.Admin.NombreAdmin;
        EditUsuario.GetComponentInParent<InputField>().text = PanelSeleccionado.Admin.Usuario;
        EditUsuario.GetComponentInParent<InputField>().interactable = false;
        EditPassword.GetComponentInParent<InputField>().text = "";
        EditPassword.GetComponentInParent<InputField>().interactable = false;
        editMantenerPassActual = true;
        EditToggleMantenerPass.isOn = true;
        EditToggleMantenerPass.gameObject.SetActive(true);
        EditAnyadidoPor.GetComponentInParent<InputField>().text = PanelSeleccionado.Admin.AnyadidoPor;
        // This is overwritten by the assignment further below; the final rule also forbids
        // changing your own level.
        ToggleEsSuperAdmin.interactable = SesionScr.NivelAdmin == 2;
        Debug.Log("EL NIVEL DE ACCESO ES " + PanelSeleccionado.Admin.SuperAdmin.ToString());
        // Levels: 0 teacher, 1 admin, 2 supervisor. Any other value leaves every toggle as it was.
        switch (PanelSeleccionado.Admin.SuperAdmin)
        {
            case 0:
                ToggleEsProfesor.isOn = true;
                break;
            case 1:
                ToggleEsAdmin.isOn = true;
                break;
            case 2:
                ToggleEsSuperAdmin.isOn = true;
                break;
            default:
                break;
        }
        //Si tiene el mismo id que el admin que ha accedido, no puede cambiar su propio nivel
        bool esMiPropioAdmin = (PanelSeleccionado.Admin.Id == SesionScr.IdAdmin);        
        ToggleEsProfesor.interactable = (SesionScr.NivelAdmin >= 1 && !esMiPropioAdmin);
        ToggleEsAdmin.interactable = (SesionScr.NivelAdmin == 2 && !esMiPropioAdmin);
        ToggleEsSuperAdmin.interactable = (SesionScr.NivelAdmin == 2 && !esMiPropioAdmin);

        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;
        TextEditStatus.gameObject.SetActive(false);
    }

    public void PulsarBotonBuscar()
    {
        BotonBuscar.interactable = false;
        CanvasBloqueo.gameObject.SetActive(true);
        BuscarAdmins();
    }

    public void PulsarBotonAnterior()
    {
        // Pages are 1-based, and maxPagina is set on each search.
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

    public void PulsarBotonAdministrarColegios()
    {
        CanvasBloqueo.gameObject.SetActive(true);
        SceneManager.LoadSceneAsync("EscenaColegios");
    }
    public void PulsarBotonAvanzado()
    {
        CanvasBloqueo.gameObject.SetActive(true);
        SceneManager.LoadSceneAsync("EscenaAvanzado");
    }

    public void PulsarBotonAnyadir()
    {
        Edicion = SesionScr.TipoEdicion.Anyadiendo;

        // Ventana modal de edición
        CanvasEdit.gameObject.SetActive(true);
        TextEditTitulo.text = "NUEVO ADMINISTRADOR";

        // Nuevo admin
        EditNombreAdmin.GetComponentInParent<InputField>().text = string.Empty;
        EditUsuario.GetComponentInParent<InputField>().interactable = true;
        EditUsuario.GetComponentInParent<InputField>().text = string.Empty;
        EditPassword.GetComponentInParent<InputField>().text = string.Empty;
        EditPassword.GetComponentInParent<InputField>().interactable = true;
        editMantenerPassActual = false;
        EditToggleMantenerPass.isOn = false;
        EditToggleMantenerPass.gameObject.SetActive(false);
        ToggleEsProfesor.interactable = SesionScr.NivelAdmin >= 1;
        ToggleEsAdmin.interactable = SesionScr.NivelAdmin == 2;
        ToggleEsSuperAdmin.interactable = SesionScr.NivelAdmin == 2;        
        ToggleEsProfesor.isOn = true;
        EditAnyadidoPor.GetComponentInParent<InputField>().text = SesionScr.NombreAdmin;        

        //Botones siempre operativos
        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;
        TextEditStatus.gameObject.SetActive(false);
    }

    /// <summary>
    /// Llamada a BD para obtener los Admins que cumplan con el filtro y sus valores de paginacion, como String
    /// </summary>
    private void BuscarAdmins()
    {
        // Algunos valores aun no estan sanitizados en este punto
        string filtroNombreAdmin = FiltroNombre.text.Replace('|', ' ').Replace(':', ' ');
        // Lower-cased because e-mails are sent lower-case on save as well.
        string filtroUsuario = FiltroUsuario.text.Replace('|', ' ').Replace(':', ' ').ToLower();

        // Preparacion de la llamada al PHP
        WWWForm formSesion = new WWWForm();
        formSesion.AddField("IdAdmin", SesionScr.IdAdmin);
        formSesion.AddField("TokenSesion", SesionScr.TokenSesion);
        formSesion.AddField("Nombre", filtroNombreAdmin);
        formSesion.AddField("Email", filtroUsuario);
        formSesion.AddField("LimiteResults", SesionScr.LIMITE_RESULTADOS_QUERIES);

        // Llamada al PHP
        BotonBuscar.interactable = false;
        StartCoroutine(AccesoDB_Post("EmoAdmAdminsGET_V2.php", formSesion, BuscarAdmins_Callback));
    }

    /// <summary>
    /// Procesamiento del String con los datos buscados para cargar las variables y listas
    /// </summary>
    /// <param name="respuesta"></param>
    private void BuscarAdmins_Callback(string respuesta)
    {        
        BotonBuscar.interactable = true;

        // Por si no hay respuesta
        if (respuesta.Length == 0)
        {
            MostrarSinResultados();
            TextTop100.gameObject.SetActive(false);
            // En realidad sería más lógico await return u otra cosa pero así aprovecho el numpagina por defecto y cargo valor default en panel Textoptop100
        }

        // Control de errores en el servidor: any reply that isn't records, such as an error page,
        // a session message or the "ERROR" of AccesoDB_Post
        if (respuesta.Length > 0 && !respuesta.StartsWith("ID:"))
        {
            respuesta = string.Empty;
            TextTop100.text = "Error inesperado al buscar admins.";
            TextTop100.gameObject.SetActive(true);
        }

        // Procesar datos, primeros splits por elemento
        Admins = new List<Admin>();

        // Records are separated by "||" and fields by "|". This is why every user-entered text has
        // '|' and ':' replaced before it is sent.
        string[] split = respuesta.Split(new string[] { "||" }, StringSplitOptions.None);

        foreach (var item in split)
        {
            // una cadena vacía será la ultima, pero es un simple safety
            if (item.Length == 0) continue;

            // Cada dato del elemento por | y creamos el Admin nuevo            
            string[] datosElemento = item.Split('|');                      
            Admin nuevoAdmin = new Admin();
            // Each record must hold its fields in the order ID, NOMBRE, EMAIL, SUPERADMIN,
            // INVITADOPOR; a record with fewer than five fields throws IndexOutOfRange, and a
            // non-numeric ID or level throws in Parse.
            nuevoAdmin.Id = int.Parse(GetDataValue(datosElemento[0], "ID:"));
            nuevoAdmin.NombreAdmin = GetDataValue(datosElemento[1], "NOMBRE:");
            nuevoAdmin.Usuario = GetDataValue(datosElemento[2], "EMAIL:");
            nuevoAdmin.SuperAdmin = byte.Parse(GetDataValue(datosElemento[3], "SUPERADMIN:"));
            nuevoAdmin.AnyadidoPor = GetDataValue(datosElemento[4], "INVITADOPOR:");

            // Anadir Admin a la lista
            Admins.Add(nuevoAdmin);
        }


        // Ordenar el listado por nombre del admin y crear la cantidad de paneles necesaria
        Admins = Admins.OrderBy(p => p.NombreAdmin).ToList();

        //+100 obtenidos en la respuesta
        if (Admins.Count == SesionScr.LIMITE_RESULTADOS_QUERIES)
        {
            TextTop100.text = "Mostrando únicamente los " + SesionScr.LIMITE_RESULTADOS_QUERIES + " primeros resultados. Concrete más los filtros de búsqueda.";
            TextTop100.gameObject.SetActive(true);
        }
        // -100 y además datos obtenidos (si no, mantenemos el error o lo ya ocultado)
        else if (respuesta.Length > 0)
        {
            TextTop100.gameObject.SetActive(false);
        }

        // Valores iniciales de paginacion
        numPagina = 1;
        // Ceiling division. Example: 23 admins on 10 panels gives (22/10)+1 = 3 pages. 0 admins
        // gives (-1/10)+1 = 1, because integer division truncates toward zero. If no tagged panels
        // were found, this divides by zero.
        maxPagina = ((Admins.Count - 1) / PanelesAdmins.Count) + 1;
        
        BotonBuscar.interactable = true;
        CanvasBloqueo.gameObject.SetActive(false);

        ActualizarIndicadorPagina();
        ListarPagina();
    }



    private void ActualizarIndicadorPagina()
    {
        TextNumPagina.text = numPagina.ToString() + " / " + maxPagina.ToString();
    }

    private void ListarPagina()
    {
        int indexInicial = (numPagina - 1) * PanelesAdmins.Count;
        // The last page may be partial. Example: page 3 of 23 with 10 panels covers indices
        // 20..22.
        int indexFinal = Math.Min(indexInicial + PanelesAdmins.Count -1, Admins.Count - 1);

        int indexElemento = 0;
        for (int i = indexInicial; i <= indexFinal; i++)
        {            
            PanelesAdmins[indexElemento].Panel.SetActive(true);
            PanelesAdmins[indexElemento].Admin = Admins[i];
            Debug.Log("EL ID DEL ADMIN ES " + PanelesAdmins[indexElemento].Admin.Id.ToString() + " Y EL DE LA SESION ES " + SesionScr.IdAdmin.ToString());
            PanelesAdmins[indexElemento].TextNombreAdmin.text = Admins[i].NombreAdmin;
            PanelesAdmins[indexElemento].TextUsuario.text = Admins[i].Usuario;
            PanelesAdmins[indexElemento].TextSuperAdmin.text = Admins[i].SuperAdmin.ToString();
            // Un admin puede editarse a si mismo pero no borrarse
            if ((PanelesAdmins[indexElemento].Admin.Id == SesionScr.IdAdmin) || (SesionScr.NivelAdmin == 2) || (SesionScr.NivelAdmin > PanelesAdmins[indexElemento].Admin.SuperAdmin))
            {
                PanelesAdmins[indexElemento].BotonEditar.interactable = true;
                PanelesAdmins[indexElemento].BotonBorrar.interactable = (PanelesAdmins[indexElemento].Admin.Id != SesionScr.IdAdmin);
            }
            else
            {
                PanelesAdmins[indexElemento].BotonEditar.interactable = false;
                PanelesAdmins[indexElemento].BotonBorrar.interactable = false;
            }

                        
            indexElemento++;
        }

        // Y ocultar el resto de paneles que no tengan datos
        for (int i = indexElemento; i < PanelesAdmins.Count; i++)
        {
            PanelesAdmins[i].Panel.SetActive(false);

        }
    }

    private void MostrarSinResultados()
    {
        // Ocultar todos los paneles
        foreach (var item in PanelesAdmins)
        {
            item.Panel.SetActive(false);
        }
    }

    public void PulsarBotonGuardar()
    {
        // Algunos valores aun no estan sanitizados en este punto 
        editAdminClean = EditNombreAdmin.text.Replace('|', ' ').Replace(':', ' ');
        editUsuario = EditUsuario.text.Replace('|', ' ').Replace(':', ' ');
        editPassword = EditPassword.text.Replace('|', ' ').Replace(':', ' ');
        

        // Todos los campos rellenos...        
        if (string.IsNullOrEmpty(editAdminClean) || string.IsNullOrEmpty(editUsuario) || (!editMantenerPassActual && string.IsNullOrEmpty(editPassword)))
        {
            TextEditStatus.text = "Se debe rellenar todos los campos";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }

        //Usuario en formato email

        bool emailValido = Regex.IsMatch(editUsuario, @"^([\w-\.+]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$");

        if (string.IsNullOrEmpty(editUsuario) || !emailValido)
        {
            TextEditStatus.text = "El formato del email no es válido";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }

        if (!editMantenerPassActual)
        {
            // Caracteres alfanuméricos y !@#$%()+=
            string patternChars = @"[^A-Za-z0-9!@#$%()+=]+";
            // Any character outside the allowed set fails the match.
            if (Regex.Match(editPassword, patternChars).Success)
            {
                TextEditStatus.text = "La contraseña solo puede contener letras, números y los caracteres !@#$%()+=";
                TextEditStatus.gameObject.SetActive(true);
                return;
            }
            // Entre 8 y 20 caracteres            
            if (editPassword.Length < 8 || editPassword.Length > 20)
            {
                TextEditStatus.text = "La contraseña debe contener entre 8 y 20 caracteres";
                TextEditStatus.gameObject.SetActive(true);
                return;
            }
        }

        // Desactivar lo necesario ahora que no se muestran errores
        EditNombreAdmin.GetComponentInParent<InputField>().interactable = false;
        EditUsuario.GetComponentInParent<InputField>().interactable = false;
        EditPassword.GetComponentInParent<InputField>().interactable = false;
        ToggleEsSuperAdmin.interactable = false;
        BotonGuardar.interactable = false;
        BotonCancelar.interactable = false;

        if (Edicion == SesionScr.TipoEdicion.Anyadiendo)
        {
            GuardarAdmin();            
        }
        else
        {            
            ActualizarAdmin();
        }
    }

    public void PulsarBotonMantenerPassActual()
    {
        editMantenerPassActual = EditToggleMantenerPass.isOn;

        // The text component sits on a child of the InputField, so the field is taken from its
        // parent.
        InputField passText = EditPassword.transform.parent.gameObject.GetComponent<InputField>();
        if (editMantenerPassActual)
        {
            passText.text = "";
            passText.interactable = false;
            BotonGenerarPass.interactable = false;
        }
        else
        {
            passText.interactable = true;
            BotonGenerarPass.interactable = true;
        }
    }

    /// <summary>
    /// Llamada al PHP de la API para guardar un admin
    /// </summary>
    private void GuardarAdmin()
    {
        // Usuario en formato email
        bool emailValido = Regex.IsMatch(editUsuario.ToLower(), @"^([\w-\.+]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$");

        if (string.IsNullOrEmpty(editUsuario) || !emailValido)
        {
            TextEditStatus.text = "El formato del email no es válido";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }

        TextEditStatus.text = "Guardando...";
        TextEditStatus.gameObject.SetActive(true);

        // Preparación del formulario que se enviará en post de guardado de Admin
        WWWForm formSesion = new WWWForm();
        formSesion.AddField("IdAdmin", SesionScr.IdAdmin);
        formSesion.AddField("TokenSesion", SesionScr.TokenSesion);
        formSesion.AddField("Nombre", editAdminClean);
        formSesion.AddField("Email", editUsuario.ToLower());        
        formSesion.AddField("Password", editPassword);
        // A level-2 toggle is only checked when the admin toggle is off. With neither on, the new
        // account is created as teacher.
        byte superadmin = 0;
        
        if (ToggleEsAdmin.isOn)
        {
            superadmin = 1;
        }        
        else if (ToggleEsSuperAdmin.isOn)
        {
            superadmin = 2;
        }
        formSesion.AddField("Superadmin", superadmin.ToString());
        formSesion.AddField("Anyadido", SesionScr.NombreAdmin);

        // Llamada PHP de BD
        StartCoroutine(AccesoDB_Post("EmoAdmAdminsPOST_V2.php", formSesion, GuardarAdmins_Callback));
    }

    /// <summary>
    /// Procesa la respuesta del Php de guardado, si ok--> Recarga el listado y cierra la ventana de edición, si no --> Muestra un aviso de error
    /// </summary>
    /// <param name="respuesta"></param>
    private void GuardarAdmins_Callback(string respuesta)
    {
        // Recuperar botones y ventanas
        EditNombreAdmin.GetComponentInParent<InputField>().interactable = true;
        EditUsuario.GetComponentInParent<InputField>().interactable = true;
        EditPassword.GetComponentInParent<InputField>().interactable = true;
     
        ToggleEsSuperAdmin.interactable = SesionScr.NivelAdmin == 2;
        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;
        
        if (respuesta == "EXISTE")
        {
            TextEditStatus.text = "Ya existe un admin ese usuario";
            TextEditStatus.gameObject.SetActive(true);
        }
        else if (respuesta == "OK")
        {
            // Unlike the update and delete paths, this skips PulsarBotonBuscar, so the blocking
            // canvas is not shown during the reload.
            BuscarAdmins();
            CanvasEdit.gameObject.SetActive(false);           
        }
        else
        {
            TextEditStatus.text = "Error inesperado insertando el admin";
            TextEditStatus.gameObject.SetActive(true);
        }
    }



    /// <summary>
    /// Llamada al PHP de la API para actualizar un admin
    /// </summary>
    private void ActualizarAdmin()
    {
        TextEditStatus.text = "Actualizando...";
        TextEditStatus.gameObject.SetActive(true);

        // Preparación del formulario que se enviará en post de actualización de Admin
        WWWForm formSesion = new WWWForm();
        formSesion.AddField("IdAdmin", SesionScr.IdAdmin);
        formSesion.AddField("TokenSesion", SesionScr.TokenSesion);
        formSesion.AddField("Id", PanelSeleccionado.Admin.Id);

        formSesion.AddField("Nombre", editAdminClean);
        formSesion.AddField("Email", editUsuario.ToLower());
        // "_" tells the backend to keep the current password. It cannot collide with a user-typed
        // password because that must pass the character rules.
        formSesion.AddField("Password", editMantenerPassActual ? "_" : editPassword);
        byte superadmin = 0;

        if (ToggleEsAdmin.isOn)
        {
            superadmin = 1;
        }
        else if (ToggleEsSuperAdmin.isOn)
        {
            superadmin = 2;
        }
        formSesion.AddField("Superadmin", superadmin.ToString());

        // Llamada PHP de BD
        StartCoroutine(AccesoDB_Post("EmoAdmAdminsUPD_V2.php", formSesion, ActualizarAdmin_Callback));
    }

    /// <summary>
    /// Procesa la respuesta del Php de actualización, si ok--> Recarga el listado y cierra la ventana de edición, si no --> Muestra un aviso de error
    /// </summary>
    /// <param name="respuesta"></param>
    private void ActualizarAdmin_Callback(string respuesta)
    {
        // Recuperar botones y ventanas
        EditNombreAdmin.GetComponentInParent<InputField>().interactable = true;
        // As the edit dialog opened them: the user locked, the password unless kept.
        EditUsuario.GetComponentInParent<InputField>().interactable = false;
        EditPassword.GetComponentInParent<InputField>().interactable = !editMantenerPassActual;

        ToggleEsSuperAdmin.interactable = SesionScr.NivelAdmin == 2;
        BotonGuardar.interactable = true;
        BotonCancelar.interactable = true;

        if (respuesta == "EXISTE")
        {
            TextEditStatus.text = "Ya existe otro admin con los mismos datos";
            TextEditStatus.gameObject.SetActive(true);
        }
        else if (respuesta == "OK")
        {
            PulsarBotonBuscar();
            CanvasEdit.gameObject.SetActive(false);
        }
        else
        {
            TextEditStatus.text = "Error inesperado actualizando el admin";
            TextEditStatus.gameObject.SetActive(true);
        }
    }
 


    public void PulsarBotonGenerarPass()
    {
        RandomNumberGenerator random = RandomNumberGenerator.Create();

        int cantidadTotal = 10;

        string caracteresEspeciales = "!@#$%+=";
        // 1-2 special characters plus 2-3 digits leave 5-7 letters out of 10. That keeps the
        // result within the 8-20 length and character rules checked in PulsarBotonGuardar.
        int numEspeciales = SiguienteAleatorio(random, 1, 3);
        
        // Digits 0 and 1 and the letters i, l and o are left out of these sets.
        string caracteresNumericos = "23456789";
        int numNumericos = SiguienteAleatorio(random, 2, 4);

        string caracteresAlfa = "abcdefghjkmnpqrstuvwxyz";
        
        // Posiciones
        char[] password = new char[cantidadTotal];
        List<int> posiciones = new List<int>();

        for (int i = 0; i < cantidadTotal; i++)
        {
            posiciones.Add(i);
        }

        // Caracteres Especiales
        for (int i = 0; i < numEspeciales; i++)
        {
            char charEspecial = caracteresEspeciales[SiguienteAleatorio(random, 0, caracteresEspeciales.Length)];
            int posicion = posiciones[SiguienteAleatorio(random, 0, posiciones.Count)];
            // Each used position is removed, so no slot is written twice, and the final loop fills
            // exactly the slots still empty.
            posiciones.Remove(posicion);
            password[posicion] = charEspecial;
        }

        // Caracteres Numericos
        for (int i = 0; i < numNumericos; i++)
        {
            char charNumerico = caracteresNumericos[SiguienteAleatorio(random, 0, caracteresNumericos.Length)];
            int posicion = posiciones[SiguienteAleatorio(random, 0, posiciones.Count)];
            posiciones.Remove(posicion);
            password[posicion] = charNumerico;
        }
      
        // Caracteres Alfabeto
       while(posiciones.Count > 0)
        {
            char charAlfa = caracteresAlfa[SiguienteAleatorio(random, 0, caracteresAlfa.Length)];            
            int posicion = posiciones[SiguienteAleatorio(random, 0, posiciones.Count)];
            posiciones.Remove(posicion);

            password[posicion] = (SiguienteAleatorio(random, 0, 2) == 0) ? charAlfa : charAlfa.ToString().ToUpper()[0];
        }

        string passString = new string(password);

        // y escribir el resultado
        InputField passText = EditPassword.transform.parent.gameObject.GetComponent<InputField>();
        passText.text = passString;
    }

    private static int SiguienteAleatorio(RandomNumberGenerator random, int minimo, int maximo)
    {
        byte[] bytes = new byte[4];
        random.GetBytes(bytes);
        uint valor = BitConverter.ToUInt32(bytes, 0);
        // The result is in [minimo, maximo), so maximo is exclusive. Example: (1, 3) yields 1 or
        // 2. The modulo adds a slight bias unless the range divides 2^32, and maximo equal to
        // minimo would divide by zero.
        return minimo + (int)(valor % (uint)(maximo - minimo));
    }

    public void PulsarBotonCancelar()
    {
        CanvasEdit.gameObject.SetActive(false);
    }

    public void PulsarBorrarConfirmar()
    {
        BorrarAdmin();
    }   

    /// <summary>
    /// Llamada al PHP de la API para borrar el panel seleccionado
    /// </summary>
    private void BorrarAdmin()
    {        
        TextBorrarStatus.text = "Borrando...";
        TextBorrarStatus.gameObject.SetActive(true);
        BotonBorrarConfirmar.interactable = false;
        BotonBorrarCancelar.interactable = false;

        // Preparación del formulario que se enviará en post de Borrar        
        WWWForm formSesion = new WWWForm();
        formSesion.AddField("IdAdmin", SesionScr.IdAdmin);
        formSesion.AddField("TokenSesion", SesionScr.TokenSesion);
        formSesion.AddField("Id", PanelSeleccionado.Admin.Id);

        // Llamada PHP de BD
        StartCoroutine(AccesoDB_Post("EmoAdmAdminsDEL_V2.php", formSesion, BorrarAdmin_Callback));
    }       

    /// <summary>
    /// Procesa la respuesta del Php, actualiza o no la lista y cierra o no la ventan modal
    /// </summary>
    /// <param name="respuesta"></param>
    private void BorrarAdmin_Callback(string respuesta)
    {
        Debug.Log(respuesta);
        BotonBorrarConfirmar.interactable = true;
        BotonBorrarCancelar.interactable = true;

        if (respuesta == "OK")
        {
            PulsarBotonBuscar();
            CanvasBorrar.gameObject.SetActive(false);
        }
        else
        {
            // The status text is already active from BorrarAdmin, so only its text changes.
            TextBorrarStatus.text = "Error inesperado al borrar el admin";
        }
    }

    public void PulsarBorrarCancelar()
    {
        CanvasBorrar.gameObject.SetActive(false);
    }

    private string GetDataValue(string data, string index)
    {
        // Returns the text after the first occurrence of the label. If the label is missing,
        // IndexOf gives -1, so the result starts at index Length-1 of the label rather than
        // failing. Example: "ID:12" with "ID:" gives "12".
        string value = data.Substring(data.IndexOf(index) + index.Length);
        if (value.Contains("|")) value = value.Remove(value.IndexOf("|"));
        return value;
    }

    /// <summary>
    /// Función base para enviar los formularios habituales con los datos de sesión del admin y obtener el result del Post
    /// </summary>
    /// <param name="urlSesionPhp"></param>
    /// <param name="formSesion"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    private IEnumerator AccesoDB_Post(string urlSesionPhp, WWWForm formSesion, Action<string> callback = null)
    {
        // Respuesta por defecto
        string result = "ERROR";

        // The finally block always calls the callback, with "ERROR" if the request never produced
        // a body. Callers therefore always get a string back to restore their UI.
        try
        {
            // Formulario de los datos propios de la sesion del admin
            // Enviar datos
            using UnityWebRequest webRequest = UnityWebRequest.Post(SesionScr.UrlBase + urlSesionPhp, formSesion);
            yield return webRequest.SendWebRequest();

            result = webRequest.downloadHandler.text;
        }
        finally
        {
            callback?.Invoke(result);
        }
    }
}
