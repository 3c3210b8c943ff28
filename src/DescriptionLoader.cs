/*
 * Shows a localized string in a UI Text: Init fetches the text for descriptionCode from
 * Locale.GetDescription, uppercases it when upper is set, and runs at Start and again each time
 * Locale.ReloadLang refreshes all loaders.
 */
using UnityEngine;
using UnityEngine.UI;

public class DescriptionLoader : MonoBehaviour
{
    public Text currentText;
    public string descriptionCode;

    public string description { get; protected set; }

    public bool upper;

    public void Awake()
    {
        if (!currentText)
        {
            currentText = GetComponent<Text>();
        }
    }

    public void Start()
    {
        Init();
    }

    public virtual void Init()
    {

        if (currentText == null)
        {
            currentText = gameObject.GetComponent<Text>();
        }
        description = Locale.GetDescription(descriptionCode);
        currentText.text = upper ? description.ToUpper() : description;
    }
}
