/*
 * Lets the player view a map by moving the camera over it. Interact freezes the motor, saves the
 * camera pose and eases it to one of two viewpoints, chosen by which side of the map on z the
 * player stands. When it arrives, it shows a panel whose "View Map" option calls StartSelection.
 * StartSelection picks a starting MapItem from DayManager.currentDay and that side, and moves the
 * camera onto it. WASD then follows the item's neighbour links, one camera move at a time. Cancel
 * returns to the panel, and closing the panel calls Exit, which whites out, restores the saved
 * pose and unfreezes the motor.
 */
using System.Collections;
using UnityEngine;
using AM.Audio;
using AM.Character;
using AM.DaySystem;
using AM.GameManagement;
using InputManagement = AM.GameManagement.InputManagement;
using AM.UI;

namespace AM.Interactives
{
    public class InteractiveMap : Interactive_OneState, iInteractive
    {
        [Header("LookAt")]
        public Transform _cameraTarget;
        /// <summary>
        /// Used instead of _cameraTarget when the player stands at lower z than the map.
        /// </summary>
        public Transform _cameraTargetReverse;
        public float _lookAtTime;
        private Vector3 m_targetPosition;
        private Quaternion m_targetRotation;
        /// <summary>
        /// Saved in LookAt before the camera moves and written back in Exit.
        /// </summary>
        private Vector3 m_cameraStartingPosition;
        private Quaternion m_cameraStartingRotation;

        [Header("Map")]
        public MapItem _defaultItem;
        public MapItem _defaultItemReverse;
        public MapItem _a2MapDefault;
        public MapItem _a2MapDefaultReverse;
        public MapItem _a3MapDefault;
        public MapItem _a3MapDefaultReverse;
        public MapItem _a4MapDefault;
        public MapItem _a4MapDefaultReverse;
	    public MapItem _a5MapDefault;
	    public MapItem _a5MapDefaultReverse;
        /// <summary>
        /// The item the camera is resting on; its four links define where each key can move.
        /// </summary>
        private MapItem m_currentitem;
        /// <summary>
        /// Seconds per camera move between items.
        /// </summary>
        [Space] public float _moveTime = 0.125f;
        [Space] public GameObject _a2Display;
        public GameObject _a3Display;
        public GameObject _a5Display;

        /// <summary>
        /// Shapes progress in ChangeSelection; whatever its last value, the closing DoMove at 1
        /// lands on the end pose.
        /// </summary>
        public AnimationCurve _moveAnim;
        /// <summary>
        /// Set while a camera move runs; SelectionUpdate ignores keys until ChangeSelection clears
        /// it.
        /// </summary>
        private bool m_onAnimation;
        /// <summary>
        /// True from StartSelection until cancel, and the only thing that lets Update read keys.
        /// </summary>
        private bool m_onSelection;

        private InteractionPanelProxy m_panelProxy = new InteractionPanelProxy();

        private enum SelectionDirection
        {
            up,
            down,
            left,
            right
        }

        [Space] public InteractiveItem _interactiveItem;

        public override void Interact()
        {
            PrimePanel();

            LookAt();
        }

        /// <summary>
        /// Activates one display object per day string; it never deactivates any, and days 4.x
        /// switch on _a3Display.
        /// </summary>
        public void Refresh()
        {
            switch (DayManager.currentDay)
            {
                case "2.1":
                case "2.2":
                case "2.3":
                case "2.4":
                    _a2Display.SetActive(true);
                    break;
                
                case "3.1":
                case "3.2":
                case "3.3":
                case "3.4":
                case "3.5":
                    _a3Display.SetActive(true);
                    break;
                
                case "4.1":
                case "4.2":
                case "4.3":
                    _a3Display.SetActive(true);
                    break;
                
                case "5.1":
                case "5.2":
                    _a5Display.SetActive(true);
                    break;
            }
        }

