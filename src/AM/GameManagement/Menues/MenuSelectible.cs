/*
 * Lets a gamepad move a highlight up and down through menu items and click them by replaying
 * pointer events on each item's EventTrigger. Every instance shares s_all, and on enable each one
 * picks its neighbors from the active items sorted by height. The item marked as screen default
 * enters or leaves the highlight when GlobalInput switches mode. The highlighted item polls
 * GlobalInput's menu flags in a coroutine and hands the highlight to a neighbor on up or down.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using AM.GameManagement.InputManagement;


namespace AM.GameManagement.Menues
{
    [RequireComponent(typeof(EventTrigger))]
    public class MenuSelectible : MonoBehaviour
    {
        /// <summary>
        /// Filled from the first instance's root and shared by all instances after that,
        /// including inactive ones. An entry it does not hold, as in a reloaded or newly loaded
        /// scene, fills it again from its own root.
        /// </summary>
        private static MenuSelectible[] s_all;
        /// <summary>
        /// Unscaled time before which no item accepts another menu input. It is shared, so the
        /// cooldown carries across the handoff to a neighbor.
        /// </summary>
        private static float s_nextInputTime;
        /// <summary>
        /// Seconds between accepted menu inputs.
        /// </summary>
        private static float DELAY_TIME = 0.2f;

        public EventTrigger _eventTrigger;
        [Space]
        public bool _isScreenDefault;

        /// <summary>
        /// Neighbors set by FetchList when this item is enabled; null at the top or bottom of the
        /// list.
        /// </summary>
        private MenuSelectible m_upSelectible;
        private MenuSelectible m_downSelectible;

    
        void Awake()
        {
            // When none was assigned, falls back to the EventTrigger that RequireComponent keeps
            // on this object.
            if (!_eventTrigger)
            {
                _eventTrigger = GetComponent<EventTrigger>();
            }

            if (s_all == null || !s_all.Contains(this))
            {
                s_all = transform.root.GetComponentsInChildren<MenuSelectible>(true);
            }
        }

        private void OnEnable()
        {
            // Only the default item listens, so a mode switch highlights one item per screen;
            // OnDisable removes the handler under the same check.
            if (_isScreenDefault)
            {
                GlobalInput.onControlSwitch += OnControlSwitch;
            }

            FetchList();
        }

        private void OnDisable()
        {
            if (_isScreenDefault)
            {
                GlobalInput.onControlSwitch -= OnControlSwitch;
            }
        }


        void OnControlSwitch()
        {
            if (GlobalInput.settingUsingGamepad)
            {
                Enter();
            }
            else
            {
                Exit();
            }
        }


        /// <summary>
        /// Passing null event data fires the trigger's PointerEnter entries; the polling loop
        /// started next keeps the highlight reacting to input.
        /// </summary>
        public void Enter()
        {
            _eventTrigger.OnPointerEnter(null);
            StartCoroutine(HighlightedUpdate());
        }

        void Exit()
        {
            // Stops the polling loop, so this item no longer reacts to menu input.
            StopAllCoroutines();
            _eventTrigger.OnPointerExit(null);
        }


        void Interact()
        {
            _eventTrigger.OnPointerClick(null);
        }


        /// <summary>
        /// Runs every frame on unscaled time, so it works while the game is paused. When several
        /// flags are set in one frame, up wins over down and down wins over confirm.
        /// </summary>
        IEnumerator HighlightedUpdate()
        {
            while (true)
            {
                if (Time.unscaledTime > s_nextInputTime)
                {
                    if (m_upSelectible != null && GlobalInput.menuUp)
                    {
                        s_nextInputTime = Time.unscaledTime + DELAY_TIME;
                        
                        // Exit comes before Enter, so the old item stops reading input and the
                        // neighbor starts its own loop.
                        Exit();
                        m_upSelectible.Enter();
                    }
                    else if (m_downSelectible != null && GlobalInput.menuDown)
                    {
                        s_nextInputTime = Time.unscaledTime + DELAY_TIME;
                        
                        Exit();
                        m_downSelectible.Enter();
                    }
                    else if (GlobalInput.menuConfirm)
                    {
                        s_nextInputTime = Time.unscaledTime + DELAY_TIME;

                        Interact();
                    }
                }
                yield return null;
            }
        }


        /// <summary>
        /// Orders the active items by local y, highest first, and takes this item's list neighbors.
        /// Example: with items at y 100, 0 and -100, the middle one gets the 100 item as up and the
        /// -100 item as down, and the 100 item gets no up neighbor.
        /// </summary>
        void FetchList()
        {
            List<MenuSelectible> menues = s_all.Where(s => s.gameObject.activeInHierarchy == true).OrderByDescending(s => s.transform.localPosition.y).ToList();
            int i = menues.IndexOf(this);

            if (i >= 1)
            {
                m_upSelectible = menues[i - 1];
            }
            else
            {
                m_upSelectible = null;
            }

            if (i < menues.Count - 1)
            {
                m_downSelectible = menues[i + 1];
            }
            else
            {
                m_downSelectible = null;
            }
        }
    }
}
