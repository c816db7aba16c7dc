/*
 * Moves the instance that awoke last to its _newPosition whenever TriggerFred is called on any
 * instance.
 */
using UnityEngine;

public class FredScript : MonoBehaviour
{
    [SerializeField]
    public Vector3 _newPosition;

    private static FredScript s_instance;

    public void Awake ()
    {
        s_instance = this;
    }

    public void TriggerFred ()
    {
        s_instance.OnTriggerFred();
    }

    void OnTriggerFred ()
    {
        transform.position = _newPosition;
    }
}
