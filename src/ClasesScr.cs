#region CLASES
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
