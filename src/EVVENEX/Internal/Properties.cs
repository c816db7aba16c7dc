/*
 * Central container for one character: it owns every settings and behaviour object, initializes
 * the behaviours against the controlling J23Control, and runs three lists of CharacterBehaviour in
 * passes the caller invokes (override, modifier and post), plus an animation pass over all three.
 * Each group can be switched off by a lock flag set through LockProperties and UnlockProperties.
 * LocomotionControl and MouseLook reach every other object through parent.properties, so these
 * fields are state shared across the whole controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EVVENEX.Internal {
    [Serializable]
    public class Properties {

        /// <summary>
        /// Names one or more of the three behaviour groups; combined values set several lock flags
        /// at once in ChangePropertyLock.
        /// </summary>
        public enum LockType {
            Overrides,
            Modifiers,
            Post,
            OverridesAndModifiers,
            ModifiersAndPost,
            OverridesAndPost,
            Everything

        }

        /// <summary>
        /// Character and collisions are plain data; character.controller must be assigned before
        /// Initialize, since locomotion.Init reads its slopeLimit.
        /// </summary>
        public Character character = new Character();
        public Signals signals = new Signals();
        public CameraAnimation cameraAnim = new CameraAnimation();
        public Collisions collisions = new Collisions();

        /// <summary>
        /// Universal control
        /// </summary>
        public LocomotionControl locomotion = new LocomotionControl();
        /// <summary>
        /// Movement, speedLimits and jump receive no Init; LocomotionControl reads them directly
        /// each frame.
        /// </summary>
        public Movement movement = new Movement();
        public SpeedLimits speedLimits = new SpeedLimits();
        public Jump jump = new Jump();
        public Crouch crouch = new Crouch();
        public Slopes slopes = new Slopes();
        public MovingPlatforms movingPlatforms = new MovingPlatforms();
        public Headbob headbob = new Headbob();
        public Landingbob landingbob = new Landingbob();
        public JumpKick jumpKick = new JumpKick();
        public AirTilt airTilt = new AirTilt();
        public ViewTilt viewTilt = new ViewTilt();
        public FovKick fovKick = new FovKick();
        public Footsteps footsteps = new Footsteps();
        public Interaction interaction = new Interaction();
        /// <summary>
        /// MouseLook.Init stores itself as the static instance used by ForceRotation, so the last
        /// MouseLook initialized is the one forced.
        /// </summary>
        public MouseLook mouseLook = new MouseLook();

        /// <summary>
        /// Bools locks for behaviours
        /// </summary>
        private bool m_lockOverrides;
        /// <summary>
        /// All three locks start false, so every group runs until locked.
        /// </summary>
        private bool m_lockModifiers;
        private bool m_lockPost;

        #region Quick Locomotion and Character Proeprties

        /// <summary>
        /// Overrides the entire grounded behaviour, no other properties will run, including character output, gravity, etc.
        /// </summary>
        private List<CharacterBehaviour> m_locomotionOverrideBehaviours = new List<CharacterBehaviour>();
        /// <summary>
        /// The setter replaces the whole list; the loops below read the property on each iteration,
        /// so a list swapped during a pass is picked up mid-loop.
        /// </summary>
        public List<CharacterBehaviour> locomotionOverrideBehaviours {
            get { return m_locomotionOverrideBehaviours; }
            set { m_locomotionOverrideBehaviours = value; }
        }

        /// <summary>
        /// Modifies existing velocity prior to gravity and animations.
        /// </summary>
        private List<CharacterBehaviour> m_locomotionModifierBehaviours = new List<CharacterBehaviour>();
        public List<CharacterBehaviour> locomotionModifierBehaviours {
            get { return m_locomotionModifierBehaviours; }
            set { m_locomotionModifierBehaviours = value; }
        }

        /// <summary>
        /// Runs after velocity has been applied and includes animations. This is recommented for tweakign view and music
        /// </summary>
        private List<CharacterBehaviour> m_locomotionPostBehaviours = new List<CharacterBehaviour>();
        public List<CharacterBehaviour> locomotionPostBehaviours {
            get { return m_locomotionPostBehaviours; }
            set { m_locomotionPostBehaviours = value;}
        }

        #endregion

        // Initialize locomotion and all character behaviours
        public virtual void Initialize (J23Control parent) {
            // Locomotion is initialized first; it stores the parent and reads
            // properties.character.controller, and mouseLook.Init then needs
            // properties.character.camera, which falls back to Camera.main.
            locomotion.Init(parent);
            cameraAnim.Init(parent);

            mouseLook.Init(parent);
            crouch.Init(parent);
            slopes.Init(parent);
            movingPlatforms.Init(parent);
            fovKick.Init(parent);
            headbob.Init(parent);
            landingbob.Init(parent);
            viewTilt.Init(parent);
            airTilt.Init(parent);
            jumpKick.Init(parent);
            footsteps.Init(parent);
            interaction.Init(parent);
            
        }

        /// <summary>
        /// Quickloop all Character Callbacks Override behaviours
        /// </summary>
        public void UpdateLocomotionOverrideBehaviours () {
            // The index loop re-reads Count on each iteration; while m_lockOverrides is set the
            // whole pass is skipped and no override behaviour updates.
            if(!m_lockOverrides)
                for (int i = 0; i < locomotionOverrideBehaviours.Count; i++) {
                    locomotionOverrideBehaviours[i].Update();
                }
        }

        /// <summary>
        /// Quickloop all Character Callbacks Modify behaviours
        /// </summary>
        public void UpdateLocomotionModifyBehaviours () {
            if(!m_lockModifiers)
                for (int i = 0; i < locomotionModifierBehaviours.Count; i++) {
                    locomotionModifierBehaviours[i].Update();
                }
        }

        /// <summary>
        /// Quickloop all Character Callbacks Post behaviours
        /// </summary>
        public void UpdateLocomotionPostBehaviours () {
            if(!m_lockPost)
                for (int i = 0; i < locomotionPostBehaviours.Count; i++) {
                    locomotionPostBehaviours[i].Update();
                }
        }

        /// <summary>
        /// Quickloop all Character Callbacks Animation behaviours
        /// </summary>
        public void ApplyBehaviourAnimations () {
            // Visits overrides, then modifiers, then post; each group's lock skips its
            // AnimationUpdate as well as its Update.
            if(!m_lockOverrides)
                for (int i = 0; i < locomotionOverrideBehaviours.Count; i++) {
                    locomotionOverrideBehaviours[i].AnimationUpdate();
                }

            if(!m_lockModifiers)
                for (int i = 0; i < locomotionModifierBehaviours.Count; i++) {
                    locomotionModifierBehaviours[i].AnimationUpdate();
                }

            if(!m_lockPost)
                for (int i = 0; i < locomotionPostBehaviours.Count; i++) {
                    locomotionPostBehaviours[i].AnimationUpdate();
                }
        }

        /// <summary>
        /// Lock and unlock only write true or false, with no count kept, so one UnlockProperties
        /// call undoes any number of earlier locks on the same group.
        /// </summary>
        public void LockProperties (LockType lockType) { ChangePropertyLock(lockType, true); }
        public void UnlockProperties (LockType lockType) { ChangePropertyLock(lockType, false); }
        /// <summary>
        /// Writes isLock into each flag the type names and leaves the others untouched: locking
        /// Everything and then unlocking Post leaves overrides and modifiers locked. A value
        /// outside the enum matches no case and changes nothing.
        /// </summary>
        private void ChangePropertyLock (LockType lockType, bool isLock) {
            switch (lockType) {
                case LockType.Overrides:
                    m_lockOverrides = isLock;
                    break;
                case LockType.Modifiers:
                    m_lockModifiers = isLock;
                    break;
                case LockType.Post:
                    m_lockPost = isLock;
                    break;
                case LockType.OverridesAndModifiers:
                    m_lockOverrides = isLock;
                    m_lockModifiers = isLock;
                    break;
                case LockType.ModifiersAndPost:
                    m_lockModifiers = isLock;
                    m_lockPost = isLock;
                    break;
                case LockType.OverridesAndPost:
                    m_lockOverrides = isLock;
                    m_lockPost = isLock;
                    break;
                case LockType.Everything:
                    m_lockOverrides = isLock;
                    m_lockModifiers = isLock;
                    m_lockPost = isLock;
                    break;
            }
        }
    }
}
