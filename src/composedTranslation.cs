/*
 * Translates the label like its base class, then replaces toReplace (by default %1$s) with the
 * composant translated string and logs the result.
 */
using UnityEngine;
using System;

public class composedTranslation : TextTranslation
{
    [default_translation_key("app_name")]
    public TranslatedString composant;

    public string toReplace = "%1$s";

    public override void translate()
    {
        Debug.Log("overrided translate !"+ ApplyMode(mode, TextManager.translate[key]).Replace(toReplace, composant.str));
        lbl.text = ApplyMode(mode, TextManager.translate[key]).Replace(toReplace, composant.str);
    }
}
