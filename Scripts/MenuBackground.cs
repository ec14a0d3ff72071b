/*
 * Chooses the menu background texture for the current property and screen shape. The first
 * PropertyBG entry whose property matches is used, or the first entry if none match. The wide or
 * narrow texture is then loaded from Backgrounds in Resources, and the stretcher's relative width
 * is set to match.
 */
using UnityEngine;

[System.Serializable]
public class PropertyBG
{
    public FigureInfo.UniverseType Property;
    public string Wide;
    public string Narrow;
}

public class MenuBackground : MonoBehaviour
{
    const string BACKGROUNDS = "Backgrounds/";

    public PropertyBG[] m_properties;

	// Use this for initialization
	void Start()
    {
        UITexture texture = GetComponent<UITexture>();
        UIStretch stretcher = GetComponent<UIStretch>();
        PropertyBG properties = null;

        foreach (PropertyBG props in m_properties)
        {
            if (props.Property == Utils.CurrentProperty)
            {
                properties = props;
                break;
            }
        }
        if (properties == null)
        {
            // Requires m_properties to have at least one entry.
            properties = m_properties[0]; //default to first entry
        }

        // Any ratio above 4/3 counts as wide. For example, 1.6 exceeds 1.333, so that screen gets
        // the wide image and a relative width of 16/9.
        if (Utils.ScreenRatio() > 4.0f/3.0f)
        {
            Debug.Log("Background using wide");
            texture.mainTexture = Resources.Load(BACKGROUNDS + properties.Wide) as Texture;
            stretcher.relativeSize.x = 16.0f / 9.0f;
        }
        else
        {
            Debug.Log("Background using narrow");
            texture.mainTexture = Resources.Load(BACKGROUNDS + properties.Narrow) as Texture;
            stretcher.relativeSize.x = 4.0f / 3.0f;
        }
	}
}
