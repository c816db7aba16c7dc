using System.Collections.Generic;
using UnityEngine;

public static class Utility
{
    /// <summary>
    /// Every T in the loaded scenes, inactive objects included, prefabs and assets not. An empty
    /// list when there is none, so callers that index [0] throw and catch.
    /// </summary>
    public static List<T> FindObjectsOfTypeAll<T>() where T : Object
    {
        return new List<T>(Resources.FindObjectsOfTypeAll<T>());
    }
}
