using UnityEngine;
using AM;
using AM.GameManagement;
using InputManagement = AM.GameManagement.InputManagement;

namespace EVVENEX.Internal {
    /// <summary>
    /// Per-frame locomotion for one character: reads input, builds a target velocity, blends it
    /// into moveDirection, applies gravity, slides and jumps, then moves the CharacterController
    /// and measures what actually happened.
    /// </summary>
    [System.Serializable]
    public class LocomotionControl {


        #region Variables

        private Vector3 _moveDirection;
        private float _slopeModifier;
        private float _slopeBobModifier;
        private float _fallHeight;
        private float _stepCycle;
        private float _speed;
        private float _slideLimit;
        private bool _isSliding;
        private bool _onOverride;
        private bool _grounded;
        private bool _wantsRunning;
        private bool _isRunning;

        /// <summary>
        /// Must be set by Init before Update runs, because every properties lookup goes through it.
        /// </summary>
        private J23Control m_parent;

        // Controller data
        private Vector3 m_moveInput;
        private Vector3 m_moveDesired;
        private Vector3 m_moveDesiredLast;
        private Vector3 m_moveDesiredContinuity;
        private Vector3 m_slideCumulative;
        private Vector3 m_checkNormal;
        private bool m_falling;
        /// <summary>
        /// Holds the world height at the top of the current fall. A negative value means no top is
        /// recorded yet, and landing sets it back to -1.
        /// </summary>
        private float m_fallTopPosition = -1f;

        #endregion

        #region Properties

