/*
 * Shows the list-authorisation button only at admin level 2, checked once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class PanelNavegacionScr : MonoBehaviour{

    public GameObject BotonAutorizarListas;

    void Awake()
    {
        if (BotonAutorizarListas != null)
            BotonAutorizarListas.SetActive(SesionScr.NivelAdmin == 2);
    }

    void Start(){
    }

    void Update(){
    }
}
