using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stretches underlineText over this Text, 8 units lower, and fills it with enough underscores to
/// match the text's width.
/// </summary>
public class TextUnderLine : MonoBehaviour
{
    [SerializeField] Text originText;
    [SerializeField] Text underlineText;  
    void Awake()
    {
        // This replaces any serialized originText with the Text on this object.
        originText = GetComponent<Text>();
    }
    void Start()
    {      
        CreateLink();
    }

    public void CreateLink()
    {
        if (originText == null)
        {
            return;
        }
    
        //Prepare the underline Text by configuring its RectTransform. The text appearance is set
        //  via the Inspector
        RectTransform underlineTransform = underlineText.rectTransform;
        underlineTransform.anchoredPosition3D = Vector3.zero;
        underlineTransform.offsetMax = Vector2.zero;
        underlineTransform.offsetMin = Vector2.zero;
        underlineTransform.anchorMax = Vector2.one;
        underlineTransform.anchorMin = Vector2.zero;
        underlineTransform.localPosition = new Vector3(0, -8, 0);

        //Set the underline text to use underscores
        //This method can be refined to ignore trailing spaces in the origin text, which would
        //  allow for neater alignment in some cases; however, it can also result in overshoot
        underlineText.text = "_";

        //Count the number of underscores needed to fill the width of the origin text
        float underlineWidth = underlineText.preferredWidth;
        float textWidth = originText.preferredWidth;
        // For example, a width of 100 with 7-wide underscores rounds to 14. The loop starts at 1
        // because one underscore is already set, so a count of 0 or 1 still leaves one.
        int numberOfUnderscoresRequired = (int)(Mathf.Round(textWidth / underlineWidth));
        for (int i = 1; i < numberOfUnderscoresRequired; i++)
        {
            underlineText.text += "_";
        }
    }
}
