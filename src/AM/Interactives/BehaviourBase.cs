/*
 * Reacts to an interactive's activate, deactivate and forced variants. Each public entry first
 * looks up the Interactive_OneState on the same GameObject if it is not yet known, then calls the
 * matching virtual On hook. Subclasses can therefore override the hooks and rely on interactive
 * being set. Interactive_TwoState skips any behaviour whose active flag is false.
 */
using UnityEngine;

namespace AM.Interactives
{
	[RequireComponent(typeof(Interactive_OneState))]
	public class BehaviourBase : MonoBehaviour
	{
		#region Properties
		public bool active { get { return m_active; }set { m_active = value; } }
		private bool m_active = true;

		public Interactive_OneState interactive { get; set; }
		#endregion

		#region Initialization
		/// <summary>
		/// Init runs only while interactive is still null, so the GetComponent lookup happens once
		/// unless it fails.
		/// </summary>
		private void InitializationCheck()
		{
			if(NeedsInit() == true)
			{
				Init();
			}
		}

		protected bool NeedsInit()
		{
			return interactive == null;
		}

		/// <summary>
		/// If the lookup fails, an error is logged and interactive stays null, so the next public
		/// call tries again.
		/// </summary>
		protected virtual void Init()
		{
			interactive = GetComponent<Interactive_OneState>();

			if(interactive == null)
			{
				Debug.LogError("WARNING: Behaviours have no interactive", gameObject);
			}
		}
		#endregion

		#region Functions
		public void Activate()
		{
			InitializationCheck();

			OnActivation();
		}

		public void Deactivate()
		{
			InitializationCheck();

			OnDeactivation();
		}

		public void ForceActivate()
		{
			InitializationCheck();

			OnForceActivation();
		}

		public void ForceDeactivate()
		{
			InitializationCheck();

			OnForceDeactivation();
		}

		/// <summary>
		/// The base hooks repeat the same null check, so an override that calls base gets the same
		/// guarantee.
		/// </summary>
		protected virtual void OnActivation()
		{
			if(NeedsInit() == true)
			{
				Init();
			}
		}

		protected virtual void OnDeactivation()
		{
			if(NeedsInit() == true)
			{
				Init();
			}
		}

		protected virtual void OnForceActivation()
		{
			if(NeedsInit() == true)
			{
				Init();
			}
		}

		protected virtual void OnForceDeactivation()
		{
			if(NeedsInit() == true)
			{
				Init();
			}
		}
		#endregion
	}
}
