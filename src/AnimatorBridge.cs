/*
 * Sets animator parameters by index into an inspector list of parameter names, whose hashes are
 * computed once in Awake. The static setters use a shared instance, found with FindObjectOfType if
 * Awake has not stored one yet. They change nothing while the character's animator GameObject is
 * inactive in the hierarchy.
 */
using UnityEngine;
using AM.Character;

public class AnimatorBridge : MonoBehaviour
{
    public HashCache[] _animatorHashes = new HashCache[0];

    static AnimatorBridge s_instance;
    static AnimatorBridge instance
    {
        get
        {
            if (s_instance == null)
                s_instance = GameObject.FindObjectOfType<AnimatorBridge>();

            return s_instance;
        }
        set { s_instance = value; }
    }


    [System.Serializable]
    public class HashCache
    {
        public string text;
        /// <summary>
        /// Filled in Awake from text. Because it is a property, Unity does not serialize it.
        /// </summary>
        public int hash { get; set; }
    }


    void Awake()
    {
        instance = this;

        //Bypass string processing
        for (int i=0; i<_animatorHashes.Length; i++)
            _animatorHashes[i].hash = Animator.StringToHash(_animatorHashes[i].text);
    }


    public static void SetTrigger(CharacterProxy characterProxy, int cacheReference)
    {
        // cacheReference is an index into _animatorHashes; for example, 2 uses the third name's
        // hash. An index outside the list throws.
        if (characterProxy._animator.gameObject.activeInHierarchy)
            characterProxy._animator.SetTrigger(instance._animatorHashes[cacheReference].hash);
    }


    public static void SetBool(CharacterProxy characterProxy, int cacheReference, bool value)
    {
        if (characterProxy._animator.gameObject.activeInHierarchy)
            characterProxy._animator.SetBool(instance._animatorHashes[cacheReference].hash, value);
    }


    public static void SetFloat(CharacterProxy characterProxy, int cacheReference, float value)
    {
        if (characterProxy._animator.gameObject.activeInHierarchy)
            characterProxy._animator.SetFloat(instance._animatorHashes[cacheReference].hash, value);
    }


    public static void SetInteger(CharacterProxy characterProxy, int cacheReference, int value)
    {
        if (characterProxy._animator.gameObject.activeInHierarchy)
            characterProxy._animator.SetInteger(instance._animatorHashes[cacheReference].hash, value);
    }
}
