/*
 * Holds static session data read by other scripts: the admin identity and token, the selected
 * school and class, filters, and shared constants.
 */
using UnityEngine;

public static class SesionScr{
    public const int LIMITE_RESULTADOS_QUERIES = 100;
    public const float TIEMPO_RETRY = 2f;
    public static int IdAdmin;
    public static string TokenSesion;
    public static string EmailAdmin;
    public static Colegio ColegioSeleccionado;

    public static string FiltroNombreColeClean, FiltroProvinciaColeClean, FiltroLocalidadColeClean;

    public static Clase ClaseSeleccionada;

    public static bool TesteandoLocal = true;
    /// <summary>
    /// Computed once when the class initialises, so changing TesteandoLocal later does not change
    /// UrlBase.
    /// </summary>
    public static readonly string UrlBase = TesteandoLocal ? "http://localhost/EmoTICXmanager/" : "https://admin.webapp-colegios.example/";
    /// <summary>
    /// Starts at 0; PanelNavegacionScr shows the authorisation button only at 2.
    /// </summary>
    public static byte NivelAdmin = 0;
    public static string NombreAdmin = "SuperAdmin";

    public enum TipoEdicion
    {
        Anyadiendo,
        Editando,
    }

    public static bool CargarUltimoFiltroCole = false;
}
