/*
 * Stages a two-character scene: DoFlit activates both animators, snaps each one to its anchor's
 * position and rotation, then fires one shared trigger on both. Init must run first for midPoint
 * to hold the average of the two anchor positions.
 */
using UnityEngine;

namespace AM.Bespoke
{
    public class FlitGroup : MonoBehaviour
    {
        // Bespoke fliting scenes process
        // Bunk or Sylvia flit into a new area, where they meet the other character
        public FlitAnimation _flitAnimation;
        public Transform _bunkPoint;
        public Transform _sylviaPoint;

        public Vector3 midPoint { get; set; }

        internal void Init()
        {
            midPoint = ((_bunkPoint.position + _sylviaPoint.position) / 2f);
        }

        internal void DoFlit(Animator bunk, Animator sylvia)
        {
            bunk.gameObject.SetActive(true);
            sylvia.gameObject.SetActive(true);
            string animatorType = AnimatorLookup();

            bunk.transform.SetPositionAndRotation(_bunkPoint.position, _bunkPoint.rotation);
            sylvia.transform.SetPositionAndRotation(_sylviaPoint.position, _sylviaPoint.rotation);
            bunk.SetTrigger(animatorType);
            sylvia.SetTrigger(animatorType);
        }

        /// <summary>
        /// Every _flitAnimation value falls through to the default case, so both animators always
        /// receive the "Default" trigger.
        /// </summary>
        private string AnimatorLookup()
        {
            switch (_flitAnimation)
            {
                default:
                    return "Default";
            }
        }

    }
}
