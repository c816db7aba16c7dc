/*
 * Sets FMOD Studio parameters on emitters, caching each event instance's parameter handles by name
 * in one static dictionary so repeated sets skip the lookup. SetGlobalParameter stores a named
 * value in the emitter class's shared parameter list. It then pushes that value to every emitter
 * registered on the entry, while a name seen for the first time is only stored.
 */
using UnityEngine;
using System.Collections.Generic;
using FMODUnity;
using FMOD.Studio;

namespace AM
{
    /// <summary>
    /// Caches parameter handles per event instance so each name is found only once.
    /// </summary>
    public class FMODBridge
    {
        //Local caches
        static Dictionary<EventInstance, Dictionary<string, ParameterInstance>> m_eventParameterCache = new Dictionary<EventInstance, Dictionary<string, ParameterInstance>>();


        public static void AddParameter(StudioEventEmitter studioEventEmitter, string parameter)
        {
            // The emitter's event instance is the cache key. Calling AddParameter fills the cache
            // before the first set.
            EventInstance eventInstance = studioEventEmitter.EventInstance;
            CheckEventCache(eventInstance);
            CheckEventParameterCache(eventInstance, parameter);
        }


        /// <summary>
        /// The emitter's instance must exist; a parameter that is not found is looked up again on
        /// the next set.
        /// </summary>
        public static void SetParameterValue(StudioEventEmitter studioEventEmitter, string parameter, float value)
        {
            FMOD.Studio.EventInstance eventInstance = studioEventEmitter.EventInstance;
            CheckEventCache(eventInstance);
            ParameterInstance parameterInstance = CheckEventParameterCache(eventInstance, parameter);
            parameterInstance.setValue(value);
        }


        public static void SetGlobalParameter(string parameter, float value)
        {
            List<StudioEventEmitter.ParameterContainer> localSharedParameters = StudioEventEmitter.sharedParameters;
            // A result of -1 means there is no shared entry with this name.
            int localIndex = StudioEventEmitter.GetSharedParamIndex(parameter);

            if (localIndex != -1)
            {
                StudioEventEmitter.ParameterContainer parameterContainer = localSharedParameters[localIndex];
                // The stored value is updated first, and then each registered emitter receives it
                // through SetParameterValue and its cache.
                parameterContainer.value = value;

                for (int x = 0; x < parameterContainer.emitters.Count; x++)
                {
                    FMODBridge.SetParameterValue(parameterContainer.emitters[x], parameter, value);
                }
            }
            else
            {
                // A new name is only stored here; no emitters are updated.
                StudioEventEmitter.ParameterContainer parameterContainer = new StudioEventEmitter.ParameterContainer(parameter, value);
                localSharedParameters.Add(parameterContainer);
            }
        }


        static void CheckEventCache(EventInstance eventInstance)
        {
            // Adds an empty name table the first time an instance is seen. This must run before
            // CheckEventParameterCache, which indexes the outer dictionary directly and would
            // throw KeyNotFoundException otherwise.
            if (!m_eventParameterCache.ContainsKey(eventInstance))
                m_eventParameterCache.Add(eventInstance, new Dictionary<string, ParameterInstance>());
        }


        static ParameterInstance CheckEventParameterCache(EventInstance eventInstance, string parameter)
        {
            // On a cache hit, the stored handle is returned without calling FMOD.
            if (!m_eventParameterCache[eventInstance].ContainsKey(parameter))
            {
                ParameterInstance parameterInstance = new ParameterInstance();
                // Only a handle that was found is cached.
                if (eventInstance.getParameter(parameter, out parameterInstance) == FMOD.RESULT.OK)
                    m_eventParameterCache[eventInstance].Add(parameter, parameterInstance);
                return parameterInstance;
            }

            return m_eventParameterCache[eventInstance][parameter];
        }
    }
}