        public Vector3 moveDirection {
            get { return _moveDirection; }
            set { _moveDirection = value; }
        }
        public float slopeModifier {
            get { return _slopeModifier; }
            set { _slopeModifier = value; }
        }
        public float slopeBobModifier {
            get { return _slopeBobModifier; }
            set { _slopeBobModifier = value; }
        }
        public float fallHeight {
            get { return _fallHeight; }
            set { _fallHeight = value; }
        }
        public float stepCycle {
            get { return _stepCycle; }
            set { _stepCycle = value; }
        }
        public float speed {
            get { return _speed; }
            set { _speed = value; }
        }
        public float slideLimit {
            get { return _slideLimit; }
            set { _slideLimit = value; }
        }
        public bool isSliding {
            get { return _isSliding; }
            set { _isSliding = value; }
        }
        public bool onOverride {
            get { return _onOverride; }
            set { _onOverride = value; }
        }
        public bool grounded {
            get { return _grounded; }
            set { _grounded = value; }
        }
        public bool wantsRunning {
            get { return _wantsRunning; }
            set { _wantsRunning = value; }
        }
        public bool isRunning {
            get { return _isRunning; }
            set { _isRunning = value; }
        }
        private Properties properties {
            get { return m_parent.properties; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads controller.slopeLimit, so properties.character.controller must already be
        /// assigned.
        /// </summary>
        public void Init (J23Control parent) {
            // assign monobehaviour class
            m_parent = parent;
            // speed manipulator
            speed = 1f;
            // slope angle
            slideLimit = properties.character.controller.slopeLimit;

        }
        #endregion

        #region EVVENEX Updates

        Transform transform {
            get { return m_parent.transform; }
        }

        // Called in LateUpdate, time overrides
        public void Update () {
            // The order matters. GetMovementInput scales speed, GetDesiredMovement uses that
            // speed, and ApplyMovement sets grounded for the next frame's steps. speed is
            // multiplied rather than assigned, so it must be back at 1 (see Reset) before each
            // call or the factor compounds.
            GetMovementInput();
            // While airborne the target is capped at max(last grounded target, 15% of speed). At
            // speed 1.5 that still allows at least 0.225 m/s of air control after a standing jump.
            GetDesiredMovement();
            ApplyDesired();
            ApplyGravity();
            ApplyMovement();
        }

        public void Reset () {
            slopeModifier = 1f;
            slopeBobModifier = 1f;
            speed = 1f;
            onOverride = false;
        }

        #endregion

        #region Desired Movement

        // Grab directional input and calculate impact on velocity
        private void GetMovementInput () {
            // Get Input
            m_moveInput.x = InputManagement.GlobalInput.moveHorizontal;
            // Direction is kept, magnitude is capped at 1 and then squared. A half-tilted stick
            // (0.5) gives 0.25, and a diagonal key press (1,0,1) with magnitude 1.41 gives 1, so
            // diagonals are not faster.
            m_moveInput.z = InputManagement.GlobalInput.moveVertical;
            
            // convert Left Analogue Senisitivity with power curve
            if (m_moveInput != Vector3.zero) {
                // magnitude and normalization
                float magnitude = m_moveInput.magnitude;
                m_moveInput = m_moveInput / magnitude;
                magnitude = Mathf.Min(1f, magnitude);
                // exponential curve
                magnitude = Mathf.Pow(magnitude, 2);
                // seocond normalize
                m_moveInput = m_moveInput * magnitude;
            }
            // does the player have toggle running
            if(properties.movement.runToggle) {
                // Checked even when not moving, so running can be toggled while standing still.
                SetRunInputToggle();
            }
            // if the player is enabled and they are moving
            if (properties.movement.enabled && m_moveInput != Vector3.zero) {

                if (!properties.movement.runToggle)
                    SetRunInput();

                // The run state only changes on the ground, so a jump keeps the state it had at
                // takeoff.
                if (grounded)
                    isRunning = wantsRunning;
                    
                // Example: with speed at 1 and running, speed becomes 2.85.
                speed *= isRunning ? properties.movement.runSpeed : properties.movement.walkSpeed;
                
            } else
                speed *= properties.movement.walkSpeed;
        }

        // Grab the appropriate Input
        private void SetRunInput () {
            SetRunInputHold();
        }

        // Hold to run
        private void SetRunInputHold () {
            wantsRunning = InputManagement.GlobalInput.run;
        }

        // Toggle to run
        private void SetRunInputToggle () {
            if (InputManagement.GlobalInput.runDown)
                wantsRunning = !wantsRunning;
        }

        // Calculate and choose how to move
        private void GetDesiredMovement () {
            // modify velocity with input direction, normalize and include external forces
            m_moveDesired = transform.TransformDirection(ApplySpeedLimits(m_moveInput) * speed) + m_moveDesiredContinuity;
            // if we're not on the ground, don't let desired speed change
            if (!grounded) {
                // always get the best last 
                float maxAirSpeed = Mathf.Max(m_moveDesiredLast.magnitude, speed * 0.15f);
                // reapply jump speed
                m_moveDesired = Vector3.ClampMagnitude(m_moveDesired, maxAirSpeed);
            }
            else {
                // save off last vector
                m_moveDesiredLast = m_moveDesired;
            }
        }

        // Apply to existing velocity based on gameplay preferences
        private void ApplyDesired () {
            if (_onOverride)
                return;

            // Turns the target onto the ground plane at the same magnitude, so speed does not drop
            // on slopes.
            if (grounded)
                m_moveDesired = AdjustGroundVelocityToNormal(m_moveDesired, properties.collisions.groundNormal);

            // Velocity mode: the change per frame is capped at acceleration × deltaTime. At 15 and
            // 0.02 s that is 0.3 m/s, so reaching 1.5 m/s from rest takes 5 frames.
            if (properties.movement.useVelocity) {
                // velocity influence components
                float accel = (grounded ? properties.movement.groundAcceleration : properties.movement.airAcceleration) * Time.deltaTime;
                Vector3 velAccel = m_moveDesired - _moveDirection;
                if (velAccel.sqrMagnitude > accel * accel)
                    velAccel = velAccel.normalized * accel;

                // No vertical acceleration while in the air
                if (!grounded) {
                    // In the air only horizontal steering is blended; vertical speed belongs to
                    // gravity and jumps.
                    velAccel.y = 0;
                }

                _moveDirection += velAccel;
            }
            else {
                // Constant mode snaps to the target but keeps the current vertical speed.
                float vertVel = _moveDirection.y;
                _moveDirection = m_moveDesired;
                _moveDirection.y = vertVel;
            }
        }

        // Gravity, jump handlers and fall tracker
        private void ApplyGravity () {
            // Apply gravity	
            if (grounded) {
                // Decay default gravity and player slide
                DoSlide();
                // Any upward speed is dropped while grounded, then one frame of gravity presses
                // down to keep contact.
                _moveDirection.y = Mathf.Min(_moveDirection.y, 0) - properties.movement.gravity * Time.deltaTime;
            }
            else {
                // Only on the first airborne frame: leftover downward ground push is cleared, so
                // walking off a ledge starts the fall from zero.
                if (!m_falling) {
                    m_falling = true;
                    _moveDirection.y = Mathf.Max(_moveDirection.y, 0);
                }

                // Air overhan check
                AirOverheadCheck();

                _moveDirection.y -= properties.movement.gravity * Time.deltaTime;
                // Track down
                if (_moveDirection.y < 0 && m_fallTopPosition < 0) {
                    // The top is recorded on the first frame of descent; landing turns it into
                    // fallHeight.
                    m_fallTopPosition = transform.position.y;
                }
            }

            // Jump
            JumpHandler();
        }

        // Does the player want to jump?
        private void JumpHandler () {
            if (properties.jump.enabled && properties.jump.active) {
                JumpInput();
                if (properties.jump.wantsJump) {
                    // A request only fires on the ground; otherwise it waits until it times out.
                    if (grounded) {
                        // We can jump
                        properties.signals.hasJump = true;
                        properties.jump.wantsJump = false;
                        properties.jump.onJump = true;

                        // calculate actual jump height
                        properties.jump.jumpHeightActual = GetActualJumpHeight(properties.jump.jumpHeight, properties.movement.gravity);

                        // store forward speed
                        m_moveDesiredContinuity = m_moveDesired;

                        // reset Y speed
                        _moveDirection.y = 0;

                        // On a slide, the launch direction is halfway between the slope normal and
                        // straight up.
                        _moveDirection += (grounded && _isSliding ? Vector3.Slerp(properties.collisions.groundNormal, Vector3.up, 0.5f) : Vector3.up) * properties.jump.jumpHeightActual;
                    }
                }
            }
        }

        private void JumpInput () {
            // Get lastframe state	
            bool lastFrame = properties.jump.inputHeld;
            // Set this as defaut to false 
            properties.jump.inputHeld = false;
            // If this is true and input is false then we know the player has initiated their sequence
            if (!lastFrame && properties.jump.inputHeld) {
                // Jump ready? We're on the ground? Any outside signals to skip bunny window?
                if (!properties.jump.disableBunnyhop || !properties.jump.onJump && (Time.time > properties.jump.bunnyHopTime)) {
                    properties.jump.wantsJump = true;
                    // A request stays valid for 0.125 s, so a press made just before touching down
                    // can still fire.
                    properties.jump.inputTime = Time.time + 0.125f;
                }
            }
            // Time out a jump request
            if (Time.time > properties.jump.inputTime) {
                // time to release the jump
                properties.jump.wantsJump = false;
            }
        }

        // Apply
        private void ApplyMovement () {
            if (_onOverride)
                return;

            // Used after Move to measure the real displacement, including clipping against
            // geometry.
            Vector3 previousPosition = transform.position;
            Vector3 verticalMotion = Vector3.zero;

            // Player is grounded and wants to move down by up to the stepOffset value to stick the player to the ground while going down slightly sloped
            // surfaces (aka DOWNHILL) or while traveling from higher terrains to lower terrains. If we didn't do this, the player would lose contact with
            // the ground due to gravity, thus, losing ground friction, allowing to slide along the terrain due to the slope.
            if (grounded && !properties.signals.hasJump &&
                Physics.Raycast(
                        transform.position + moveDirection * Time.deltaTime, Vector3.down,
                        (properties.character.controller.height * 0.5f) + properties.character.controller.skinWidth + properties.character.controller.stepOffset,
                        properties.character.collisionLayers)) {

                // Skipped on the jump frame, so the downward snap cannot cancel the takeoff.
                verticalMotion -= properties.character.controller.stepOffset * Vector3.up;
            }

            // Save Last Frame
            bool groundedLast = grounded;

            // Apply
            grounded = (properties.character.controller.Move(_moveDirection * Time.deltaTime + verticalMotion) & CollisionFlags.Below) != 0;

            // Store velocity before clip
            Vector3 walkVelBeforeClip = new Vector3(_moveDirection.x, 0f, _moveDirection.z);
            // The measured velocity below includes the stepOffset snap, so the pre-clip values are
            // kept for comparison.
            float yVelBeforeClip = _moveDirection.y;

            // Calculating _moveDirection after clip
            if (Time.deltaTime != 0)
                _moveDirection = (transform.position - previousPosition) / Time.deltaTime;

            Vector3 walkVelAfterClip = new Vector3(_moveDirection.x, 0f, _moveDirection.z);
            float yVelAfterClip = _moveDirection.y;

            // Re-applying pre-clip _moveDirection if the player didn't actually move,
            // not doing so often causes the flickering (stop and restart) movement effect while descending some stairs
            if (walkVelBeforeClip == Vector3.zero)
                _moveDirection = new Vector3(0f, _moveDirection.y, 0f);
            else {
                // simulating perfect friction effect
                float scale = Vector3.Dot(walkVelAfterClip, walkVelBeforeClip) / walkVelBeforeClip.sqrMagnitude;

                // Keeps the intended direction, scaled by how much of it got through, clamped to
                // 0..1. Wanting (2,0,0) and moving (1,0,1) gives 2/4 = 0.5, so the result is
                // (1,0,0): sideways deflection is dropped and speed never exceeds intent.
                _moveDirection = walkVelBeforeClip * Mathf.Clamp01(scale) + _moveDirection.y * Vector3.up;
            }

            // Account for changes on vertical moveDirection while not moving
            if (yVelAfterClip < yVelBeforeClip - 0.1f) {
                // A drop of more than 0.1 (such as the snap down a step) is not taken as real
                // falling speed.
                _moveDirection.y = yVelBeforeClip;
            }

            // probably highly unreliable
            if (grounded && m_falling) {
                OnLanding();
                // Example: top at 10 and landing at 7 gives a fallHeight of 3.
                _fallHeight = m_fallTopPosition - transform.position.y;
                m_fallTopPosition = -1f;
            }

            // Apply Stepcycle as after the character controller is fine with movement
            if (grounded) {
                // Accumulates distance moved and wraps after 1. At 2.85 m/s and 0.02 s that is
                // 0.057 per frame, about 18 frames per cycle.
                _stepCycle += _moveDirection.magnitude * Time.deltaTime;

                if (_stepCycle > 1) {
                    _stepCycle = 0;
                }
            }
        }

        #endregion

        #region Utilities
        // directional speed reducer
        private Vector3 ApplySpeedLimits (Vector3 desiredVelocity) {
            // X is reduced by the strafe factor. Z is only reduced when moving backwards: running
            // back at -1 gives -0.65.
            if (!properties.speedLimits.enabled)
                return desiredVelocity;

            // X is always strafing
            desiredVelocity.x = desiredVelocity.x * (isRunning ? properties.speedLimits.runStrafe : properties.speedLimits.walkStrafe);

            // Z is either backwards or forwards
            if (desiredVelocity.z <= 0)
                desiredVelocity.z = desiredVelocity.z * (isRunning ? properties.speedLimits.runBack : properties.speedLimits.walkBack);

            return desiredVelocity;
        }

        // Helper method for ground collision
        private Vector3 AdjustGroundVelocityToNormal (Vector3 hVelocity, Vector3 groundNormal) {
            Vector3 sideways = Vector3.Cross(Vector3.up, hVelocity);
            // Zero input gives zero, since both cross products vanish and normalizing a zero
            // vector stays zero.
            return Vector3.Cross(sideways, groundNormal).normalized * hVelocity.magnitude;
        }

        // Simple slide off effect
        private void DoSlide () {

            // Runs before gravity each grounded frame. When not sliding, the accumulated slide is
            // cleared.
            _isSliding = SlideCheck();
            if (_isSliding) {
                // Horizontal and along the slope's contour. Cross with the normal again gives the
                // downhill direction.
                Vector3 slopeVelocity = Vector3.Cross(Vector3.up, properties.collisions.groundNormal);
                Vector3 grnAdjust = Vector3.Cross(slopeVelocity, properties.collisions.groundNormal).normalized;
                // An extra downward bias keeps the character pressed into the slope.
                grnAdjust.y -= 0.25f;

                // on fall we have to solidify our thoughts
                if (m_falling)
                    m_slideCumulative = grnAdjust * Mathf.Abs(moveDirection.y);
                else
                    m_slideCumulative += grnAdjust * properties.movement.gravity * Time.deltaTime;

                // Only the across-slope part of the current motion survives; the rest is replaced
                // by the slide.
                moveDirection = m_slideCumulative + Vector3.Project(moveDirection, slopeVelocity);
            }
            else
                m_slideCumulative = Vector3.zero;
        }

        // Check you haven't slid off
        private bool SlideCheck () {
            if (Vector3.Angle(properties.collisions.groundNormal, Vector3.up) > slideLimit) {

                // Slide a bit further before impact
                Vector3 slideEndPos = properties.collisions.contactPoint + (properties.collisions.groundNormal.normalized * properties.character.controller.skinWidth);
                // Casts down from the contact point, pushed out by skinWidth, for one radius. With
                // no hit the character is at an edge and counts as sliding. The hit is written
                // into properties.collisions.hit.
                if (!Physics.Raycast(slideEndPos, Vector3.down, out properties.collisions.hit, properties.character.controller.radius, properties.character.collisionLayers)) {
                    
                    // Since the player was sliding, they're not hitting the ground
                    // which means we're about to fall off
                    Debug.DrawRay(slideEndPos, Vector3.down * properties.character.controller.radius, Color.red);
                    return true;
                }
                // After the player has properly stopped impacting the ground, return and determine if we're sliding
                return Vector3.Angle(properties.collisions.hit.normal, Vector3.up) > slideLimit;
            }
            // The slope is not steep enough to slide
            return false;
        }

        // Simple overhead check for interrupted jumps or crouching
        private void AirOverheadCheck () {
            // Uses the flags from the last Move. Hitting a ceiling while rising stops upward speed
            // at once.
            if (moveDirection.y > 0) {
                if ((properties.character.controller.collisionFlags & CollisionFlags.Above) != 0) {
                    _moveDirection.y = 0;
                    properties.signals.hasOverheadCollision = true;
                }
            }
        }

        // Travels approximate height for character traveling up then coming down in metres
        public float GetActualJumpHeight (float height, float gravity) {
            // Launch speed v = √2·√h·√g. For h 1.1 and g 12 this is about 5.14 m/s, a speed rather
            // than a height.
            return 1.41429f * Mathf.Sqrt(height) * Mathf.Sqrt(gravity);
        }

        // Logic for first-time landing on terrain
        private void OnLanding () {
            // jump specific land logic
            if (properties.jump.enabled)
                JumpLanding();

            // player is no longer falling and has been considered landed
            m_falling = false;

            // Check if we are to call this the first time
            if (!properties.signals.skipNextLandingCall)
                properties.signals.hasLanded = true;
            else
                properties.signals.skipNextLandingCall = false;

            // reset
            m_moveDesiredContinuity = Vector3.zero;
        }

        // Once per landing cycle, this will bypass the bunnyhop interval restricting
        private void JumpLanding () {
            // allow new jump again
            properties.jump.onJump = false;
            // Landing blocks the next jump for 0.1 s.
            if (properties.jump.disableBunnyhop)
                // add delay before jump again
                properties.jump.bunnyHopTime = Time.time + 0.1f;
        }

        #endregion
    }
}
