using System.Collections.Generic;
using UnityEngine;
using System;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace EVVENEX
{
	public class InteractionsControl
	{
		public static List<InteractiveBase> allInteractives
		{
			get { return EVVENEX.Internal.Interaction.allInteractives; }
			set { EVVENEX.Internal.Interaction.allInteractives = value; }
		}
		public static void EndInteract()
		{
			EVVENEX.Internal.Interaction.EndInteract();
		}

		public static void Deselect()
		{
			EVVENEX.Internal.Interaction.Deselect();
		}
		public static void Deselect(InteractiveBase interactive)
		{
			EVVENEX.Internal.Interaction.Deselect(interactive);
		}
	}

	[System.Serializable]
	public class InteractiveBase
	{
		protected System.Action m_startInteract;
		protected System.Action m_interrupt;

		protected Collider m_collider;
		protected MonoBehaviour m_parent;
		protected cakeslice.Outline[] m_outlines;

		private bool m_enabled = false;
		private bool m_inUse = false;

		private float m_animPos = 0f;
		public float animPos { get { return m_animPos; } set { m_animPos = value; } } //Just here for easilly passing the animation position

		protected bool m_onFrob = false;



		#region Interface

		// Requires a start interact action, the collider that will look for frobs, a parent monobehaviour script, and a list of outlines to be toggled on frob
		public virtual void Init(System.Action startInteract, Collider collider, MonoBehaviour parent, cakeslice.Outline[] outlines)
		{
			Init(startInteract, null, collider, parent, outlines);
		}

		// Same as above but allows for passing in an interrupt function for cleaning up interaction start
		public virtual void Init(System.Action startInteract, System.Action interrupt, Collider collider, MonoBehaviour parent, cakeslice.Outline[] outlines)
		{
			m_startInteract = startInteract;
			m_interrupt = interrupt;
			m_collider = collider;
			m_parent = parent;
			m_outlines = outlines;

			enabled = true;

			EVVENEX.InteractionsControl.allInteractives.Add(this);
		}

		public void Interact() 
		{
			m_inUse = true;
			m_startInteract();
		}

		public void Interrupt()
		{
			if (m_interrupt != null) m_interrupt();
			EndInteract();
		}

		public void EndInteract() 
		{
			m_inUse = false;
			EVVENEX.InteractionsControl.EndInteract();
		}

		public void DestroyInteractive() 
		{
			EVVENEX.InteractionsControl.allInteractives.Remove(this);
			EVVENEX.InteractionsControl.Deselect(this);
		}

		#region Frob Control

		//These can be overwritten by the interactive componenet if needbe
		public virtual void StartFrob()
		{
			if (m_onFrob) return;
			m_onFrob = true;
			SetOutlines(true);
		}

		public virtual void StopFrob()
		{
			if (!m_onFrob) return;
			m_onFrob = false;
			SetOutlines(false);
		}

		public virtual void DoAnimation()
		{

		}
		#endregion

		#region Getters/Setters

		public bool enabled
		{
			get { return m_enabled; }
			set 
			{
				m_enabled = value;
				if (!m_enabled) SetOutlines(m_enabled);
				if (!value) EndInteract();
			}
		}

		public bool isActiveAndEnabled { get { return m_enabled && m_parent.isActiveAndEnabled; } }
		public bool inUse { get { return m_inUse; } }

		public Transform transform { get { return m_parent.transform; } }
		public GameObject gameObject { get { return m_parent.gameObject; } }
		public Collider collider { get { return m_collider; } }
		#endregion

		#endregion

		protected void SetOutlines(bool isEnabled)
		{
			if (m_outlines == null || m_outlines.Length == 0) return;
			for (int i = 0; i < m_outlines.Length; i++)
			{
				m_outlines[i].enabled = isEnabled;
			}
		}

		private void ValidateComponents()
		{
			float dist = Vector3.SqrMagnitude(m_collider.bounds.center - m_parent.transform.position);
			if (dist > Mathf.Pow(1.25f, 2))
			{
				Debug.LogWarning("Warning: Interactive " + m_parent.name + " is " + Mathf.Sqrt(dist) + " units away from assigned collider.");
			}
		}
	}
}
