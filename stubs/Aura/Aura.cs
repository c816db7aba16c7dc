// Stand-in for AuraAPI (Aura volumetric lighting): the camera's Aura with its frustum settings and AuraLight's static list; plain state, nothing is rendered.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AuraAPI
{
    public class Aura : MonoBehaviour
    {
        public Frustum frustum = new Frustum();
    }

    [Serializable]
    public class Frustum
    {
        public FrustumSettings settings = new FrustumSettings();
    }

    [Serializable]
    public class FrustumSettings
    {
        public float density = 0.25f;
        public float anisotropy = 0.5f;
        public Color color = Color.white;
        public float colorStrength = 1f;
    }

    public class AuraLight : MonoBehaviour
    {
        // The game's copy keeps every light from Awake to OnDestroy, enabled or not.
        public static List<AuraLight> auraLights = new List<AuraLight>();

        static AuraLight()
        {
            Engine.onReset += () => auraLights.Clear();
        }

        private void Awake()
        {
            auraLights.Add(this);
        }

        private void OnDestroy()
        {
            auraLights.Remove(this);
        }
    }
}
