/*
 * Drives a CharacterController-based player. Awake sets up the Properties bundle, publishes the
 * motor and camera through PlayerProxy's static slots, and snaps the body onto the ground below.
 * Each Update checks pause, the pause input and freeze, then runs override behaviours. Unless
 * controls are locked, it next runs modifier behaviours, a signal reset and the locomotion update.
 * It finishes with post behaviours, behaviour animations and the camera animation. Collision
 * callbacks feed collision data and moving-platform tracking, and public setters let other code
 * override velocity or move the character.
 */
using EVVENEX.Internal;
using UnityEngine;

namespace EVVENEX
{
    [RequireComponent(typeof(CharacterController))]
    public class J23Control : MonoBehaviour
    {
        [Space]
        public CameraProxy cameraProxy;
        public FMODUnity.StudioEventEmitter _shudderEmitter;
        
        public Properties properties = new Properties();

        public void Awake()
        {
            // Runs before properties.Initialize, so the nudge and rayDistance are in place first.
            InitializeParameters();
            properties.Initialize(this);
            PlayerProxy.motor = this;
            PlayerProxy.camera = properties.character.camera;
            PlayerProxy.studioListener = properties.character.camera.GetComponent<FMODUnity.StudioListener>();
            PlayerProxy.cameraProxy = cameraProxy;
            
            AnchorController();
            EVVENEX.Internal.MouseLook.ForceRotation();
        }

        public void AnchorController()
        {
            // Casts down up to twice the controller height, ignoring triggers; with no hit, the
            // position is left unchanged.
            if (Physics.Raycast(transform.position, -Vector3.up, out RaycastHit hit, properties.character.controller.height * 2f, properties.character.collisionLayers, QueryTriggerInteraction.Ignore))
            {
                // Puts the capsule centre half a height plus the skin width above the hit, for
                // example 1.08 for height 2 and skin 0.08. It also flags skipNextLandingCall for
                // this placement.
                transform.position = hit.point + Vector3.up * ((properties.character.controller.height * 0.5f) + properties.character.controller.skinWidth);
                properties.signals.skipNextLandingCall = true;
            }
        }

        public bool lockControls
        {
            get => properties.signals.lockControls;
            set => properties.signals.lockControls = value;
        }
        
        public bool freeze
        {
            get => properties.signals.freeze;
            set => properties.signals.freeze = value;
        }
        
        public bool pause => AM.GameManagement.GameManager.gamePaused;

        private void InitializeParameters()
        {
            // staves off bad Y corrections after the game has started
            properties.character.controller.Move(transform.forward * 0.0001f);

            // Half the height plus the radius; for example, height 2 and radius 0.5 give 1.5.
            properties.collisions.rayDistance = (properties.character.controller.height * 0.5f) + properties.character.controller.radius;
        }

        public void Update()
        {
            if (pause) return;
            // Pressing pause pauses the game and returns, so nothing else runs that frame; after
            // that, the check above skips each later frame while paused.
            if (AM.GameManagement.InputManagement.GlobalInput.pauseDown)
            {
                AM.GameManagement.GameManager.PauseGame();
                return;
            }            
            // Freeze skips locomotion and animation, but not the pause handling above.
            if (freeze) return;

            // Override behaviours run even while controls are locked.
            UpdateLocomotionOverride();
            
            if (!lockControls)
            {
                UpdateLocomotionModify();
                // In both branches, signals are reset after the modify pass but before
                // locomotion.Update.
                properties.signals.Reset();
                properties.locomotion.Update();
            }
            else
            {
                properties.signals.Reset();
            }
            
            UpdateLocomotionAnimatorOnly();
            ApplyLocomotionAnimators();
        }

        private void UpdateLocomotionOverride()
        {
            properties.UpdateLocomotionOverrideBehaviours();
        }

        /// <summary>
        /// Do locomotion modification passes here.
        /// </summary>
        private void UpdateLocomotionModify()
        {
            ResetMoveModifiers();
            properties.UpdateLocomotionModifyBehaviours();
        }

        private void ResetMoveModifiers()
        {
            properties.jump.jumpModifier = 1f;
            properties.locomotion.Reset();
        }

        /// <summary>
        /// Apply animator-only updates here.
        /// </summary>
        private void UpdateLocomotionAnimatorOnly()
        {
            properties.UpdateLocomotionPostBehaviours();
        }

        private void ApplyLocomotionAnimators()
        {
            properties.ApplyBehaviourAnimations();
            // Camera animation is applied and then reset each frame.
            properties.cameraAnim.Update();
            properties.cameraAnim.Reset();
        }

        private void OnControllerColliderHit(ControllerColliderHit hit)
        {
            properties.collisions.OnControllerColliderHit(hit);
            
            // Only contacts whose ground normal points upward (y > 0) update the moving platform,
            // and only while that system is enabled and active.
            if (properties.collisions.groundNormal.y > 0f 
                && properties.movingPlatforms.enabled 
                && properties.movingPlatforms.active)
                properties.movingPlatforms.NewPlatformPosition();
        }
        
        /// <summary>
        /// Force set the velocity of the locomotion system.
        /// </summary>
        public void OverrideLocomotion(Vector3 velocity)
        {
            // Sets the velocity and the override flag together.
            properties.locomotion.moveDirection = velocity;
            properties.locomotion.onOverride = true;
        }

        
        /// <summary>
        /// Set the position of the character
        /// </summary>
        public void SetLocation(Transform location)
        {
            SetLocation(location.position);
            SetRotation(location.rotation);
        }

        /// <summary>
        /// Set the position of the character
        /// </summary>
        public void SetLocation(Vector3 position)
        {
            // Treats the position as the feet point and lifts it as AnchorController does, for
            // example by 1.08 for height 2 and skin 0.08.
            position.y += (characterController.height * 0.5f) + characterController.skinWidth;
            transform.position = position;
        }

        /// <summary>
        /// Set the rotation of the character
        /// </summary>
        public void SetRotation(Quaternion rotation)
        {
            // ForceRotation is called after the transform changes, as it is in Awake.
            transform.rotation = rotation;
            MouseLook.ForceRotation();
        }
        
        public CharacterController characterController => properties.character.controller;
    }
}
