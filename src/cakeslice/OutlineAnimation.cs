/*
 * Pulses the alpha of OutlineEffect's lineColor0 on this object between 0 and 1 at one unit per
 * second, pushing the new value into the effect's materials each frame.
 */
using UnityEngine;

namespace cakeslice
{
    public class OutlineAnimation : MonoBehaviour
    {
        bool pingPong = false;

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

            Color color = GetComponent<OutlineEffect>().lineColor0;

            if (pingPong)
            {
                color.a += Time.deltaTime;
                if (color.a >= 1)
                    pingPong = false;

            }
            else
            {
                color.a -= Time.deltaTime;
                if (color.a <= 0)
                    pingPong = true;
            }

            // The clamp removes this frame's overshoot past 0 or 1.
            color.a = Mathf.Clamp01(color.a);

            GetComponent<OutlineEffect>().lineColor0 = color;

            GetComponent<OutlineEffect>().UpdateMaterialsPublicProperties();

        }
    }
}
