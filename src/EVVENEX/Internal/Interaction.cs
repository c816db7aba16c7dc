/*
 * Picks the interactive object the character's camera is aimed at, highlights it, and starts an
 * interaction when the interact input is pressed. While in Select mode, Update alternates between
 * two stages. One stage gathers the active, unused interactives near the character. The next stage
 * keeps those inside a centered viewport box with a clear linecast to the camera, and chooses the
 * one nearest screen center. Selection changes drive crosshair animations and StartFrob/StopFrob
 * calls. Each selected object stays in m_selectionList until Animate has faded its animPos back to
 * 0. During an interaction, selection stops updating until EndInteract is called; the static
 * methods act on the most recently initialized instance.
 */
using System.Collections.Generic;
using UnityEngine;
using AM.Audio;
using AM.GameManagement;
using InputManagement = AM.GameManagement.InputManagement;
using AM.UI;

namespace EVVENEX.Internal
{
	[System.Serializable]
	public class Interaction : CharacterBehaviour
	{
		/// <summary>
		/// Set by Init. The static Deselect, EndInteract and StopFrob methods do nothing while it
		/// is null.
		/// </summary>
		static Interaction instance;

		enum InteractionMode
		{
			Select,
			Interact
		}

		/// <summary>
		/// Selection work is spread over frames: one Update fetches and the next finds, so a full
		/// refresh takes two Updates.
		/// </summary>
		enum SelectionUpdateStage
		{
			FetchValid,
			FindSelection
		}

		private InteractiveBase m_currentInteractive;
		/// <summary>
		/// Interactives whose highlight is still animating, including deselected ones fading out;
		/// AddSelectionAnimation keeps it free of duplicates.
		/// </summary>
		private List<InteractiveBase> m_selectionList = new List<InteractiveBase>();
		/// <summary>
		/// Candidates from the last FetchValid pass, read by the FindSelection pass on the
		/// following Update.
		/// </summary>
		private List<InteractiveBase> m_validInteractives = new List<InteractiveBase>();

		private InteractionMode m_interactionMode = InteractionMode.Select;
		private SelectionUpdateStage m_selectionUpdateStage = SelectionUpdateStage.FetchValid;
		private InteractiveBase _currentSelection;

		/// <summary>
		/// The fetch radius is _Range * 2 in world distance, while ViewPointInThreshold also
		/// requires the viewport depth to be below _Range.
		/// </summary>
		public float _Range = 1.5f;
		public float _SelectTime = 0.25f;
		public float _DeselectTime = 0.25f;

		/// <summary>
		/// Full widths of the centered viewport box; 0.3 accepts x from 0.35 to 0.65.
		/// </summary>
		public float _viewThresholdX = 0.3f;
		public float _viewThresholdY = 0.5f;

		protected override BehaviourUpdateMode updateMode { get { return BehaviourUpdateMode.Post; } }

		static List<InteractiveBase> s_allInteractives = new List<InteractiveBase>();
		public static List<InteractiveBase> allInteractives
		{
			get { return s_allInteractives; }
			set	{ s_allInteractives = value; }
		}
		private Transform transform { get { return m_parent.transform; } }

		public InteractiveBase currentSelection { get { return _currentSelection; } }

		public override void Init(J23Control parent)
		{
			base.Init(parent);

			// Reference is used in static functions lower on
			instance = this;
		}

		public override void Update()
        {
            base.Update();
            // Checked after base.Update, so the base behaviour still runs while this one is
            // disabled.
            if (!enabled) return;

			switch(m_interactionMode)
			{
				case InteractionMode.Select:
					UpdateSelection();
					break;
				case InteractionMode.Interact:
					// Nothing runs here; selection and input polling resume once DoEndInteract
					// sets the mode back to Select.
					break;
			}
        }

        protected override void Animate()
        {
            base.Animate();

			SelectionAnimation();
        }

// SELECTION
		private void UpdateSelection()
		{
			switch(m_selectionUpdateStage)
			{
				case SelectionUpdateStage.FetchValid:
					FetchValidInteractives();
					m_selectionUpdateStage = SelectionUpdateStage.FindSelection;
					break;
				case SelectionUpdateStage.FindSelection:
					FindSelection();
					m_selectionUpdateStage = SelectionUpdateStage.FetchValid;
					break;
			}

			// Input is polled on both stages, every Select-mode Update, while something is
			// selected.
			if(_currentSelection != null)
			{
				InteractionInput();
			}
		}

