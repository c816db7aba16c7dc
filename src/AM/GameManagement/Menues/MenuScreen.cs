using UnityEngine;
using UnityEngine.EventSystems;


namespace AM.GameManagement.Menues
{
    public class MenuScreen : MonoBehaviour
    {
        /// <summary>
        /// Each child EventTrigger gets OnUpdateSelected with null data whenever the screen becomes
        /// active.
        /// </summary>
        private void OnEnable()
        {
            EventTrigger[] _eventTriggers = GetComponentsInChildren<EventTrigger>();

            for (int i = 0; i < _eventTriggers.Length; i++)
            {
                _eventTriggers[i].OnUpdateSelected(null);
            }
        }
    }
}
