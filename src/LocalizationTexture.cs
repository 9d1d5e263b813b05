/*
 * Sets the first child TextMesh to the localized text of _TextID on wake; UpdateText can repeat
 * this later.
 */
using UnityEngine;

public class LocalizationTexture : MonoBehaviour
{
    public string _TextID;

    void Awake()
    {
        UpdateText();
    }
    public void UpdateText()
    {
        TextMesh coText = GetComponentInChildren<TextMesh>();

        if (coText != null && !string.IsNullOrEmpty(_TextID))
            coText.text = TSingleton<LocalizationManager>.singleton.GetText(_TextID);
    }
}
