/*
 * Swaps two groups of objects with a trigger volume: entering turns _activeObjects on and
 * _inactiveObjects off, and leaving does the reverse. There is no tag or layer filter, so any
 * collider entering or leaving causes a swap.
 */
using UnityEngine;

public class LODTrigger : MonoBehaviour
{
    public GameObject[] _activeObjects;
    public GameObject[] _inactiveObjects;

    public void OnTriggerEnter(Collider other)
    {
        for (int i = 0; i < _activeObjects.Length; i++)
        {
            _activeObjects[i].SetActive(true);
        }
        
        for (int i = 0; i < _inactiveObjects.Length; i++)
        {
            _inactiveObjects[i].SetActive(false);
        }
    }
    
    public void OnTriggerExit(Collider other)
    {
        // Exit always sets the opposite of enter, whatever state the objects were in before
        // entering.
        for (int i = 0; i < _activeObjects.Length; i++)
        {
            _activeObjects[i].SetActive(false);
        }
        
        for (int i = 0; i < _inactiveObjects.Length; i++)
        {
            _inactiveObjects[i].SetActive(true);
        }
    }
}
