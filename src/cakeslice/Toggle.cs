using UnityEngine;

namespace cakeslice
{
    public class Toggle : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.K))
            {
                // Toggling runs OnDisable or OnEnable, which removes this outline from every
                // camera's effect or adds it back.
                GetComponent<Outline>().enabled = !GetComponent<Outline>().enabled;
            }

        }
    }
}
