/*
 * Runs a bar-mixing minigame: the player picks a glass, then a liquor, then a flavour unless the
 * liquor was whiskey, and then picks up, views and collects the finished drink. Interact primes a
 * one-option panel and eases the camera to the bar; choosing the option calls BeginMixing, after
 * which Update polls W/A/S/D to move between linked MixingIngredient bottles and the interact
 * input to pick one. Coroutines drive the eased camera turns and bottle lifts, and m_onAnimation
 * blocks selection and picking while they run. Each pick is appended to m_selection, which chooses
 * the drink model shown after each stage and decides the day's outcome in Complete, which then
 * calls Exit to restore the camera and controls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using AM.UI;
using FMODUnity;
using AM.GameManagement.InputManagement;

namespace AM.Interactives
{
    [DisallowMultipleComponent]
    public class Interactive_Drinkmixing : Interactive_OneState, iInteractive
    {
        /// <summary>
        /// Values a bottle can stand for; each pick appends its MixingIngredient._selection to
        /// m_selection, and drink references and result checks test membership in that list.
        /// </summary>
        public enum Ingredient
        {
            Glass1,
            Glass2,
            Glass3,
            Glass4,
            Blue,
            Clear,
            Green,
            Orange,
            Yellow,
            DrinkC,
            DrinkY,
            DrinkB,
            Whiskey,
        }

        /// <summary>
        /// Picks of the current session in pick order, one per completed stage, so two entries
        /// after a whiskey run and three otherwise; cleared in Interact.
        /// </summary>
        private List<Ingredient> m_selection = new List<Ingredient>();

        /// <summary>
        /// Links a set of picks to a drink model; EnableFromReference activates the gameObject of
        /// the first reference whose ingredients all appear in m_selection.
        /// </summary>
        [System.Serializable]
        public class SelectionReference
        {
            public Ingredient[] ingredients;
            public GameObject gameObject;
        }

        /// <summary>
        /// Play order is Glass, Liquor, Flavour as set in DonePour, not the declaration order here.
        /// </summary>
        private enum SelectionStage
        {
            Glass,
            Flavour,
            Liquor
        }

        private enum SelectionDirection
        {
            up,
            down,
            left,
            right
        }

        [Header("Look At")]
        public Transform _cameraStart;
        public Transform _cameraTarget;
        /// <summary>
        /// Duration scale for OnLookAt; its t advances by deltaTime divided by this value.
        /// </summary>
        public float _lookAtTime = 0.25f;
        public float _interactAnimationTime;
        /// <summary>
        /// Sampled over _interactAnimationTime seconds; its value is the height in world units
        /// added to the picked bottle's rest position.
        /// </summary>
        public AnimationCurve _interactAnimation;

        [Space]
        public AnimationCurve _bottleSelectAnim;
        public AnimationCurve _bottleDeselectAnim;

        [Header("Extra camera behaviours")]
        public AnimationCurve _cameraSelectionCurve;

        /// <summary>
        /// One camera anchor per stage: MoveMixingCamera moves the camera to its position on a
        /// stage's first view and uses its up axis when aiming at bottles.
        /// </summary>
        public Transform _glassCameraTarget;
        public Transform _flavourCameraTarget;
        public Transform _liquorCameraTarget;

        [Header("Mixing Overheads")]
        public float _lookAtIngredientTime = 0.25f;

        [Header("Glass:")]
        public List<MixingIngredient> _glassIngredients;
        /// <summary>
        /// Bottle selected when a stage starts; navigation within the stage then follows the
        /// neighbour links set on each MixingIngredient.
        /// </summary>
        public MixingIngredient _defaultGlass;

        public string _glassSelectMessage = "Selected a glass...";

        [Header("Flavour")]
        public List<MixingIngredient> _flavourIngredients;
        public MixingIngredient _defaultFlavour;
        public List<SelectionReference> _flavourReferences;
        public string _flavourSelectMessage = "Selected a mixer...";

        [Header("Liquor")]
        public List<MixingIngredient> _liquorIngredients;
        public MixingIngredient _defaultLiquor;
        /// <summary>
        /// Shown instead of _liquorSelectMessage when whiskey ends the run before the flavour
        /// stage.
        /// </summary>
        public string _whiskeySelectMessage = "Whiskey";
        public string _liquorSelectMessage = "Selected a liquor...";

        [Space]
        public Animator _activeAnimator;
        public Transform _activeCamera;

        [Space]
        public bool _isAct3D2;
        public DaySystem.DayA3D2 _A3D2;

        [Space]
        public bool _isAct3D5;
        public bool _isBetty;
        public bool _isBunk;
        public bool _isSylvia;
        public DaySystem.DayA3D5 _A3D5;
        const string BUNK_ACTIVE_QUEST = "A3/D5/BunkMixActive";
        /// <summary>
        /// The result quest names are read and written by A3D5Results.
        /// </summary>
        const string BUNK_RESULT_QUEST = "A3/D5/BunkMixResults";

        const string BETTY_ACTIVE_QUEST = "A3/D5/BettyMixActive";
        const string BETTY_RESULT_QUEST = "A3/D5/BettyMixResults";

        const string SYLVIA_ACTIVE_QUEST = "A3/D5/SylviaMixActive";
        const string SYLVIA_RESULT_QUEST = "A3/D5/SylviaMixResults";

        /// <summary>
        /// Camera pose captured in LookAtMixing and restored in Exit.
        /// </summary>
        private Vector3 m_cameraStartingPosition;
        private Quaternion m_cameraStartingRotation;

        private SelectionStage m_currentStage;

        /// <summary>
        /// Set by StartMixing for the current stage; m_currentIngredient is the bottle now selected
        /// and is null after Complete.
        /// </summary>
        private List<MixingIngredient> m_activeIngredients;
        private MixingIngredient m_currentIngredient;

        /// <summary>
        /// m_onAnimation pauses selection and picking while a coroutine moves the camera or a
        /// bottle; m_onInteraction turns on Update's polling once BeginMixing runs.
        /// </summary>
        private bool m_onAnimation;
        private bool m_onInteraction;

        /// <summary>
        /// Rest position of the bottle that is currently raised, so the next move can lower it back
        /// exactly.
        /// </summary>
        private Vector3 m_selectionOriginalPosition;

        [Header("Pickup")]
        public Transform _activeItem;
        public float _pickupTime;
        public Transform _pickupTarget;
        public AnimationCurve _pickupAnim;
        public StudioEventEmitter _pickupAudio;

        [Header("Observation")]
        public Vector3 _observeRotation;

        [Header("Collect")]
        public float _collectTime;
        /// <summary>
        /// Offset from the camera where the collected drink ends its flight.
        /// </summary>
        public Vector3 _collectOffset = new Vector3(0f, -0.25f, 0f);
        public string _collectMessage = "Collected Item";
        public StudioEventEmitter _collectAudio;

        [Header("Events")]
        public UnityEvent _collectEvent;

        private Vector3 m_startingPosition;
        private Quaternion m_startingRotation;

        /// <summary>
        /// Pickup end pose, copied from _pickupTarget when Pickup starts.
        /// </summary>
        private Vector3 m_targetPosition;
        private Quaternion m_targetRotation;

        [Space]
        public InteractiveItem _interactiveItem;

        /// <summary>
        /// Holds the "Mix a drink" option primed in PrimePanel.
        /// </summary>
        private InteractionPanelProxy m_panelProxy = new InteractionPanelProxy();

        /// <summary>
        /// Starts a fresh session: the panel is primed before the camera moves, earlier picks and
        /// drink models are cleared, and the stage is reset so BeginMixing opens at the glass
        /// shelf.
        /// </summary>
        public override void Interact()
        {
            PrimePanel();
            m_selection.Clear();
            m_currentStage = SelectionStage.Glass;
            HideActiveDrink();
            LookAtMixing();
            AM.Audio.Stings.Play(Audio.Sting.A3D2MixingBegin);
        }

        private void LookAtMixing()
        {
            // Freezes the player and saves the camera and drink poses so Exit can put them back
            // exactly.
            PlayerProxy.motor.freeze = true;

            m_cameraStartingPosition = PlayerProxy.camera.transform.position;
            m_cameraStartingRotation = PlayerProxy.camera.transform.rotation;
            m_startingPosition = _activeItem.position;
            m_startingRotation = _activeItem.rotation;

            StartCoroutine(OnLookAt());
        }

        /// <summary>
        /// The loop stops once t reaches 0.25, so only part of the eased path is animated before
        /// DoLookAt(1f) puts the camera exactly on _cameraTarget; the panel appears only after
        /// that.
        /// </summary>
        private System.Collections.IEnumerator OnLookAt()
        {
            PlayerProxy.cameraProxy.Whiteout();
            for (float t = 0f; t < 0.25f; t += Time.deltaTime / _lookAtTime)
            {
                DoLookAt(t);

                yield return null;
            }
            DoLookAt(1f);

            m_panelProxy.Show();
        }

        /// <summary>
        /// Panel option callback: turns on polling, keeps input blocked, loads the glass stage and
        /// flies the camera to its default bottle; MoveMixingCamera clears m_onAnimation when it
        /// finishes.
        /// </summary>
        private void BeginMixing()
        {
            m_onInteraction = true;
            m_onAnimation = true;
            StartMixing();
            PlayerProxy.cameraProxy.Whiteout();
            StartCoroutine(MoveMixingCamera(_cameraTarget, m_currentIngredient.transform, null, m_currentIngredient, true));
        }

        /// <summary>
        /// SmoothStep makes the move start and end slowly: t of 0.25 becomes 0.15625, while 0.5
        /// stays 0.5.
        /// </summary>
        private void DoLookAt(float t)
        {
            PlayerProxy.cameraProxy.Whiteout();
            t = Mathf.SmoothStep(0f, 1f, t);
            PlayerProxy.camera.transform.position = Vector3.Lerp(_cameraStart.transform.position, _cameraTarget.transform.position, t);
            PlayerProxy.camera.transform.rotation = Quaternion.Slerp(_cameraStart.transform.rotation, _cameraTarget.transform.rotation, t);
        }

        /// <summary>
        /// Loads the stage's default bottle and list; DonePour calls it before LookAtActive so the
        /// later MoveMixingCamera aims at the new stage's bottle.
        /// </summary>
        private void StartMixing()
        {
            switch (m_currentStage)
            {
                case SelectionStage.Glass:
                    StartGlass();
                    break;
                case SelectionStage.Liquor:
                    StartLiquor();
                    break;
                case SelectionStage.Flavour:
                    StartFlavour();
                    break;
            }

            ShowIngredients();
        }

        private void StartGlass()
        {
            m_currentIngredient = _defaultGlass;
            m_activeIngredients = _glassIngredients;
        }

        private void StartFlavour()
        {
            m_currentIngredient = _defaultFlavour;
            m_activeIngredients = _flavourIngredients;
        }

        private void StartLiquor()
        {
            m_currentIngredient = _defaultLiquor;
            m_activeIngredients = _liquorIngredients;
        }

        private void ShowIngredients()
        {

        }

        private void HideIngredients()
        {

        }

        /// <summary>
        /// Input is read only while no move or pour is running, so a key press cannot start two
        /// overlapping moves.
        /// </summary>
        private void MixingUpdate()
        {
            if (!m_onAnimation)
            {
                SelectionUpdate();
                InteractUpdate();
            }
        }

        private void Update()
        {
            if (m_onInteraction)
            {
                MixingUpdate();
            }
        }

        /// <summary>
        /// W, S, A and D are checked in that order and only the first one pressed this frame acts,
        /// so two presses on one frame give a single move.
        /// </summary>
        private void SelectionUpdate()
        {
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
        }

        /// <summary>
        /// A missing neighbour makes the press do nothing. The coroutine starts before
        /// m_currentIngredient changes; Unity runs it up to its first yield at once, and it reads
        /// m_currentIngredient again only at its end, to show arrows for the new bottle.
        /// </summary>
        private void DoSelection(SelectionDirection selectionDirection)
        {
            switch (selectionDirection)
            {
                case SelectionDirection.up:
                    if (m_currentIngredient._upIngredient != null)
                    {
                        UI.MixingArrows.Up();
                        StartCoroutine(MoveMixingCamera(m_currentIngredient.transform, m_currentIngredient._upIngredient.transform, m_currentIngredient, m_currentIngredient._upIngredient, false));
                        Audio.Stings.Play(Audio.Sting.A3D2MixingSelect);
						m_currentIngredient = m_currentIngredient._upIngredient;
					}

                    break;
                case SelectionDirection.down:
                    if (m_currentIngredient._downIngredient != null)
                    {
                        UI.MixingArrows.Down();
                        StartCoroutine(MoveMixingCamera(m_currentIngredient.transform, m_currentIngredient._downIngredient.transform, m_currentIngredient, m_currentIngredient._downIngredient, false));
                        Audio.Stings.Play(Audio.Sting.A3D2MixingSelect);
						m_currentIngredient = m_currentIngredient._downIngredient;
					}
                    break;
                case SelectionDirection.left:
                    if (m_currentIngredient._leftIngredient != null)
                    {
                        UI.MixingArrows.Left();
                        StartCoroutine(MoveMixingCamera(m_currentIngredient.transform, m_currentIngredient._leftIngredient.transform, m_currentIngredient, m_currentIngredient._leftIngredient, false));
                        Audio.Stings.Play(Audio.Sting.A3D2MixingSelect);
						m_currentIngredient = m_currentIngredient._leftIngredient;
					}
                    break;
                case SelectionDirection.right:
                    if (m_currentIngredient._rightIngredient != null)
                    {
                        UI.MixingArrows.Right();
                        StartCoroutine(MoveMixingCamera(m_currentIngredient.transform, m_currentIngredient._rightIngredient.transform, m_currentIngredient, m_currentIngredient._rightIngredient, false));
                        Audio.Stings.Play(Audio.Sting.A3D2MixingSelect);
						m_currentIngredient = m_currentIngredient._rightIngredient;
					}
                    break;
            }
        }

        /// <summary>
        /// Turns the camera from one bottle to another while lowering the old bottle and lifting
        /// the new one over _lookAtIngredientTime seconds. With isInitial the camera jumps to the
        /// stage anchor and its rotation is set before the loop, and fromIngredient is null so no
        /// bottle is lowered.
        /// </summary>
        private System.Collections.IEnumerator MoveMixingCamera(Transform from, Transform to, MixingIngredient fromIngredient, MixingIngredient toIngredient, bool isInitial)
        {
            Transform cameraTarget = null;
            switch (m_currentStage)
            {
                case SelectionStage.Glass:
                    cameraTarget = _glassCameraTarget;
                    break;
                case SelectionStage.Flavour:
                    cameraTarget = _flavourCameraTarget;
                    break;
                case SelectionStage.Liquor:
                    cameraTarget = _liquorCameraTarget;
                    break;
            }

            if (isInitial)
            {
                // Only the position jumps here; the rotation comes from DoMoveMixingCamera.
                PlayerProxy.camera.transform.position = cameraTarget.transform.position;
            }

            if (toIngredient == null)
            {
                Debug.LogError("Null to ingredient!");
            }
            // Captured before the lift, so it is the new bottle's rest position, later kept in
            // m_selectionOriginalPosition.
            Vector3 nextSelectionPosition = toIngredient != null ? toIngredient.transform.position : Vector3.zero;

            // Later moves start from the rotation that looks at the previous bottle, aimed 0.1
            // below its offset point; initial moves start from the anchor's forward axis.
            Vector3 fromDirection =
                isInitial
                ? from.forward
                : from.position + fromIngredient._lookOffset + Vector3.down * 0.1f - PlayerProxy.camera.transform.position;

            Vector3 toDirection = to.position + toIngredient._lookOffset - PlayerProxy.camera.transform.position;

            Quaternion fromRotation = Quaternion.LookRotation(fromDirection, cameraTarget.up);
            Quaternion toRotation = Quaternion.LookRotation(toDirection, cameraTarget.up);

            // Set here too, so moves started from DoSelection also block input.
            m_onAnimation = true;

            if (isInitial)
            {
                // On a stage's first view the rotation is set once here, and the loop below only
                // lifts the bottle.
                DoMoveMixingCamera(fromRotation, toRotation, 1f);
            }

            for (float t = 0f; t < 1f; t += Time.deltaTime / _lookAtIngredientTime)
            {
                if (fromIngredient != null)
                {
                    DoDeselectBottle(fromIngredient.transform, m_selectionOriginalPosition, t);
                }
                if (toIngredient != null)
                {
                    DoSelectBottle(toIngredient.transform, nextSelectionPosition, t);
                }

                if (!isInitial)
                {
                    DoMoveMixingCamera(fromRotation, toRotation, t);
                }

                yield return null;
            }

            // The loop exits before t reaches 1, so these calls put both bottles exactly where
            // their curves end.
            if (fromIngredient != null)
            {
                DoDeselectBottle(fromIngredient.transform, m_selectionOriginalPosition, 1f);
            }
            if (toIngredient != null)
            {
                DoSelectBottle(toIngredient.transform, nextSelectionPosition, 1f);
            }

            if (toIngredient != null)
            {
                // Only updated when there is a new bottle, so the next move lowers this one back
                // to where it started.
                m_selectionOriginalPosition = nextSelectionPosition;
            }

            DoMoveMixingCamera(fromRotation, toRotation, 1f);

            m_onAnimation = false;

            // Arrows are shown only for directions that have a neighbour.
            UI.MixingArrows.ShowArrows(m_currentIngredient._upIngredient != null, m_currentIngredient._downIngredient != null, m_currentIngredient._leftIngredient != null, m_currentIngredient._rightIngredient != null);
        }

        private void DoMoveMixingCamera(Quaternion from, Quaternion to, float t)
        {
            t = _cameraSelectionCurve.Evaluate(t);
            PlayerProxy.camera.transform.rotation = Quaternion.Slerp(from, to, t);
        }

        /// <summary>
        /// Raises the bottle up to 0.1 units above originalPosition; DoDeselectBottle runs the same
        /// span in reverse.
        /// </summary>
        private void DoSelectBottle(Transform target, Vector3 originalPosition, float t)
        {
            t = _bottleSelectAnim.Evaluate(t);
            target.position = Vector3.Lerp(originalPosition, originalPosition + Vector3.up * 0.1f, t);
        }

        private void DoDeselectBottle(Transform target, Vector3 originalPosition, float t)
        {
            t = _bottleDeselectAnim.Evaluate(t);
            target.position = Vector3.Lerp(originalPosition + Vector3.up * 0.1f, originalPosition, t);
        }

        /// <summary>
        /// The pick is recorded before the pour animation starts, so DonePour already sees the new
        /// entry.
        /// </summary>
        private void InteractUpdate()
        {
            if (GlobalInput.interactDown)
            {
                Audio.Stings.Play(Audio.Sting.A3D2MixingPick);

                MixingArrows.HideArrows();

                MakeSelection();

                StartCoroutine(MixingAnimation());
            }
        }

        private void MakeSelection()
        {
            m_selection.Add(m_currentIngredient._selection);
        }

        /// <summary>
        /// m_onAnimation is cleared and then set again in the same frame by LookAtActive or
        /// LookAtActivePickup inside DonePour, so no input is read between stages.
        /// </summary>
        private System.Collections.IEnumerator MixingAnimation()
        {
            m_onAnimation = true;
            Vector3 from = m_selectionOriginalPosition;

            for (float t = 0f; t < 1f; t += Time.deltaTime / _interactAnimationTime)
            {
                OnMixingAnimation(from, t);

                yield return null;
            }

            OnMixingAnimation(from, 1f);

            m_onAnimation = false;

            DonePour();
        }

        private void OnMixingAnimation(Vector3 from, float t)
        {
            m_currentIngredient.transform.position = from + Vector3.up * _interactAnimation.Evaluate(t);
        }

        /// <summary>
        /// Waits one frame so the animator can enter its new state, then waits until layer 0's
        /// normalizedTime reaches 1 before running callback.
        /// </summary>
        private System.Collections.IEnumerator WaitForAnimation(Animator animator, System.Action callback)
        {
            yield return null;

            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }

            callback();
        }
        
        /// <summary>
        /// Shows the drink for the picks so far and moves on: Glass leads to Liquor, Liquor leads
        /// to Flavour unless Whiskey is in m_selection, and whiskey or a flavour pick goes to
        /// pickup.
        /// </summary>
        private void DonePour()
        {
            HideIngredients();

            UpdateActiveDrink();

            switch (m_currentStage)
            {
                case SelectionStage.Glass:
                    Audio.Stings.Play(Audio.Sting.A3D2MixingPickGlass);
                    m_currentStage = SelectionStage.Liquor;
                    StartMixing();
                    LookAtActive(_glassSelectMessage);
                    break;
                case SelectionStage.Liquor:
                    Audio.Stings.Play(Audio.Sting.A3D2MixingPickLiquor);
                    if (m_selection.Contains(Ingredient.Whiskey))
                    {
                        LookAtActivePickup(_whiskeySelectMessage);
                    }
                    else
                    {
                        m_currentStage = SelectionStage.Flavour;
                        StartMixing();
                        LookAtActive(_liquorSelectMessage);
                    }
                    break;
                case SelectionStage.Flavour:
                    Audio.Stings.Play(Audio.Sting.A3D2MixingPickMixer);
                    LookAtActivePickup(_flavourSelectMessage);
                    break;
            }
        }

        /// <summary>
        /// After the glass pick the drink object is enabled and its model set; later stages first
        /// disable all models so only the one for the new combination shows.
        /// </summary>
        private void UpdateActiveDrink()
        {
            switch (m_currentStage)
            {
                case SelectionStage.Glass:
                    _activeItem.gameObject.SetActive(true);
                    EnableFromReference();
                    break;
                case SelectionStage.Flavour:
                    DisableReferences();
                    EnableFromReference();
                    break;
                case SelectionStage.Liquor:
                    DisableReferences();
                    EnableFromReference();
                    break;
            }
        }

        private void HideActiveDrink()
        {
            DisableReferences();
        }

        /// <summary>
        /// Snaps the camera to the counter view and bounces the drink; m_onAnimation stays true
        /// until the next stage's MoveMixingCamera ends.
        /// </summary>
        private void LookAtActive(string message)
        {
            m_onAnimation = true;

            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.camera.transform.position = _activeCamera.transform.position;
            PlayerProxy.camera.transform.rotation = _activeCamera.transform.rotation;

            _activeAnimator.SetTrigger("Bounce");

            StartCoroutine(LookAtActiveWait(message));
        }

        /// <summary>
        /// Waits one frame and then half a second before showing the message, then waits for an
        /// interact press before the camera returns to the new stage's default bottle.
        /// </summary>
        private System.Collections.IEnumerator LookAtActiveWait(string message)
        {
            yield return null;

            for (float t = 0f; t < 0.5f; t += Time.deltaTime)
            {
                yield return null;
            }

            UI.MessagePanel.ShowMessage(message, true);

            while (true)
            {
                if (GlobalInput.interactDown)
                {
                    break;
                }
                yield return null;
            }

            UI.MessagePanel.Exit();

            PlayerProxy.cameraProxy.Whiteout();
            StartCoroutine(MoveMixingCamera(_cameraTarget, m_currentIngredient.transform, null, m_currentIngredient, true));
        }


        private void LookAtActivePickup(string message)
        {
            m_onAnimation = true;

            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.camera.transform.position = _activeCamera.transform.position;
            PlayerProxy.camera.transform.rotation = _activeCamera.transform.rotation;

            _activeAnimator.SetTrigger("Bounce");

            StartCoroutine(LookAtActiveWaitPickup(message));
        }

        /// <summary>
        /// The same wait as LookAtActiveWait without the leading frame, ending in Pickup instead of
        /// the next stage.
        /// </summary>
        private System.Collections.IEnumerator LookAtActiveWaitPickup(string message)
        {
            for (float t = 0f; t < 0.5f; t += Time.deltaTime)
            {
                yield return null;
            }

            UI.MessagePanel.ShowMessage(message, true);

            while (true)
            {
                if (GlobalInput.interactDown)
                {
                    break;
                }
                yield return null;
            }

            UI.MessagePanel.Exit();

            PlayerProxy.cameraProxy.Whiteout();

            Pickup();
        }

        /// <summary>
        /// Takes the drink's pose at this moment as the start of the lift and _pickupTarget as its
        /// end.
        /// </summary>
        private void Pickup()
        {
            m_startingPosition = _activeItem.position;
            m_startingRotation = _activeItem.rotation;

            m_targetPosition = _pickupTarget.position;
            m_targetRotation = _pickupTarget.rotation;

            if(_pickupAudio != null)
            {
                _pickupAudio.Play();
            }

            StartCoroutine(OnPickup());
        }

        private IEnumerator OnPickup()
        {
            for (float t = 0f; t < 1f; t += Time.deltaTime / _pickupTime)
            {
                DoPickup(t);
                yield return null;
            }
            DoPickup(1f);

            Observe();
        }

        /// <summary>
        /// Position and rotation use the same curve value, so they arrive together.
        /// </summary>
        private void DoPickup(float t)
        {
            _activeItem.transform.position = Vector3.Lerp(m_startingPosition, m_targetPosition, _pickupAnim.Evaluate(t));
            _activeItem.transform.rotation = Quaternion.Slerp(m_startingRotation, m_targetRotation, _pickupAnim.Evaluate(t));
        }

        private void Observe()
        {
            UI.MessagePanel.ShowMessage(_collectMessage, true);
            StartCoroutine(OnObserve());
        }

        /// <summary>
        /// Spins the drink each frame until an interact press, then collects it; the press is
        /// tested after the rotation, so the drink still turns on that frame.
        /// </summary>
        private IEnumerator OnObserve()
        {
            while (true)
            {
                _activeItem.transform.Rotate(_observeRotation * Time.deltaTime, Space.World);
                if (GlobalInput.interactDown)
                {
                    break;
                }
                yield return null;
            }

            UI.MessagePanel.Exit();

            Collect();
        }

        /// <summary>
        /// The collect event runs before OnCollect; if it disables this object or component,
        /// OnCollect does not start and Complete is not reached.
        /// </summary>
        private void Collect()
        {
            if(_collectAudio != null)
            {
                _collectAudio.Play();
            }

            if (_collectEvent != null)
            {
                _collectEvent.Invoke();
            }

            if (gameObject.activeInHierarchy && enabled)
            {
                StartCoroutine(OnCollect());
            }
        }

        /// <summary>
        /// Flies the drink toward the camera over _collectTime seconds, waits one more frame, then
        /// completes.
        /// </summary>
        private IEnumerator OnCollect()
        {
            Vector3 startPos = _activeItem.position;

            for (float t = 0f; t < 1f; t += Time.deltaTime / _collectTime)
            {
                DoCollect(startPos, t);

                yield return null;
            }
            
            yield return null;

            Complete();
        }

        private void DoCollect(Vector3 startPos, float t)
        {
            // The end point is read each frame, so the drink follows a moving camera; SmoothStep
            // eases the flight.
            _activeItem.position = Vector3.Lerp(startPos, PlayerProxy.camera.transform.position + _collectOffset, Mathf.SmoothStep(0f, 1f, t));
        }

        /// <summary>
        /// Ends the session and reports the result: on day 2 the cocktail is right when Green was
        /// picked, and on day 5 A3D5Results decides.
        /// </summary>
        private void Complete()
        {
            MixingArrows.Disable();

            HideActiveDrink();
            HideIngredients();

            m_interactive.EndInteract();

            Activate();

            m_currentIngredient = null;
            if (_isAct3D2)
            {
                if (m_selection.Contains(Ingredient.Green))
                {
                    _A3D2.GetRightBettyCocktail();
                }
                else
                {
                    _A3D2.GetWrongBettyCocktail();
                }
            }
            else if (_isAct3D5)
            {
                A3D5Results();
            }

            AM.Audio.Stings.Play(Audio.Sting.A3D2MixingEnd);

            // Disabling the interactive ends this use of the station; a day's Prime or Reset turns
            // it on again.
            m_interactive.enabled = false;

            Exit();
        }

        /// <summary>
        /// Also the panel's close path, so it must work before any mixing has started;
        /// m_startingPosition is set by LookAtMixing and again by Pickup.
        /// </summary>
        private void Exit()
        {
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.camera.transform.position = m_cameraStartingPosition;
            PlayerProxy.camera.transform.rotation = m_cameraStartingRotation;

            _activeItem.position = m_startingPosition;
            _activeItem.rotation = m_startingRotation;

            PlayerProxy.motor.freeze = false;
            ApplyControls();

            m_interactive.EndInteract();
        }

        /// <summary>
        /// Each character has its own check; for example, Bunk needs both Whiskey and Glass4.
        /// Success sets the result quest to Success. On a miss, Unassigned becomes Active and
        /// Active becomes Failure, so the first wrong mix leaves the quest open and the second
        /// fails it, while a miss leaves Success or Failure as they are.
        /// </summary>
        private void A3D5Results()
        {
            if (_isBunk)
            {
                bool success = m_selection.Contains(Ingredient.Whiskey) && m_selection.Contains(Ingredient.Glass4);
                if (success)
                {
                    PixelCrushers.DialogueSystem.QuestLog.SetQuestState(BUNK_RESULT_QUEST, PixelCrushers.DialogueSystem.QuestState.Success);
                }
                else
                {
                    PixelCrushers.DialogueSystem.QuestState state = PixelCrushers.DialogueSystem.QuestLog.GetQuestState(BUNK_RESULT_QUEST);
                    if (state == PixelCrushers.DialogueSystem.QuestState.Unassigned)
                    {
                        PixelCrushers.DialogueSystem.QuestLog.SetQuestState(BUNK_RESULT_QUEST, PixelCrushers.DialogueSystem.QuestState.Active);
                    }
                    else if (state == PixelCrushers.DialogueSystem.QuestState.Active)
                    {
                        PixelCrushers.DialogueSystem.QuestLog.SetQuestState(BUNK_RESULT_QUEST, PixelCrushers.DialogueSystem.QuestState.Failure);
                    }
                }
            }
            else if (_isBetty)
            {
                bool success = m_selection.Contains(Ingredient.Orange);
                if (success)
                {
                    PixelCrushers.DialogueSystem.QuestLog.SetQuestState(BETTY_RESULT_QUEST, PixelCrushers.DialogueSystem.QuestState.Success);
                }
                else
                {
                    PixelCrushers.DialogueSystem.QuestState state = PixelCrushers.DialogueSystem.QuestLog.GetQuestState(BETTY_RESULT_QUEST);
                    if (state == PixelCrushers.DialogueSystem.QuestState.Unassigned)
                    {
                        PixelCrushers.DialogueSystem.QuestLog.SetQuestState(BETTY_RESULT_QUEST, PixelCrushers.DialogueSystem.QuestState.Active);
                    }
                    else if (state == PixelCrushers.DialogueSystem.QuestState.Active)
                    {
                        PixelCrushers.DialogueSystem.QuestLog.SetQuestState(BETTY_RESULT_QUEST, PixelCrushers.DialogueSystem.QuestState.Failure);
                    }
                }
            }
            else if (_isSylvia)
            {
                bool success = m_selection.Contains(Ingredient.Yellow) && m_selection.Contains(Ingredient.DrinkY);
                if (success)
                {
                    PixelCrushers.DialogueSystem.QuestLog.SetQuestState(SYLVIA_RESULT_QUEST, PixelCrushers.DialogueSystem.QuestState.Success);
                }
                else
                {
                    PixelCrushers.DialogueSystem.QuestState state = PixelCrushers.DialogueSystem.QuestLog.GetQuestState(SYLVIA_RESULT_QUEST);
                    if (state == PixelCrushers.DialogueSystem.QuestState.Unassigned)
                    {
                        PixelCrushers.DialogueSystem.QuestLog.SetQuestState(SYLVIA_RESULT_QUEST, PixelCrushers.DialogueSystem.QuestState.Active);
                    }
                    else if (state == PixelCrushers.DialogueSystem.QuestState.Active)
                    {
                        PixelCrushers.DialogueSystem.QuestLog.SetQuestState(SYLVIA_RESULT_QUEST, PixelCrushers.DialogueSystem.QuestState.Failure);
                    }
                }
            }

            // Runs after every day-5 mix, whatever the result.
            _A3D5.DrinkMixingKaraConversation();
        }

        /// <summary>
        /// Takes the first reference whose ingredients are all in m_selection, so a combination
        /// must be listed before any subset of it: with picks Glass1 and Blue, a reference of
        /// Glass1 alone listed earlier would win. A reference with no ingredients matches any
        /// selection, and no match logs an error and shows nothing.
        /// </summary>
        private void EnableFromReference()
        {
            bool found = false;
            for (int i = 0; i < _flavourReferences.Count; i++)
            {
                bool allFound = true;
                foreach (var ingredient in _flavourReferences[i].ingredients)
                {
                    if (m_selection.Contains(ingredient) == false)
                    {
                        allFound = false;
                    }
                }
                if (allFound)
                {
                    _flavourReferences[i].gameObject.SetActive(true);
                    found = true;
                    break;
                }
            }
            if (found == false)
            {
                Debug.LogError("No drink found");
            }
        }

        private void DisableReferences()
        {
            for (int i = 0; i < _flavourReferences.Count; i++)
            {
                _flavourReferences[i].gameObject.SetActive(false);
            }
        }

        #region iInteractive
        public MonoBehaviour monoBehaviour
        {
            get
            {
                return this;
            }
        }

        public InteractiveItem interactiveItem
        {
            get
            {
                return _interactiveItem;
            }
        }

        /// <summary>
        /// Offers one option, whose callback is BeginMixing.
        /// </summary>
        private void PrimePanel()
        {
            m_panelProxy.Prime(this, new InteractionOption("Mix a drink", BeginMixing));
        }

        public void OnPanelIdle()
        {

        }

        /// <summary>
        /// Closing the panel before mixing restores the camera and controls through the same Exit
        /// that Complete uses.
        /// </summary>
        public void OnPanelClose()
        {
            Exit();
        }

        #endregion
    }
}
