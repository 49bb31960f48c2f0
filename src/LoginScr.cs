/*
 * Handles the login screen. Update moves focus with Tab or Shift+Tab, wrapping at the ends, and
 * sends the login on Enter. PulsarEntrar checks the inputs and posts them; Login_Callback stores
 * the returned admin record in the static SesionScr fields and loads a scene chosen by the admin
 * level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class LoginScr : MonoBehaviour
{
    public Text TextUsuario;
    public InputField InputPassword;
    public Text TextEstado;
    public Button BotonConectar;

    // Start is called before the first frame update
    void Start()
    {
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Move the tab to next field when pressing tab
            // or to the previous field when pressing shift+tab
            EventSystem system = EventSystem.current;
            // The selected object is only known once something has focus; with nothing selected,
            // Tab does nothing.
            if (system.currentSelectedGameObject == null || !Input.GetKeyDown(KeyCode.Tab))
                return;

            Selectable next = null;
            Selectable current = system.currentSelectedGameObject.GetComponent<Selectable>();
            if (current == null)
                return;
            bool goUp = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

            // is there a nav target in the current direction
            next = goUp ? current.FindSelectableOnUp() : current.FindSelectableOnDown();

            // else, wrap around
            if (next == null)
            {
                // Wraps around: with no neighbour in the chosen direction, focus goes to the far
                // end of the navigation chain, so Tab on the last field selects the first one.
                next = current;
                // go as far as possible in the opposite direction
                if (goUp)
                {
                    while (next.FindSelectableOnDown() != null)
                        next = next.FindSelectableOnDown();
                }
                else
                {
                    while (next.FindSelectableOnUp() != null)
                        next = next.FindSelectableOnUp();
                }
            }

            // if it's an input field, also set the text caret
            InputField inputfield = next.GetComponent<InputField>();
            // Simulating a click places the caret in an input field; selecting it alone would not
            // start text editing.
            if (inputfield != null)
                inputfield.OnPointerClick(new PointerEventData(system)); 

            system.SetSelectedGameObject(next.gameObject);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            PulsarEntrar();
        }
    }

    public void PulsarEntrar()
    {
        string username = TextUsuario.text;
        string password = InputPassword.text;

        // '|' and ':' are the separators of the reply format, so credentials containing them are
        // rejected locally, as are empty ones.
        if (username.Contains("|") || username.Contains(":") || 
            password.Contains("|") || password.Contains(":") ||
            String.IsNullOrEmpty(username) || String.IsNullOrEmpty(password))
        {
            CredencialesIncorrectas();
            return;
        }

        BotonConectar.interactable = false;
        TextEstado.text = "Conectando...";

        //Enviar los datos del login a la base de datos
        LogearUsuario(username, password, Login_Callback);
    }

    void Login_Callback(string respuesta)
    {
        // An empty reply means the server found no match for the credentials.
        if (respuesta.Length == 0)
        {
            CredencialesIncorrectas();
            return;
        }

        // Any other reply that isn't the record, such as an error page, is a failure.
        if (!respuesta.StartsWith("ID:"))
        {
            ErrorDeConexion();
            return;
        }

        // Fields arrive in the fixed order ID, TOKEN, SUPERADMIN, NOMBRE, EMAIL. The token and id
        // are sent with every later request from other screens.
        string[] dataStr = respuesta.Split('|');
        SesionScr.IdAdmin = Int32.Parse(GetDataValue(dataStr[0], "ID:"));
        SesionScr.TokenSesion = GetDataValue(dataStr[1], "TOKEN:");
        SesionScr.NivelAdmin = Byte.Parse(GetDataValue(dataStr[2], "SUPERADMIN:"));
        SesionScr.NombreAdmin = GetDataValue(dataStr[3], "NOMBRE:");
        SesionScr.EmailAdmin = GetDataValue(dataStr[4], "EMAIL:");

        // Level 0 goes to the teacher class scene; any higher level goes to the school
        // administration scene.
        if(SesionScr.NivelAdmin == 0)
        {
            SceneManager.LoadSceneAsync("EscenaProfeClases");
        }
        else
        {
            SceneManager.LoadSceneAsync("EscenaColegios");
        }
        Debug.Log("SUPERADMIN ES " + SesionScr.NivelAdmin);
    }

    private void CredencialesIncorrectas()
    {
        TextEstado.text = "¡Credenciales Incorrectas!";
        TextEstado.gameObject.SetActive(true);
        BotonConectar.interactable = true;
    }

    private void ErrorDeConexion()
    {
        TextEstado.text = "Error de conexión";
        TextEstado.gameObject.SetActive(true);
        BotonConectar.interactable = true;
    }

    /// <summary>
    /// Same parsing as in ColegiosScr: "TOKEN:abc" with key "TOKEN:" gives "abc".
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

    public void LogearUsuario(string usuario, string password, Action<string> callback = null)
    {
        WWWForm form = new WWWForm();
        // The user name is lowercased before sending, so typing in different letter case gives the
        // same login.
        form.AddField("email", usuario.ToLower());
        form.AddField("password", password);
        StartCoroutine(AccesoDB_Post("EmoAdmLoginGET_V2.php", form, callback));
    }

    /// <summary>
    /// The raw body text goes to the callback; Login_Callback judges success from its content, not
    /// from the request result.
    /// </summary>
    private IEnumerator AccesoDB_Post(string urlSesionPhp, WWWForm formSesion, Action<string> callback = null)
    {
        using UnityWebRequest request = UnityWebRequest.Post(SesionScr.UrlBase + urlSesionPhp, formSesion);
        yield return request.SendWebRequest();
        string respuesta = request.downloadHandler.text;
        callback?.Invoke(respuesta);
    }
}
