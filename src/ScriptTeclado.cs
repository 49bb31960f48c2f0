/*
 * Runs an on-screen keyboard that types into an InputField. Each key button passes itself to
 * PulsarTecla, and the key is read from its child Text label. Two flags are shared across presses:
 * the shift state and a pending accent. Shift turns off after a character and turns back on after
 * a period. CambiarEstadosMayus rewrites the labels to the current case, so a typed label already
 * has the right case.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScriptTeclado : MonoBehaviour{

    /// <summary>
    /// Starts true, so the first typed character counts as upper case; Start does not rewrite the
    /// labels.
    /// </summary>
    private bool EsMayus = true;
    public InputField CampoModificar;

    /// <summary>
    /// Set by the accent key and cleared by the next character key; the accent mark itself is never
    /// appended.
    /// </summary>
    private bool ProximaEsTilde;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {        
    }

    public void PulsarTecla(Button botonPulsado){
        // Lowercasing the label lets one case match either shift state, for example label "A" with
        // shift on still matches "a".
        switch(botonPulsado.GetComponentInChildren<Text>().text.ToLower())
        {
            case "_":
                CampoModificar.text += " ";
                break;
            // The length check avoids calling Substring with a length of -1 on empty text.
            case "<<":
                if (CampoModificar.text.Length > 0)
                    CampoModificar.text = CampoModificar.text.Substring(0, CampoModificar.text.Length - 1);
                break;
            case "⇑":
                EsMayus = !EsMayus;
                CambiarEstadosMayus();
                break;
            case "´":
                ProximaEsTilde = true;
                break;
            // Shift comes back on for the next letter, and the labels are redrawn only if the
            // state actually changed.
            case ".":
                CampoModificar.text += ".";
                if (!EsMayus) { EsMayus = true; CambiarEstadosMayus(); }
                break;
            // With an accent pending, the accented vowel is added in the current case. Example:
            // shift on, accent pending, pressing "A" appends "Á" and then lowers the case.
            case "a":
                if (ProximaEsTilde)
                    CampoModificar.text += EsMayus ? "Á" : "á";
                else
                    CampoModificar.text += botonPulsado.GetComponentInChildren<Text>().text;
                if (EsMayus) { EsMayus = false; CambiarEstadosMayus(); }
                ProximaEsTilde = false;
                break;
            case "e":
                if (ProximaEsTilde)
                    CampoModificar.text += EsMayus ? "É" : "é";
                else
                    CampoModificar.text += botonPulsado.GetComponentInChildren<Text>().text;
                if (EsMayus) { EsMayus = false; CambiarEstadosMayus(); }
                ProximaEsTilde = false;
                break;
            case "i":
                if (ProximaEsTilde)
                    CampoModificar.text += EsMayus ? "Í" : "í";
                else
                    CampoModificar.text += botonPulsado.GetComponentInChildren<Text>().text;
                if (EsMayus) { EsMayus = false; CambiarEstadosMayus(); }
                ProximaEsTilde = false;
                break;
            case "o":
                if (ProximaEsTilde)
                    CampoModificar.text += EsMayus ? "Ó" : "ó";
                else
                    CampoModificar.text += botonPulsado.GetComponentInChildren<Text>().text;
                if (EsMayus) { EsMayus = false; CambiarEstadosMayus(); }
                ProximaEsTilde = false;
                break;
            case "u":
                if (ProximaEsTilde)
                    CampoModificar.text += EsMayus ? "Ú" : "ú";
                else
                    CampoModificar.text += botonPulsado.GetComponentInChildren<Text>().text;
                if (EsMayus) { EsMayus = false; CambiarEstadosMayus(); }
                ProximaEsTilde = false;
                break;
            // Any other key appends its label and also drops a pending accent, so an accent
            // followed by a consonant is lost.
            default:
                CampoModificar.text += botonPulsado.GetComponentInChildren<Text>().text;
                if (EsMayus) { EsMayus = false; CambiarEstadosMayus(); }
                ProximaEsTilde = false;
                break;
        }
    }

    private void CambiarEstadosMayus(){
        Button[] botones = this.gameObject.GetComponentsInChildren<Button>();

        foreach(Button b in botones){
            // Skips the close button so its label keeps its original case; symbol labels such as
            // "<<" and "⇑" are unchanged by case conversion.
            if(b.name == "ButtonClose") continue;

            Text textoBoton = b.GetComponentInChildren<Text>();
            textoBoton.text = EsMayus ? textoBoton.text.ToUpper() : textoBoton.text.ToLower();
        }
    }

    /// <summary>
    /// Toggles the keyboard; PulsarBotonCerrar only hides it.
    /// </summary>
    public void PulsarBotonAbridor()
    {
        this.gameObject.SetActive(!this.gameObject.activeSelf);
    }

    public void PulsarBotonCerrar()
    {
        this.gameObject.SetActive(false);
    }
}
