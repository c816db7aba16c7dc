/*
 * Base class for one in-game day. Its public calls forward to protected virtual hooks that a
 * subclass overrides, and the default hooks do nothing.
 */
using UnityEngine;
using AM.GameManagement;
using PixelCrushers.DialogueSystem;

namespace AM.DaySystem
{
    public class Day : MonoBehaviour
    {
        public string dayID;
        public Transform _playerSpawn;


        public void InitializeDay()
        {
            DoInitializeDay();
        }


        public void StartDay()
        {
            DoStartDay();
        }


        public Day NextDay()
        {
            return DoNextDay();
        }


        public virtual void CloseDay()
        {

        }


        protected virtual void DoInitializeDay()
        {
        }


        protected virtual void DoStartDay()
        {
        }


        /// <summary>
        /// Returning null means there is no following day. DayManager then logs an error and keeps
        /// the current day.
        /// </summary>
        protected virtual Day DoNextDay()
        {
            return null;
        }
    }
}
