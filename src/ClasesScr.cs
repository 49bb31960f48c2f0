using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

/// <summary>
/// Screen for choosing a class: a school's classes for an admin (EscenaClases), the teacher's own
/// classes for a teacher (EscenaProfeClases). Opening one goes to its students.
/// </summary>
public class ClasesScr : MonoBehaviour
{
    public Canvas CanvasBloqueo;
    [Header("BrowseClases")]
    public Text TextTitulo;
    public Text TextNumPagina;
    private GameObject[] PanelsListado;
    private List<PanelClase> PanelesClases;
    private List<Clase> Clases;
    private int numPagina = 1;
    private int maxPagina;

    void Awake()
    {
        // NivelAdmin 0 is a teacher, who sees the classes where they teach rather than a school's.
        if (SesionScr.NivelAdmin == 0)
            TextTitulo.text = "CLASES DE\n" + SesionScr.NombreAdmin;
        else
            TextTitulo.text = "CLASES DEL COLEGIO\n" + SesionScr.ColegioSeleccionado.Nombre;
        CargarPanelesListado();
    }

    void Start()
    {
        CanvasBloqueo.gameObject.SetActive(true);
        BuscarClases();
    }

    void CargarPanelesListado()
    {
        // Sorted by name, as FindGameObjectsWithTag gives no fixed order; the first Text shows the
        // class's name and the first Button opens it.
        PanelsListado = GameObject.FindGameObjectsWithTag("ElementoListado");
        PanelsListado = PanelsListado.OrderBy(p => p.name).ToArray();
        PanelesClases = new List<PanelClase>();
        foreach (GameObject panel in PanelsListado)
        {
            PanelClase panelClase = new PanelClase();
            panelClase.Panel = panel;
            panelClase.TextNombre = panel.GetComponentsInChildren<Text>()[0];
            panelClase.BotonListar = panel.GetComponentsInChildren<Button>()[0];
            panelClase.BotonListar.onClick.AddListener(() => OnBotonListarClick(panelClase));
            PanelesClases.Add(panelClase);
        }
        MostrarSinResultados();
    }

    private void OnBotonListarClick(PanelClase panel)
    {
        SesionScr.ClaseSeleccionada = panel.Clase;
        CanvasBloqueo.gameObject.SetActive(true);
        if (SesionScr.NivelAdmin == 0)
        {
            // The report names the class's school, so a teacher's school comes with the class.
            SesionScr.ColegioSeleccionado = panel.Clase.Colegio;
            SceneManager.LoadSceneAsync("EscenaProfeAlumnos");
        }
        else
        {
            SceneManager.LoadSceneAsync("EscenaAlumnos");
        }
    }

    public void PulsarBotonAnterior()
    {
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

    /// <summary>Back to the schools, where the last filters are put back and searched again.</summary>
    public void PulsarBotonVolver()
    {
        SesionScr.CargarUltimoFiltroCole = true;
        CanvasBloqueo.gameObject.SetActive(true);
        SceneManager.LoadSceneAsync("EscenaColegios");
    }

    void BuscarClases()
    {
        WWWForm form = new WWWForm();
        form.AddField("IdAdmin", SesionScr.IdAdmin);
        form.AddField("TokenSesion", SesionScr.TokenSesion);
        if (SesionScr.NivelAdmin == 0)
        {
            StartCoroutine(AccesoDB_Post("EmoAdmClasesProfeGET.php", form, BuscarClases_Callback));
        }
        else
        {
            form.AddField("IdColegio", SesionScr.ColegioSeleccionado.Id);
            StartCoroutine(AccesoDB_Post("EmoAdmClasesGET_V2.php", form, BuscarClases_Callback));
        }
    }

    void BuscarClases_Callback(string respuesta)
    {
        // Records are split by "||" and fields by '|', in the order ID, NOMBRE, IDCOLEGIO, COLEGIO.
        Clases = new List<Clase>();
        // A reply that isn't records, such as an error page, lists no class.
        if (!respuesta.StartsWith("ID:")) respuesta = string.Empty;
        foreach (string dataClase in respuesta.Split(new string[] { "||" }, StringSplitOptions.None))
        {
            if (dataClase.Length == 0)
            {
                continue;
            }
            string[] dataStr = dataClase.Split('|');
            Clase clase = new Clase();
            clase.Id = int.Parse(GetDataValue(dataStr[0], "ID:"));
            clase.NombreClase = GetDataValue(dataStr[1], "NOMBRE:");
            clase.Colegio = new Colegio();
            clase.Colegio.Id = int.Parse(GetDataValue(dataStr[2], "IDCOLEGIO:"));
            clase.Colegio.Nombre = GetDataValue(dataStr[3], "COLEGIO:");
            Clases.Add(clase);
        }
        Clases = Clases.OrderBy(p => p.NombreClase).ToList();
        numPagina = 1;
        maxPagina = ((Clases.Count - 1) / PanelesClases.Count) + 1;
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
        int firstIndex = (numPagina - 1) * PanelesClases.Count;
        int lastIndex = Math.Min(firstIndex + PanelesClases.Count - 1, Clases.Count - 1);
        int indexPanel = 0;
        for (int i = firstIndex; i <= lastIndex; i++)
        {
            PanelesClases[indexPanel].Panel.SetActive(true);
            PanelesClases[indexPanel].Clase = Clases[i];
            PanelesClases[indexPanel].TextNombre.text = Clases[i].NombreClase;
            indexPanel++;
        }
        for (int i = indexPanel; i < PanelesClases.Count; i++)
        {
            PanelesClases[i].Panel.SetActive(false);
        }
    }

    void MostrarSinResultados()
    {
        foreach (PanelClase panel in PanelesClases)
        {
            panel.Panel.SetActive(false);
        }
    }

    private string GetDataValue(string data, string index)
    {
        string valor = data.Substring(data.IndexOf(index) + index.Length);
        if (valor.Contains("|"))
        {
            valor = valor.Remove(valor.IndexOf("|"));
        }
        return valor;
    }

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
}

#region CLASES
/// <summary>
/// One result slot: the scene panel, its label and button, and the class it currently shows.
/// </summary>
public class PanelClase
{
    public Clase Clase;
    public GameObject Panel;
    public Text TextNombre;
    public Button BotonListar;
}

/// <summary>
/// One class row as parsed from the classes reply, with the school it belongs to.
/// </summary>
public class Clase
{
    public int Id;
    public string NombreClase;
    public Colegio Colegio;
}
#endregion
