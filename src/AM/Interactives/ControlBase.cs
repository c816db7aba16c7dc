/*
 * Base for controls whose ApplyControl does nothing until a subclass overrides it.
 */
using UnityEngine;

namespace AM.Interactives
{
	public class ControlBase : MonoBehaviour
	{
		#region Functions
		public virtual void ApplyControl()
		{
			
		}
		#endregion
	}
}
