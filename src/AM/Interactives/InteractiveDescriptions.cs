/*
 * Maps InteractiveItem values to display names and descriptions entered in the inspector through
 * _descriptions. Awake stores the component in a static instance and copies the list to an array.
 * The static GetName and GetDescription then search that array in order. Those static calls depend
 * on Awake having run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace AM.Interactives
{
	public class InteractiveDescriptions : MonoBehaviour
	{
		private InteractiveProperties[] descriptions;

		private static InteractiveDescriptions instance { get; set; }

		private void Awake()
		{
			// If several of these components wake, the last one becomes the instance used by the
			// static calls.
			instance = this;

			// The list is copied at Awake, so later edits to _descriptions are not seen by
			// lookups.
			descriptions = _descriptions.ToArray();
		}

		public static string GetDescription(InteractiveItem item)
		{
			return instance.DoGetDescription(item);
		}

		private string DoGetDescription(InteractiveItem item)
		{
			InteractiveProperties properties = FetchProperties(item);

			if(properties != null)
			{
				return properties.description;
			}
			else
			{
				Debug.LogError("No description found for " + item.ToString());

				return "NO ITEM FOUND IN DESCRIPTION DB";
			}
		}

		public static string GetName(InteractiveItem item)
		{
			return instance.DoGetName(item);
		}

		private string DoGetName(InteractiveItem item)
		{
			InteractiveProperties properties = FetchProperties(item);

			if(properties != null)
			{
				return properties.name;
			}
			else
			{
				Debug.LogError("No description found for " + item.ToString());

				return "NO ITEM FOUND IN DESCRIPTION DB";
			}
		}

		/// <summary>
		/// Returns the first entry whose item matches, so later duplicates are ignored. On no match
		/// it logs and returns null, and both callers then log again and return a fixed placeholder
		/// string.
		/// </summary>
		private InteractiveProperties FetchProperties(InteractiveItem item)
		{
			for(int i = 0; i < descriptions.Length; i++)
			{
				if(descriptions[i].item == item)
				{
					return descriptions[i];
				}
			}

			Debug.LogError("No properties found for " + item.ToString());

			return null;
		}

		#region Descriptions
		[Serializable]
		public class InteractiveProperties
		{
			public InteractiveItem item;
			[Multiline]
			public string name;
			public string description;
		}

		public List<InteractiveProperties> _descriptions = new List<InteractiveProperties>();
		#endregion
	}
}
