/*
 * Switches sets of behaviours on or off from Dialogue System inventory state.
 * Control_InventoryLock reads the "Is Collected" field of a single item.
 * Control_InventoryLockMultiple unlocks as soon as any listed item is collected. Locked activates
 * _lockedBehaviours and deactivates _unlockedBehaviours, and unlocked does the reverse.
 */
using PixelCrushers.DialogueSystem;

namespace AM.Interactives
{
    public class Control_InventoryLock : ControlBase
    {
        public string _keyInventoryItemVariable;

        public BehaviourBase[] _lockedBehaviours;
        public BehaviourBase[] _unlockedBehaviours;

        public override void ApplyControl()
        {
            // The lock is active while the item's "Is Collected" field reads false.
            bool lockIsActive = !DialogueLua.GetItemField(_keyInventoryItemVariable, "Is Collected").asBool;

            if (lockIsActive)
            {
                OnLocked();
            }
            else
            {
                OnUnlocked();
            }
        }

        void OnLocked()
        {
            // The unlocked loop runs second, so a behaviour listed in both arrays ends up inactive
            // when locked.
            for (int i = 0; i < _lockedBehaviours.Length; i++)
            {
                _lockedBehaviours[i].active = true;
            }

            for (int i = 0; i < _unlockedBehaviours.Length; i++)
            {
                _unlockedBehaviours[i].active = false;
            }
        }

        void OnUnlocked()
        {
            // Here the unlocked loop again runs second, so a behaviour listed in both arrays ends
            // up active.
            for (int i = 0; i < _lockedBehaviours.Length; i++)
            {
                _lockedBehaviours[i].active = false;
            }

            for (int i = 0; i < _unlockedBehaviours.Length; i++)
            {
                _unlockedBehaviours[i].active = true;
            }
        }
    }

    public class Control_InventoryLockMultiple : ControlBase
    {
        public string[] _keyInventoryItemVariables = new string[0];

        public BehaviourBase[] _lockedBehaviours;
        public BehaviourBase[] _unlockedBehaviours;

        public override void ApplyControl()
        {
            // Starts locked and unlocks on the first collected item, so an empty item list always
            // stays locked. For example, items A and B with only B collected leave the lock off.
            bool locked = true;

            for (int i = 0; i < _keyInventoryItemVariables.Length; i++)
            {
                if (DialogueLua.GetItemField(_keyInventoryItemVariables[i], "Is Collected").asBool)
                {
                    locked = false;
                    break;
                }
            }

            if (locked)
            {
                OnLocked();
            }
            else
            {
                OnUnlocked();
            }
        }

        void OnLocked()
        {
            for (int i = 0; i < _lockedBehaviours.Length; i++)
            {
                _lockedBehaviours[i].active = true;
            }

            for (int i = 0; i < _unlockedBehaviours.Length; i++)
            {
                _unlockedBehaviours[i].active = false;
            }
        }

        void OnUnlocked()
        {
            for (int i = 0; i < _lockedBehaviours.Length; i++)
            {
                _lockedBehaviours[i].active = false;
            }

            for (int i = 0; i < _unlockedBehaviours.Length; i++)
            {
                _unlockedBehaviours[i].active = true;
            }
        }
    }
}