		private void FetchValidInteractives()
		{
			m_validInteractives.Clear();
			foreach(InteractiveBase interactive in allInteractives)
            {
                // Compares squared distances: with _Range 1.5 the radius is 3, so the squared
                // limit is 9.
                if(interactive.isActiveAndEnabled && !interactive.inUse && Vector3.SqrMagnitude(interactive.transform.position - transform.position) < Mathf.Pow(_Range * 2, 2))
                {
					m_validInteractives.Add(interactive);
                }
            }
		}

		private void FindSelection()
		{
			if(m_validInteractives == null || m_validInteractives.Count == 0)
			{
				DoDeselect();
				return;
			}
			
			// Each collider's closest point to this spot, 0.8 units in front of the camera, is the
			// point that gets projected and tested.
			Vector3 sourcePointOrigin = properties.character.camera.transform.position + properties.character.camera.transform.forward * 0.8f;
			Vector3 selectionPointOrigin = new Vector3(0.5f, 0.5f, 0);
			InteractiveBase newSelection = null;
			float closestOffCenter = Mathf.Infinity;

			foreach(InteractiveBase interactive in m_validInteractives)
			{
				Vector3 worldPoint = interactive.collider.ClosestPoint(sourcePointOrigin);
				Vector3 viewPoint = properties.character.camera.WorldToViewportPoint(worldPoint);

				if(ViewPointInThreshold(viewPoint))
				{
					// With z zeroed, only screen x and y count: a point at (0.6, 0.5) scores 0.01.
					viewPoint.z = 0;
					float sqrDist = Vector3.SqrMagnitude(selectionPointOrigin - viewPoint);

					// Only a candidate nearer the center than the current best is linecast.
					if(sqrDist < closestOffCenter)
					{
						// First test - test linecast from point on collider closest to player, back to camera origin
						if(!Physics.Linecast(worldPoint, properties.character.camera.transform.position, properties.character.collisionLayers))
						{
							closestOffCenter = sqrDist;
							newSelection = interactive;
						}
						// Otherwise if camera is further from object than collider, check if point slightly offset from collider is visible
						else
						{
							// The retry starts 1% of the way from the collider point toward the
							// camera.
							Vector3 offset = properties.character.camera.transform.position - worldPoint;
							if(!Physics.Linecast(worldPoint + offset * 0.01f, properties.character.camera.transform.position, properties.character.collisionLayers))
							{
								closestOffCenter = sqrDist;
								newSelection = interactive;
							}
						}
					}
				}
			}

			if(newSelection != null)
			{
				// True whenever something is already selected, even the same object; Select
				// returns early for that object.
				bool reselect = _currentSelection != null;

				if(_currentSelection != null && _currentSelection != newSelection)
				{
					// No crosshair animation here, because Select plays Reselect for this case.
					DoDeselect(false);
				}

				Select(newSelection, reselect);
			}
			else
            {
				DoDeselect();
			}
		}

		private bool ViewPointInThreshold(Vector3 viewPoint)
		{
			// z is depth in front of the camera in world units. With _viewThresholdY 0.5, y must
			// lie between 0.25 and 0.75.
			return	viewPoint.z > 0
					&& viewPoint.z < _Range
					&& viewPoint.x > 0.5f - _viewThresholdX * 0.5f
					&& viewPoint.x < 0.5f + _viewThresholdX * 0.5f
					&& viewPoint.y > 0.5f - _viewThresholdY * 0.5f
					&& viewPoint.y < 0.5f + _viewThresholdY * 0.5f;
		}
		
// SELECT / DESELECT
		private void Select(InteractiveBase interactive, bool reselect)
		{
			// The crosshair plays Select when nothing was selected and reselect is false, and
			// plays Reselect when reselect is true.
			bool newSelection = _currentSelection == null;

			if(_currentSelection == interactive)
			{
				return;
			}
			else if(newSelection && !reselect)
            {
				Crosshair.Select();
            }
			else if(reselect)
            {
				Crosshair.Reselect();
            }

			_currentSelection = interactive;
			// SelectionAnimation raises the object's animPos toward 1 for as long as it remains
			// current.
			AddSelectionAnimation(interactive);

			_currentSelection.StartFrob();
		}

