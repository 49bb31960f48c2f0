/*
 * Lets a signed-in admin change their own password and can fill the password field with a random
 * one. ActualizarAdmin checks the typed text, posts it with the session values held in SesionScr
 * to a PHP endpoint through AccesoDB_Post, and ActualizarAdmin_Callback shows the reply in
 * TextEditStatus. PulsarBotonGenerarPass builds a 10-character password with AleatorioSeguro and
 * writes it into the input field, and PulsarCerrarPassword hides this panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System;
using System.Security.Cryptography;
using UnityEngine.Networking;

public class ProfePasswordScr : MonoBehaviour
{
    public Text EditPassword;
    public Text TextEditStatus;


    public void ActualizarAdmin()
    {
        // Abriendo mensaje de estado
        TextEditStatus.text = "Actualizando...";
        // The label is shown before validation, so each outcome below only needs to change its
        // text.
        TextEditStatus.gameObject.SetActive(true);

        // '|' and ':' become spaces, and a space is outside the allowed set, so "abc|defgh" turns
        // into "abc defgh" and fails with the character message.
        string PassStr = EditPassword.text.Replace('|', ' ').Replace(':', ' ');
        string MascaraPass = @"[^A-Za-z0-9!@#$%()+=]+";

        // Validando caracteres de contraseña
        Match match = Regex.Match(PassStr, MascaraPass);
        // The pattern matches any run of disallowed characters, so Success means at least one was
        // found; an empty password passes here and is then rejected by the length check.
        if (match.Success)
        {
            TextEditStatus.text = "La contraseña solo puede contener letras, números y los caracteres !@#$%()+=";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }

        // Validando longitud de la contraseña
        if (PassStr.Length < 8 || PassStr.Length > 20)
        {
            TextEditStatus.text = "La contraseña debe contener entre 8 y 20 caracteres";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }


        // Creando formulario
        WWWForm form = new WWWForm();
        // The session admin id is sent both as the caller ("IdAdmin") and as the record to update
        // ("Id"), so the request always targets the signed-in admin.
        form.AddField("IdAdmin", SesionScr.IdAdmin);
        form.AddField("TokenSesion", SesionScr.TokenSesion);
        form.AddField("Id", SesionScr.IdAdmin);
        form.AddField("Nombre", SesionScr.NombreAdmin);
        form.AddField("Email", SesionScr.EmailAdmin.ToLower());
        form.AddField("Password", PassStr);
        form.AddField("Superadmin", "0");

        // Actualizando admin
        StartCoroutine(AccesoDB_Post("EmoAdmAdminsUPD_V2.php", form, ActualizarAdmin_Callback));
    }

    /// <summary>
    /// Any reply other than "OK", including "EXISTE" and the "ERROR" default from AccesoDB_Post,
    /// shows the same failure text.
    /// </summary>
    private void ActualizarAdmin_Callback(string respuesta)
    {
        // Si la respuesta es EXISTE
        if (respuesta == "EXISTE")
        {
            TextEditStatus.text = "Error inesperado actualizando la contraseña";
            TextEditStatus.gameObject.SetActive(true);
            return;
        }


        // Si la respuesta es OK
        if (respuesta == "OK")
        {
            // No SetActive call is needed because ActualizarAdmin already showed the label.
            TextEditStatus.text = "Contraseña actualizada";
            return;
        }

        // Mensaje de error inesperado
        TextEditStatus.text = "Error inesperado actualizando la contraseña";
        TextEditStatus.gameObject.SetActive(true);
    }

    public void PulsarBotonGenerarPass()
    {
        AleatorioSeguro rng = new AleatorioSeguro();
        int length = 10;
        string especiales = "!@#$%+=";
        // Next excludes its upper bound, so there are 1 or 2 specials and 2 or 3 digits, leaving 5
        // to 7 letters.
        int numEspeciales = rng.Next(1, 3);
        string numeros = "23456789";
        int numNumeros = rng.Next(2, 4);
        string letras = "abcdefghjkmnpqrstuvwxyz";
        char[] password = new char[length];
        List<int> posiciones = new List<int>();

        for (int i = 0; i < length; i++)
        {
            posiciones.Add(i);
        }

        for (int i = 0; i < numEspeciales; i++)
        {
            char caracter = especiales[rng.Next(0, especiales.Length)];
            // A random free index is picked and removed from the list, so every slot of the array
            // is written exactly once.
            int posicion = posiciones[rng.Next(0, posiciones.Count)];
            posiciones.Remove(posicion);
            password[posicion] = caracter;
        }

        for (int i = 0; i < numNumeros; i++)
        {
            char caracter = numeros[rng.Next(0, numeros.Length)];
            int posicion = posiciones[rng.Next(0, posiciones.Count)];
            posiciones.Remove(posicion);
            password[posicion] = caracter;
        }

        while (posiciones.Count > 0)
        {
            char caracter = letras[rng.Next(0, letras.Length)];
            int posicion = posiciones[rng.Next(0, posiciones.Count)];
            posiciones.Remove(posicion);

            // A fair coin decides whether each letter is upper or lower case.
            password[posicion] = (rng.Next(0, 2) == 0) ? caracter : char.ToUpper(caracter);
        }

        string pass = new string(password);

        // The text is set on the InputField that owns EditPassword, so ActualizarAdmin later reads
        // it back from EditPassword.
        EditPassword.transform.parent.gameObject.GetComponent<InputField>().text = pass;
    }

    public void PulsarCerrarPassword()
    {
        gameObject.SetActive(false);
    }

    /*-----------------------------------------------------------
    | Subrutinas internas
    -----------------------------------------------------------*/
    // Conectar con acceso_db por POST
    private IEnumerator AccesoDB_Post(string urlSesionPhp, WWWForm formSesion, Action<string> callback = null)
    {
        // Stays "ERROR" if the request throws before a body is read.
        string respuesta = "ERROR";

        try
        {
            using UnityWebRequest www = UnityWebRequest.Post(SesionScr.UrlBase + urlSesionPhp, formSesion);
            yield return www.SendWebRequest();

            respuesta = www.downloadHandler.text;
        }
        finally
        {
            // Runs in finally, so the callback fires even when the request throws.
            callback?.Invoke(respuesta);
        }
    }

    // Generador de números aleatorios criptográficamente seguro
    private sealed class AleatorioSeguro
    {
        private readonly RandomNumberGenerator generador = RandomNumberGenerator.Create();

        public int Next(int minimo, int maximo)
        {
            // An empty or reversed range returns minimo instead of dividing by zero.
            if (maximo <= minimo)
            {
                return minimo;
            }

            uint rango = (uint)(maximo - minimo);
            // Draws at or above limite are rejected so every remainder is equally likely; with
            // rango 23, limite is 4294967284, a multiple of 23.
            uint limite = uint.MaxValue - (uint.MaxValue % rango);
            byte[] bytes = new byte[4];
            uint valor;

            do
            {
                generador.GetBytes(bytes);
                valor = BitConverter.ToUInt32(bytes, 0);
            }
            while (valor >= limite);

            // The result lies in [minimo, maximo).
            return minimo + (int)(valor % rango);
        }
    }
}
