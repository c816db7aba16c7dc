/*
 * Base for the character behaviours owned by a J23Control. Init files each behaviour into one of
 * the parent's Properties lists by its update mode, and Update marks the frame as handled.
 * AnimationUpdate calls HardReset for any frame in which Update did not get past the enabled
 * check, then calls Animate.
 */
namespace EVVENEX.Internal
{
	[System.Serializable]
	//Base class for any other behaviour
	public class CharacterBehaviour
	{
		protected J23Control m_parent;
		private bool m_wasCalled;

		public bool enabled = true;

		private bool m_active = true;

		#region Behaviour Hierarchy
		protected virtual BehaviourUpdateMode updateMode { get { return BehaviourUpdateMode.Override; } }

		protected Properties properties { get { return m_parent.properties; } }
		#endregion

		public bool active { get { return m_active; } set { m_active = value; } }

		public virtual void Init(J23Control parent)
		{
			m_parent = parent;

			switch (updateMode)
			{
				case BehaviourUpdateMode.Override:
					properties.locomotionOverrideBehaviours.Add(this);
					break;
				case BehaviourUpdateMode.Modify:
					properties.locomotionModifierBehaviours.Add(this);
					break;
				case BehaviourUpdateMode.Post:
					properties.locomotionPostBehaviours.Add(this);
					break;
			}
		}

		public virtual void Update()
		{
			if (!enabled) return;

			m_wasCalled = true;
		}

		protected virtual void ProgressBehaviour() { }

		protected virtual void Animate() { }

		protected virtual void HardReset() { }

		public void AnimationUpdate()
		{
			// A disabled behaviour never sets m_wasCalled, so it is hard-reset on every animation
			// pass.
			if (m_wasCalled) m_wasCalled = false;
			else HardReset();

			Animate();
		}
	}
}
