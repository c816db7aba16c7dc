/*
 * On each M key press, swaps target into slot index of this object's renderer materials, writing
 * the whole array back to apply it.
 */
using UnityEngine;

namespace cakeslice
{
    public class MaterialSwitcher : MonoBehaviour
    {
        public Material target;
        public int index;

        public void Update()
        {

            if (Input.GetKeyDown(KeyCode.M))
            {
                Material[] materials = GetComponent<Renderer>().materials;
                materials[index] = target;
                GetComponent<Renderer>().materials = materials;

            }

        }
    }
}