        private void LookAt()
        {
            // The motor stays frozen for the whole interaction; in this class only Exit unfreezes
            // it.
            PlayerProxy.motor.freeze = true;
            m_cameraStartingPosition = PlayerProxy.camera.transform.position;
            m_cameraStartingRotation = PlayerProxy.camera.transform.rotation;

            StartCoroutine(OnLookAt());
        }

        private IEnumerator OnLookAt()
        {
            float t = 0f;
            // Progress spans _lookAtTime seconds; the loop ends on a value below 1, so the call
            // after it lands exactly on the target.
            while (t < 1f)
            {
                DoLookAt(t);
                yield return null;
                t += Time.deltaTime / _lookAtTime;
            }

            DoLookAt(1f);

            // The panel appears only once the camera has arrived.
            m_panelProxy.Show();
        }

        private void DoLookAt(float t)
        {
            // The same z test is used in StartSelection, so the first map move starts from the
            // viewpoint this chose.
            bool playerInFront = PlayerProxy.motor.transform.position.z < transform.position.z;

            Transform target = playerInFront ? _cameraTargetReverse : _cameraTarget;

            // SmoothStep eases the move in and out while keeping 0 and 1 fixed.
            t = Mathf.SmoothStep(0f, 1f, t);
            PlayerProxy.camera.transform.position = Vector3.Lerp(m_cameraStartingPosition, target.position, t);
            PlayerProxy.camera.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, target.rotation, t);
        }

        private void StartSelection()
        {
            m_onSelection = true;

            bool playerInFront = PlayerProxy.motor.transform.position.z < transform.position.z;
            switch (DayManager.currentDay)
            {
                // Day 2.1 is not listed here, so it starts from the default item.
                case "2.2":
                case "2.3":
                case "2.4":
                    m_currentitem = playerInFront ? _a2MapDefaultReverse : _a2MapDefault;
                    break;
                
                case "3.1":
                case "3.2":
                case "3.3":
                case "3.4":
                case "3.5":
                    m_currentitem = playerInFront ? _a3MapDefaultReverse : _a3MapDefault;
                    break;
                
                case "4.1":
                case "4.2":
                case "4.3":
                    m_currentitem = playerInFront ? _a4MapDefaultReverse : _a4MapDefault;
                    break;
                
                case "5.1":
                case "5.2":
                    m_currentitem = playerInFront ? _a5MapDefaultReverse : _a5MapDefault;
                    break;
                
                default:
                    m_currentitem = playerInFront ? _defaultItemReverse : _defaultItem;
                    break;
            }

            MessagePanel.ShowMessage(m_currentitem._name, true);
            // Starts the move from the side the camera looked from; input waits until it ends.
            m_onAnimation = true;
            StartCoroutine(ChangeSelection(playerInFront ? _cameraTargetReverse : _cameraTarget, m_currentitem._cameraTarget));
        }

        private void Update()
        {
            if (m_onSelection)
            {
                SelectionUpdate();
            }
        }

        private void SelectionUpdate()
        {
            // Keys pressed during a move are dropped, not queued.
            if (m_onAnimation)
            {
                return;
            }

            // Up
            if (Input.GetKeyDown(KeyCode.W))
            {
                DoSelection(SelectionDirection.up);
            }
            else if (Input.GetKeyDown(KeyCode.S))
            {
                DoSelection(SelectionDirection.down);
            }
            else if (Input.GetKeyDown(KeyCode.A))
            {
                DoSelection(SelectionDirection.left);
            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                DoSelection(SelectionDirection.right);
            }
            else if (InputManagement.GlobalInput.cancelDown)
            {
                // Cancel leaves the camera on the current item and only reopens the panel; the
                // camera pose is restored later in Exit.
                MixingArrows.HideArrows();

                m_onSelection = false;

                MessagePanel.Exit();
                m_panelProxy.Show();
            }
        }

        private void ShowArrows()
        {
            MixingArrows.ShowArrows(m_currentitem._up, m_currentitem._down, m_currentitem._left, m_currentitem._right);
        }

