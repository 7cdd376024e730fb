using UnityEngine;

/**
 * Komponent 'StarTag' w Unity jest używany do dekorowania gwiazd na mapie, zawierającej informacje tekstowe i
 * ikony. Odwołania do 'TextMesh' (tekst gwiazdy) i 'Renderer' (ikona gwiazdy) są ustawiane w inspektorze.
 * Z pomocą klasy 'StarSystem', komponent ustawia tekst, kolor i skalę ikony gwiazdy
 * w zależności od danych zdefiniowanych w 'StarSystem'.
 */

public class StarTag : MonoBehaviour {
    public TextMesh text;
    public Renderer icon;
	
    public void Setup(StarSystem ss) {
        text.text = ss.GetMyName();
        icon.material.SetColor("_Color1", ss.GetColor());
        // Scale multiplies, so calling Setup twice compounds it. The label offset scales too, to
        // stay clear of the icon.
        icon.transform.localScale *= ss.GetScale();
        text.transform.localPosition *= ss.GetScale();
    }
}
