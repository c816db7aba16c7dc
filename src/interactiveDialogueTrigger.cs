/*
 * Starts a Dialogue System conversation when the player interacts with this object and turns the
 * camera toward the NPC's focus point while it plays. Awake hands OnInteract to an InteractiveBase
 * together with the collider and outlines. RemoteInteract goes through the player's interaction
 * component at the end of the frame, while ForceInteract calls OnInteract directly. OnInteract
 * freezes the player and tries to start the conversation, then slerps the camera and raises the
 * dialogue post-effect weight over 0.4 unscaled seconds. OnConversationEnd releases the player,
 * fades the exit post-effect and clears skipAnimation, which callers such as DayA7D1 set to leave
 * out the camera turn.
 */
using UnityEngine;
using EVVENEX;
using cakeslice;

/// <summary>
/// Plays a dialogue when interacting with an object.
/// This class must be attached to an interactive object.
/// </summary>
public class InteractiveDialogueTrigger : global::PixelCrushers.DialogueSystem.DialogueSystemTrigger
{
    /// <summary>
    /// Must be assigned whenever a conversation starts, because the look animation reads its
    /// conversationFocus.
    /// </summary>
    public AM.DaySystem.DayItemNPC _dayItemNPC;
    public AnimationCurve _lookCurve;
    public Outline[] _outlines;

    public bool skipAnimation { get; set; }

    InteractiveBase m_interactive = new InteractiveBase();
    public InteractiveBase interactive => m_interactive;

    Quaternion m_startingRotation;
    bool m_isSpent;

    const float LOOK_TIME = 0.4f;

    public override void Awake()
    {
        Collider coll = GetComponent<Collider>();
        m_interactive.Init(OnInteract, coll, this, _outlines);

        base.Awake();
    }

    #region Collider interaction


    public void RemoteInteract()
    {
        StartCoroutine(DelayRemoteInteract());
    }

    System.Collections.IEnumerator DelayRemoteInteract()
    {
        // Force interaction.
            yield return new WaitForEndOfFrame();

            // Checked after the frame ends, so a disabled interactive ignores the request without
            // freezing the player.
            if (m_interactive.enabled)
            {
                PlayerProxy.motor.freeze = true;
                PlayerProxy.motor.properties.interaction.ManualInteract(m_interactive);
            }
    }

    public void ForceInteract()
    {
        if (m_interactive.enabled) OnInteract();
    }

    /// <summary>
    /// When the player interacts with this object.
    /// </summary>
    public void OnInteract()
    {
        PlayerProxy.motor.freeze = true;

        // The camera turn starts at once when TryStart began a conversation; with none begun,
        // OnConversationEnd never comes, so the player is released here.
        TryStart(null);
        if (!global::PixelCrushers.DialogueSystem.DialogueManager.isConversationActive)
        {
            m_interactive.EndInteract();
            PlayerProxy.motor.freeze = false;
            return;
        }
        StartCoroutine(AnimateCameraLookEnter(skipAnimation));
    }

    /// <summary>
    /// Called by Dialogue System.
    /// </summary>
    public void OnConversationEnd()
    {
        m_interactive.EndInteract();

        PlayerProxy.motor.freeze = false;

        StartCoroutine(AnimateCameraLookExit(skipAnimation));
        // The exit coroutine already received the old value as its argument; resetting here makes
        // the next interaction animate by default.
        skipAnimation = false;
    }
    #endregion
    #region Camera

    System.Collections.IEnumerator AnimateCameraLookEnter(bool skipAnimation)
    {
        m_startingRotation = PlayerProxy.camera.transform.rotation;

        // Unscaled time over LOOK_TIME: at 60 frames a second each step adds about 0.0167 / 0.4 ≈
        // 0.042, so the turn takes roughly 24 frames.
        for (float t = 0f; t < 1f; t += Time.unscaledDeltaTime / LOOK_TIME)
        {
            DoCameraLookEnter(skipAnimation, t);

            yield return null;
        }

        // If theres no camera focus, don't bother doing those calcs
            if (_dayItemNPC.conversationFocus == null) skipAnimation = true;

        // Fix SlerpTime
            if (!skipAnimation) SetPlayerRotation();

        // The loop exits before t reaches 1, so this last call applies the curve's end value.
        DoCameraLookEnter(skipAnimation, 1);
    }

    System.Collections.IEnumerator AnimateCameraLookExit(bool skipAnimation)
    {
        PlayerProxy.cameraProxy._dialoguePostFX.weight = 0;

        for (float t = 0f; t < 1f; t += Time.unscaledDeltaTime / base.MarginToAllowTriggerExit)
        {
            DoCameraLookExit(skipAnimation, t);

            yield return null;
        }

        DoCameraLookExit(skipAnimation, 1);
    }

    void DoCameraLookEnter(bool skipAnimation, float t)
    {
        // Transform
            t = _lookCurve.Evaluate(t);

            if (_dayItemNPC.conversationFocus == null) skipAnimation = true;

            if (!skipAnimation)
            {
                // Rotation
                    var source = PlayerProxy.camera.transform;

                    Vector3 relativePos = Vector3.Normalize(_dayItemNPC.conversationFocus.position - source.position);
                    Quaternion targetRotation = Quaternion.LookRotation(relativePos);

                    source.rotation = Quaternion.Slerp(m_startingRotation, targetRotation, t);
            }
        // PostFX
            PlayerProxy.cameraProxy._dialoguePostFX.weight = t;
    }

    void DoCameraLookExit(bool skipAnimation, float t)
    {
        // SmoothStep(1, 0, t) eases the weight from 1 at t = 0 through 0.5 at t = 0.5 down to 0 at
        // t = 1.
        t = Mathf.SmoothStep(1, 0, t);

        PlayerProxy.cameraProxy._dialogueExitPostFX.weight = t;
    }

    // free up player
    void SetPlayerRotation()
    {
        Vector3 a = _dayItemNPC.conversationFocus.position;

        // Using the player's own height flattens the direction so the body turns only about the
        // vertical axis; a focus at (3, 1.7, 4) seen from a motor at the origin gives direction
        // (3, 0, 4).
        a.y = PlayerProxy.motor.transform.position.y;

        Quaternion rotation = Quaternion.LookRotation(a - PlayerProxy.motor.transform.position);

        PlayerProxy.motor.transform.rotation = rotation;

        PlayerProxy.motor.OverrideLocomotion(Vector3.zero);

        EVVENEX.Internal.MouseLook.ForceRotation();
    }

    // face player
    public void FacePlayer()
    {
        var thisPosition = transform.position;
        var playerPosition = PlayerProxy.camera.transform.position;

        // Flattening to the camera's height keeps the object upright while it turns toward the
        // player.
        thisPosition.y = playerPosition.y;

        var direction = playerPosition - thisPosition;
        
        transform.rotation = Quaternion.LookRotation(direction);
    }
    #endregion
}
