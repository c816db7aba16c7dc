using UnityEngine;

/// <summary>
/// Inspector only: the editor lists the enum field's values alphabetically. Nothing at runtime.
/// </summary>
public class AlphabeticalEnumAttribute : PropertyAttribute
{
}