        /// <summary>
        /// A direction with no linked item does nothing: no arrow feedback and no move.
        /// </summary>
        private void DoSelection(SelectionDirection selectionDirection)
        {
            MapItem mapItem = null;

            switch (selectionDirection)
            {
                case SelectionDirection.up:
                    if (m_currentitem._up != null)
                    {
                        MixingArrows.Up();
                        mapItem = m_currentitem._up;
                    }

                    break;

                case SelectionDirection.down:
                    if (m_currentitem._down != null)
                    {
                        MixingArrows.Down();
                        mapItem = m_currentitem._down;
                    }

                    break;

                case SelectionDirection.left:
                    if (m_currentitem._left != null)
                    {
                        MixingArrows.Left();
                        mapItem = m_currentitem._left;
                    }

                    break;

                case SelectionDirection.right:
                    if (m_currentitem._right != null)
                    {
                        MixingArrows.Right();
                        mapItem = m_currentitem._right;
                    }

                    break;
            }

            if (mapItem != null)
            {
                m_onAnimation = true;
                // The old name is cleared now; ChangeSelection shows the new one after arriving.
                MessagePanel.Exit();
                StartCoroutine(ChangeSelection(m_currentitem._cameraTarget, mapItem._cameraTarget, mapItem));
            }
        }

        /// <summary>
        /// When itemChange is null, as in the first move from StartSelection, m_currentitem is kept
        /// and only the arrows are refreshed at the end.
        /// </summary>
        private IEnumerator ChangeSelection(Transform oldItem, Transform newItem, MapItem itemChange = null)
        {
            Stings.Play(Sting.MapMove);
            
            float t = 0f;
            while (t < 1f)
            {
                // The curve is evaluated on raw progress, so its shape sets the easing.
                float t2 = _moveAnim.Evaluate(t);
                DoMove(oldItem, newItem, t2);
                yield return null;
                t += Time.deltaTime / _moveTime;
            }

            DoMove(oldItem, newItem, 1f);

            m_onAnimation = false;

            if (itemChange != null)
            {
                // The current item changes only after the move, so arrows and name match where the
                // camera stopped.
                m_currentitem = itemChange;
                MessagePanel.ShowMessage(m_currentitem._name, true);
            }

            ShowArrows();
        }

        private void DoMove(Transform oldItem, Transform newItem, float t)
        {
            PlayerProxy.camera.transform.position = Vector3.Lerp(oldItem.position, newItem.position, t);
            PlayerProxy.camera.transform.rotation = Quaternion.Slerp(oldItem.rotation, newItem.rotation, t);
        }

        /// <summary>
        /// Whiteout starts its overlay at full weight and fades it over 0.25 s, so the snap back to
        /// the saved pose happens under it.
        /// </summary>
        private void Exit()
        {
            PlayerProxy.cameraProxy.Whiteout();
            
            PlayerProxy.camera.transform.position = m_cameraStartingPosition;
            PlayerProxy.camera.transform.rotation = m_cameraStartingRotation;
            PlayerProxy.motor.freeze = false;
            
            ApplyControls();
            
            Activate();
            m_interactive.EndInteract();
        }

        /// <summary>
        /// Exposes this component through iInteractive.
        /// </summary>
        public MonoBehaviour monoBehaviour
        {
            get { return this; }
        }

        public InteractiveItem interactiveItem
        {
            get { return _interactiveItem; }
        }

        /// <summary>
        /// Registers this as the panel's owner with one option; the panel is shown later, by
        /// OnLookAt.
        /// </summary>
        private void PrimePanel()
        {
            m_panelProxy.Prime(this, new InteractionOption("View Map", StartSelection));
        }

        public void OnPanelIdle()
        {
        }

        /// <summary>
        /// Closing the panel is what ends the interaction and restores the camera.
        /// </summary>
        public void OnPanelClose()
        {
            Exit();
        }
    }
}
