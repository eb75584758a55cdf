using System;

/// <summary>
/// Marks a panel field of Data that the editor can preselect; name is the panel's name when given.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class PreselectPanAttribute : Attribute {
    public readonly string name;
    public PreselectPanAttribute() { }
    public PreselectPanAttribute(string name) { this.name = name; }
}

/// <summary>
/// Marks a string field that holds an achievement id.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class achievmentAttribute : Attribute { }

/// <summary>
/// Gives the translation key a translated-string field starts with when none is set.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class default_translation_keyAttribute : Attribute {
    public readonly string key;
    public default_translation_keyAttribute(string key) { this.key = key; }
}