		/// <summary>
		/// Clears the selection only when the given object is the current one; calls naming any
		/// other object are ignored.
		/// </summary>
		private void DoDeselect(InteractiveBase interactive)
		{
			if(_currentSelection == interactive)
			{
				DoDeselect();
			}
		}

		private void DoDeselect(bool animateCrosshair = true)
		{
			// Nothing to deselect
			if(_currentSelection == null)
			{
				return;
			}

			// StopFrob runs before the reference is cleared, so the object is told its highlight
			// ended.
			_currentSelection.StopFrob();
			_currentSelection = null;
			
			if(animateCrosshair && _currentSelection == null)
			{
				Crosshair.Deselect();
			}
		}

		private void InteractionInput()
        {
			if(InputManagement.GlobalInput.interactDown)
            {
				StartInteract(_currentSelection);
            }
        }

// INTERACT
		private void StartInteract(InteractiveBase interactive)
		{
			// Update skips selection in this mode, so _currentSelection stays set but is neither
			// refreshed nor polled for input.
			m_interactionMode = InteractionMode.Interact;

			_currentSelection.StopFrob();

			m_currentInteractive = interactive;
			m_currentInteractive.Interact();

			Crosshair.Hide();
			Stings.Play(Sting.OnInteract);
		}

		public void ManualInteract(InteractiveBase interactive)
		{
			// Deselect so interactive doesn't sit highlighted when done interacting
			DoDeselect(true);

			// We use Select() here so data is populated for m_CurrentSelection
			Select(interactive, false);
			StartInteract(interactive);
		}

		private void DoEndInteract()
		{
			// _currentSelection is left as it was until a later FindSelection replaces or clears
			// it.
			m_interactionMode = InteractionMode.Select;
			m_currentInteractive = null;

			Crosshair.Show();
			InteractionPanel.HideDisplay();
		}

// ANIMATION
		private void SelectionAnimation()
		{
			for(int i = 0; i < m_selectionList.Count; i++)
			{
				InteractiveBase item = m_selectionList[i];
				bool current = item == _currentSelection;

				// For the current selection animPos rises at 1/_SelectTime per second, otherwise
				// it falls at 1/_DeselectTime per second. With 0.25 a full fade takes 0.25 s.
				item.animPos = Mathf.Clamp01(current ? item.animPos + Time.deltaTime / _SelectTime : item.animPos - Time.deltaTime / _DeselectTime);
				item.DoAnimation();

				if(item.animPos == 0 && !current)
				{
					RemoveSelectionAnimation(item);
					// Steps back so the item shifted into slot i is not skipped.
					i--;
				}
			}
		}

		private void AddSelectionAnimation(InteractiveBase interactive)
		{
			if(!m_selectionList.Contains(interactive))
			{
				m_selectionList.Add(interactive);
			}
		}

		private void RemoveSelectionAnimation(InteractiveBase interactive)
		{
			if(m_selectionList.Contains(interactive))
			{
				m_selectionList.Remove(interactive);
			}
		}

// MISC
		protected override void HardReset()
		{
			base.HardReset();

			// Clears the selection without calling StopFrob or any crosshair animation.
			_currentSelection = null;
		}

// STATIC FUNCTIONS
		public static void Deselect()
		{
			if(instance != null)
			{
				instance.DoDeselect();
			}
		}

		public static void Deselect(InteractiveBase interactive)
		{
			if(instance != null)
			{
				instance.DoDeselect(interactive);
			}
		}

		public static void EndInteract()
		{
			if(instance != null)
			{
				instance.DoEndInteract();
			}
		}

		/// <summary>
		/// Stops the highlight but leaves the selection set.
		/// </summary>
		public static void StopFrob()
        {
			if(instance != null && instance._currentSelection != null)
            {
				instance._currentSelection.StopFrob();
            }
        }
    }	
}
