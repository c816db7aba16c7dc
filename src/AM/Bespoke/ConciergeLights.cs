/*
 * Day-system item that plays the on or off sting and switches its linked DynamicLight to match;
 * Awake stores the latest instance in a static field.
 */
using UnityEngine;
using AM.DaySystem;
using AM.Audio;


namespace AM.Bespoke
{
	public class ConciergeLights: DayItem 
	{
		public static ConciergeLights instance;
		public DynamicLight _dynamicLight;


		private void Awake()
		{
			instance = this;
		}


		public override void SetActive(bool isActive)
		{
			if (isActive)
			{
				Stings.Play(Sting.ConciergeLightOn);
			}
			else
			{
				Stings.Play(Sting.ConciergeLightOff);
			}

			_dynamicLight.SetActive(isActive);
		}
	}
}
