using UnityEngine;
using System.Collections.Generic;
using FMODUnity;
using FMOD.Studio;

namespace AM
{
    /// <summary>
    /// Caches parameter handles per event instance so each name is looked up only once.
    /// </summary>
    public class FMODBridge
    {
        //Local caches
        static Dictionary<EventInstance, Dictionary<string, ParameterInstance>> m_eventParameterCache = new Dictionary<EventInstance, Dictionary<string, ParameterInstance>>();


        /// <summary>
        /// Warms the cache so a later SetParameterValue needs no lookup.
        /// </summary>
        public static void AddParameter(StudioEventEmitter studioEventEmitter, string parameter)
        {
            EventInstance eventInstance = studioEventEmitter.EventInstance;
            CheckEventCache(eventInstance);
            CheckEventParameterCache(eventInstance, parameter);
        }


        /// <summary>
        /// The emitter's instance must exist; the handle for an unknown parameter is still cached
        /// and used.
        /// </summary>
        public static void SetParameterValue(StudioEventEmitter studioEventEmitter, string parameter, float value)
        {
            FMOD.Studio.EventInstance eventInstance = studioEventEmitter.EventInstance;
            CheckEventCache(eventInstance);
            ParameterInstance parameterInstance = CheckEventParameterCache(eventInstance, parameter);
            parameterInstance.setValue(value);
        }


        /// <summary>
        /// Stores the value in the emitter's shared list so emitters created later pick it up, and
        /// pushes it to every emitter already registered.
        /// </summary>
        public static void SetGlobalParameter(string parameter, float value)
        {
            List<StudioEventEmitter.ParameterContainer> localSharedParameters = StudioEventEmitter.sharedParameters;
            int localIndex = StudioEventEmitter.GetSharedParamIndex(parameter);

            if (localIndex != -1)
            {
                StudioEventEmitter.ParameterContainer parameterContainer = localSharedParameters[localIndex];
                parameterContainer.value = value;

                for (int x = 0; x < parameterContainer.emitters.Count; x++)
                {
                    FMODBridge.SetParameterValue(parameterContainer.emitters[x], parameter, value);
                }
            }
            else
            {
                // First use of a parameter only records its value; no emitter is updated yet.
                StudioEventEmitter.ParameterContainer parameterContainer = new StudioEventEmitter.ParameterContainer(parameter, value);
                localSharedParameters.Add(parameterContainer);
            }
        }


        static void CheckEventCache(EventInstance eventInstance)
        {
            if (!m_eventParameterCache.ContainsKey(eventInstance))
                m_eventParameterCache.Add(eventInstance, new Dictionary<string, ParameterInstance>());
        }


        static ParameterInstance CheckEventParameterCache(EventInstance eventInstance, string parameter)
        {
            if (!m_eventParameterCache[eventInstance].ContainsKey(parameter))
            {
                ParameterInstance parameterInstance = new ParameterInstance();
                // The result of getParameter is ignored, so a failed lookup caches whatever handle
                // is returned.
                eventInstance.getParameter(parameter, out parameterInstance);

                m_eventParameterCache[eventInstance].Add(parameter, parameterInstance);
                return parameterInstance;
            }

            return m_eventParameterCache[eventInstance][parameter];
        }
    }
}
