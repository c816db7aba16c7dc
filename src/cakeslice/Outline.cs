/*
 * Marks a renderer for outlining. Enabling registers it with the OutlineEffect on every camera
 * that has one, disabling unregisters it, and color and eraseRenderer are per-object settings.
 */
using System.Linq;
using UnityEngine;

namespace cakeslice
{
    [RequireComponent(typeof(Renderer))]
    [ExecuteInEditMode()]
    public class Outline : MonoBehaviour
    {
        public Renderer Renderer { get; private set; }

        private void Awake()
        {
            this.Renderer = GetComponent<Renderer>();
        }

        private void OnEnable()
        {
            // Camera.allCameras lists only enabled cameras, so an effect on a camera enabled later
            // won't receive this outline until it is re-enabled.
            var effects = Camera.allCameras.AsEnumerable()
                .Select(c => c.GetComponent<OutlineEffect>())
                .Where(e => e != null);

            foreach (var effect in effects)
            {
                effect.AddOutline(this);
            }
        }

        private void OnDisable()
        {
            var effects = Camera.allCameras.AsEnumerable()
                .Select(c => c.GetComponent<OutlineEffect>())
                .Where(e => e != null);

            foreach (var effect in effects)
            {
                effect.RemoveOutline(this);
            }
        }

        public int color;

        public bool eraseRenderer;
    }
}
