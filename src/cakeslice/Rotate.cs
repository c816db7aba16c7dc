using UnityEngine;

namespace cakeslice
{
    public class Rotate : MonoBehaviour
    {

        float timer = 0;
        const float time = 1;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            // Turns 20 degrees per second around the object's own up axis.
            transform.Rotate(Vector3.up, Time.deltaTime * 20);

            timer -= Time.deltaTime;
            if (timer < 0)
            {
                timer = 1;
            }
        }
    }
}
