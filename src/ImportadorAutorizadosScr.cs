using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;

public class ImportadorAutorizadosScr : MonoBehaviour{

    public Text TextEditStatus;

    private bool Importando, UltiGuardadoCompleto;
    private List<string> emailsYaExisten, emailsErroneos, emailsFallidos;
    private string ultimoEmail;

    // Se importan las listas de emails con autorización para accesder a la webapp admin (en Listados\EmailsAutorizados.txt)
    public void ImportarListado()
    {
        // Re-entry guard. A second call while running would replace the result lists in the middle
        // of an import.
        if (Importando) return;

        Importando = true;
        emailsYaExisten = new List<string>();
        emailsErroneos = new List<string>();
        emailsFallidos = new List<string>();

        StartCoroutine(GuardarListado());
    }
    IEnumerator GuardarListado()
    {
        // El flag se libera también si el listado no se puede leer, para que otra importación pueda empezar
        try
        {
            IEnumerable<string> listado = File.ReadLines(Application.dataPath + "/Listados/EmailsAutorizados.txt");
            // Emails that come before any number line go to class 1.
            int actualIdClase = 1;

            foreach (string l in listado)
            {
                int id;
                // Zero and negative numbers are not taken as class ids. They fail the email
                // pattern and end up in emailsErroneos.
                if (Int32.TryParse(l, out id) && id >= 1) // Las líneas con números indican la clase de los emails siguientes
                {
                    actualIdClase = id;
                }
                else if (!string.IsNullOrEmpty(l))
                {
                    // Lowercased before validation, so both the log and the server get the
                    // lowercase form.
                    string txt = l.ToLower();
                    if(!Regex.IsMatch(txt, @"^([\w-\.+]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$")){
                        emailsErroneos.Add(txt);
                        continue;
                    }

                    // Waiting for the flag keeps only one request in flight. ultimoEmail depends
                    // on that to pair each reply with its email.
                    UltiGuardadoCompleto = false;
                    GuardarEmailAuth(txt, actualIdClase);

                    while (!UltiGuardadoCompleto)
                        yield return null;
                }
            }

            TextEditStatus.gameObject.SetActive(true);

            // Se revisa el listado de errores para hacer un log y notificarse en pantalla
            string logPath = Application.dataPath + "/Listados/Log.txt";
            string logMetaPath = Application.dataPath + "/Listados/Log.txt.meta";

            if (emailsYaExisten.Count == 0 && emailsErroneos.Count == 0 && emailsFallidos.Count == 0)
            {
                TextEditStatus.text = "Todos los emails autorizados correctamente";
                // File.Delete does nothing when the file is absent, so a clean run works even with
                // no earlier log. The .meta file is removed alongside it.
                File.Delete(logPath);
                File.Delete(logMetaPath);
            }
            else
            {
                // CreateText overwrites any earlier log, so the log only covers this run.
                using(StreamWriter w = File.CreateText(logPath))
                {
                    foreach (string s in emailsYaExisten)
                        w.WriteLine(s + " ya está autorizado en esa clase y se ha ignorado");

                    foreach (string s in emailsErroneos)
                        w.WriteLine(s + " no tiene un formato de correo válido y se ha ignorado");

                    foreach (string s in emailsFallidos)
                        w.WriteLine(s + " no se ha podido autorizar por un error del servidor");
                }
                TextEditStatus.text = (emailsYaExisten.Count + emailsErroneos.Count + emailsFallidos.Count).ToString() + " emails se han ignorado. Ver 'Log.txt'";
            }

            yield return null;
        }
        finally
        {
            Importando = false;
        }
    }
    void GuardarEmailAuth(string email, int idClase){
        // This field is the only link between a request and its reply, which holds only while one
        // request is pending.
        ultimoEmail = email;

        // Se prepara el form con los campos a enviar
        WWWForm formSesion = new WWWForm();
        formSesion.AddField("IdAdmin", SesionScr.IdAdmin);
        formSesion.AddField("TokenSesion", SesionScr.TokenSesion);
        formSesion.AddField("Email", email);
        formSesion.AddField("IdClase", idClase);
        formSesion.AddField("Habilitado", 1);
        formSesion.AddField("EsProfesor", 0);

        // Se lanza el post a la base de datos y se llama al callback si se quiere hacer algo más con los datos obtenidos
        StartCoroutine(AccesoDB_Post(urlSesionPhp: "EmoAdmAuthPOST.php", formSesion: formSesion, callback: GuardarEmailAuth_Callback));
    }
    void GuardarEmailAuth_Callback(string respuesta)
    {
        if(respuesta == "EXISTE")
            emailsYaExisten.Add(ultimoEmail);
        else if(!Int32.TryParse(respuesta, out _)) // Un número es el alta hecha
            emailsFallidos.Add(ultimoEmail);

        UltiGuardadoCompleto = true;
    }

    // Lanza la query POST y pasa siempre la respuesta (o "ERROR") al callback
    IEnumerator AccesoDB_Post(string urlSesionPhp, WWWForm formSesion, Action<string> callback = null)
    {
        // Stays "ERROR" if the request throws before a reply is read.
        string respuesta = "ERROR";
        try
        {
            using UnityWebRequest webRequest = UnityWebRequest.Post(SesionScr.UrlBase + urlSesionPhp, formSesion);
            yield return webRequest.SendWebRequest();
            respuesta = webRequest.downloadHandler.text;
        }
        finally
        {
            // Runs even on exceptions, so GuardarListado's wait loop always gets released.
            if (callback != null) callback(respuesta);
        }
    }
}
