/*
 * Exposes a CollectLog method whose body is empty, so calling it does nothing.
 */
using UnityEngine;

#pragma warning disable 0649

public class CollectibleExample : MonoBehaviour
{
    public void CollectLog()
    {
        
    }
}
