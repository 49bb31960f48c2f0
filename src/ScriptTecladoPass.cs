/*
 * Runs an on-screen keyboard for password fields. It has no accents and no automatic shift, so
 * shift stays as set until "⇑" is pressed again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScriptTecladoPass : MonoBehaviour{

    private bool EsMayus = false;
    public InputField CampoModificar;

    // Start is called before the first frame update
    void Start()
    {
        // Lowercases every label at start to match EsMayus being false.
        CambiarEstadosMayus();
    }

    // Update is called once per frame
    void Update()
    {        
    }

    public void PulsarTecla(Button botonPulsado){
        // Compares the label exactly without lowercasing; this works because "<<" and "⇑" have no
        // case, and the default branch appends the label in its current case.
        switch(botonPulsado.GetComponentInChildren<Text>().text){
            case "<<":
                if(CampoModificar.text.Length > 0)
                    CampoModificar.text = CampoModificar.text.Substring(0, CampoModificar.text.Length-1);
                break;
            case "⇑":
                EsMayus = !EsMayus;
                CambiarEstadosMayus();
                break;
            default:
                CampoModificar.text += botonPulsado.GetComponentInChildren<Text>().text;
                break;
        }
    }

    private void CambiarEstadosMayus(){
        Button[] botones = this.gameObject.GetComponentsInChildren<Button>();

        foreach(Button b in botones){
            if(b.name == "ButtonClose") continue;

            Text textoBoton = b.GetComponentInChildren<Text>();
            textoBoton.text = EsMayus ? textoBoton.text.ToUpper() : textoBoton.text.ToLower();
        }
    }

    public void PulsarBotonAbridor()
    {
        this.gameObject.SetActive(!this.gameObject.activeSelf);
    }

    public void PulsarBotonCerrar()
    {
        this.gameObject.SetActive(false);
    }
}
