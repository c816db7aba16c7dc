/*
 * Each time the screen is enabled, sends an update-selected event with no event data to every
 * EventTrigger on its active children.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace AM.GameManagement.Menues
{
    public class MenuScreen : MonoBehaviour
    {
        private void OnEnable()
        {
            EventTrigger[] eventTriggers = GetComponentsInChildren<EventTrigger>();

            for (int i = 0; i < eventTriggers.Length; i++)
            {
                eventTriggers[i].OnUpdateSelected(null);
            }
        }
    }
}
