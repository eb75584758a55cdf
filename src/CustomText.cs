/*
 * A UI Text that picks its font from the current translation language, at Start and again on each
 * language change.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomText : Text {

    protected override void Start()
    {
        fixLng();
        base.Start();

        TextManager.OnLanguageChanged += fixLng;
    }

    protected override void OnDestroy()
    {
        TextManager.OnLanguageChanged -= fixLng;
        base.OnDestroy();
    }

    void fixLng()
    {
        // A default language is treated as English; the standard list wins over the custom list,
        // and any other language gets the default font.
        SystemLanguage lng = TextManager.translate.systemLanguage;
 
        Debug.Log("isDefaultLanguage=" + TextManager.translate.isDefaultLanguage + "  lng=" + lng);
        if (TextManager.translate.isDefaultLanguage)
            lng = SystemLanguage.English;

        font = ConfText.I.StandardsLanguages.Contains(lng) ? ConfText.I.fntStandard :
               ConfText.I.CustomLanguages.Contains(lng) ? ConfText.I.fntCustom : ConfText.I.fntDefault;
    }
}
