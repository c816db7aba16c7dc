/*
 * Flips between two states on each use. Interact applies controls, toggles m_isActive and calls
 * Activate or Deactivate on each behaviour whose active flag is set, then ends the interaction.
 * Starting from false, the first use activates and the second deactivates. The force variants
 * route to the behaviours' forced hooks; Interact does not call them.
 */
using UnityEngine;

namespace AM.Interactives
{
	[DisallowMultipleComponent]
	[AddComponentMenu("AM/Interactives/Interactive Two State")]
	public class Interactive_TwoState : Interactive_OneState
	{
		protected bool m_isActive;

		protected override void Start()
		{
			base.Start();
		}

		#region Interface Functions
		public override void Interact()
		{
			ApplyControls();

			// The toggle happens before dispatch, so m_isActive already holds the new state when
			// behaviours run.
			m_isActive = !m_isActive;

			if(m_isActive == true)
			{
				Activate();
			}
			else if(m_isActive == false)
			{
				Deactivate();
			}

			m_interactive.EndInteract();
		}
		#endregion

		#region Main Functions
		protected override void Activate()
		{
			for(int i = 0; i < m_behaviours.Length; i++)
			{
				// Behaviours with active false are skipped rather than deactivated, so they keep
				// whatever state they had.
				if(m_behaviours[i].active == true)
				{
					m_behaviours[i].Activate();
				}
			}
		}

		protected virtual void Deactivate()
		{
			for(int i = 0; i < m_behaviours.Length; i++)
			{
				if(m_behaviours[i].active == true)
				{
					m_behaviours[i].Deactivate();
				}
			}
		}

		protected virtual void ForceActivation()
		{
			for(int i = 0; i < m_behaviours.Length; i++)
			{
				if(m_behaviours[i].active == true)
				{
					m_behaviours[i].ForceActivate();
				}
			}
		}

		protected virtual void ForceDeactivation()
		{
			for(int i = 0; i < m_behaviours.Length; i++)
			{
				if(m_behaviours[i].active == true)
				{
					m_behaviours[i].ForceDeactivate();
				}
			}
		}
		#endregion
	}
}
