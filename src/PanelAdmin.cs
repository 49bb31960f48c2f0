/*
 * Binds one reusable listing row's texts and buttons to the Admin it currently shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelAdmin
{
    public Admin Admin;
    public GameObject Panel;
    public Text TextNombreAdmin;
    public Text TextUsuario;
    public Text TextSuperAdmin;
    public Button BotonBorrar;
    public Button BotonEditar;
}
