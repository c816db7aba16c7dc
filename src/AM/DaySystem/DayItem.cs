/*
 * A scene object that is reset at the start of every day. The subclass hook runs first, and then
 * the object is switched to its default active state.
 */
using UnityEngine;
using AM.GameManagement;
using PixelCrushers.DialogueSystem;


namespace AM.DaySystem
{
    public class DayItem : MonoBehaviour     
    {
        /// <summary>
        /// The active state that SetDefaults applies after the subclass reset has run.
        /// </summary>
        public bool _defaultActive;


        public void SetDefaults()
        {
            DoSetDefaults();
            SetActive(_defaultActive);
        }


        protected virtual void DoSetDefaults()
        {
        }


        public virtual void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }
    }
}
