/// <summary>
/// Holds one admin record parsed from a search reply; SuperAdmin carries its access level.
/// </summary>
public class Admin
{
    public int Id;
    public string NombreAdmin;
    public string Usuario;
    public string Password;
    public byte SuperAdmin;
    public string AnyadidoPor;
}
