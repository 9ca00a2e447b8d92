using UnityEngine;
using UnityEngine.UI;

public class LocalizationText : MonoBehaviour
{
    public enStringEnum stringEnum;
    // Start is called before the first frame update
    void Start()
    {
        // Needs a Text on the same object. The text is set once at Start, so a later language
        // change is not shown.
        gameObject.GetComponent<Text>().text = LocalizationManager.GetGameString(stringEnum);
    }
}
