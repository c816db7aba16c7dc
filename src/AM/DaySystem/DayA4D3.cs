/*
 * Runs one scripted day as a chain of scene steps: it sets up the party, then walks the player
 * through drinks, sitting down, elevator rides, the gun, a shooting choice and a drowning
 * sequence, and each branch ends in EndDay. Every public step logs when DayManager.showDebug is on
 * and forwards to a private Do method on the static s_instance, so calls on any component copy
 * reach the active day. Later steps are started either by the previous coroutine or by calls from
 * outside this class. The steps share the player's camera transform, the motor's freeze flag and a
 * saved camera pose for the drowning. Static Debug wrappers expose the same steps as console
 * commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AM.Audio;
using AM.GameManagement.InputManagement;
using AM.Interactives;
using AM.UI;
using PixelCrushers.DialogueSystem;
using UnityEngine;

namespace AM.DaySystem
{
	public class DayA4D3 : Day
	{
		/// <summary>
		/// Assigned in DoInitializeDay. Every public step and every console wrapper dereferences
		/// it, so any of them called before the day is initialized throws a NullReferenceException.
		/// </summary>
		private static DayA4D3 s_instance;

		// --- Properties

		[Header( "Overheads" )]
		public Day _nextDay;
		
		public DayItem _ledger;
		
		public InteractiveMap _map;

        [Header( "Kara" )]
        public DayItemNPC _kara;

        public Transform _karaSpawn;
        public string _karaAnimation;
        public string _karaConversation;

        [Header( "NPCs - Sylvia" )]
        public DayItemNPC _sylvia;

        public Transform _sylviaSpawn;
        public string _sylviaAnimation;
        public string _sylviaConversation;

        [Header( "NPCs - Betty" )]
        public DayItemNPC _betty;

        [Header( "Party" )]

        public DayItem _corridorDoors;

        public DayItem _oldElevatorPanel;
        public DayItem _elevatorTopPanel;
        public DayItem _elevatorBottomPanel;

        public Transform _elevatorTopSpawn;
        public Transform _elevatorBottomSpawn;

        [Space]

        public DayItem _partySetpiece;
        public DayItem _partySitdownTrigger;

        public Transform _playerPartyRelocate;
        public Transform _bettyPartyRelocate;
        public string _bettyPartyConversation;
        public string _bettyPartyAnimation;

        public float _sitdownTime;
        public Transform _sitdownTarget;

        public DayItem _partyDrink;

        [Header( "Dommy Sylvia" )]
        public float _openingDelayTime = 5.0f;

        [Header( "Gun" )]
        public DayItem _gunCollectible;

        [Header("Shooting")]
        public DayItem _lobbyJumps;

        public DayItem _exteriorJumps;

        public Transform _karaShootingLocation;
        public string _karaShootingAnimation;

        public Transform _sylviaShootingLocation;

        public string _sylviaShootingAnimation;

        public string _shootingConversation;
        public DayItem _shootingConversationTrigger;

        public DayItem _bettySaltSetpiece;
        public DayItem _bunkBurnSetpiece;

        [Header("Drowning")]
        public Transform _playerDrowningRelocate;

        public Transform _karaDrowningLocation;

        public string _karaDrowningConversation;

        public string _karaDrowningAnimation;

        public Animator _drowningAnimator;

        [Space]
        public Transform _drowningCameraLock;

        public Transform _drowningCameraLock2;

        public DayItem _drowningSetpiece;
        public string _drowningKaraTrigger;
        public string _drowningTentaclesTrigger;
        public string _drowningSylviaTrigger;
        /// <summary>
        /// Camera pose captured by DoStartDrowning before the camera is locked, and restored by
        /// DoStartDrowningConversation, so the two must run in that order.
        /// </summary>
        private Vector3 m_drowningCameraPos;
        private Quaternion m_drowningCameraRot;
        /// <summary>
        /// Dialogue Lua variable that DoInitializeDay sets to true at the start of the day.
        /// </summary>
        private const string DOOR_VAR = "Global/Doors";

        public Transform _bedroomCameraFrom;
        public Transform _bedroomCameraTo;

        public Animator _sitdownAnimator;

        public Transform _playerBeachLocation;

        /// <summary>
        /// Current ghost line index, written to GHOST_LINE_VAR by DoNewGhostLine; it starts at 0
        /// but is incremented before its first write.
        /// </summary>
        private int m_ghost0;
        private int m_ghost1 = -1;
        private int m_ghost2 = -1;
        private int m_ghost3 = -1;
        /// <summary>
        /// Size of the ghost line cycle: DoNewGhostLine only writes values 0 to 7.
        /// </summary>
        private const int GHOST_RANGE = 8;
        private const string GHOST_LINE_VAR = "A4/D3/GhostLine";

        public DayItem _gunSetpiece;

        public Animator _gunSetpieceAnimator;

        public Transform _gunSetpieceCameraMount;

		/// <summary>
		/// s_instance is set before anything that forwards through it. GetThisPartyStarted runs
		/// last and moves the player to _playerPartyRelocate, so that is where the player ends up,
		/// not _playerSpawn.
		/// </summary>
		protected override void DoInitializeDay()
		{
			DayManager.jumpDay = false;
			s_instance = this;
			_map.Refresh();
			PlayerProxy.motor.SetLocation( _playerSpawn );
			_gunCollectible.SetActive( true );
			_lobbyJumps.SetActive( false );
			_exteriorJumps.SetActive( false );
			_ledger.SetActive( true );
			DialogueLua.SetVariable( DOOR_VAR, true );
			Stings.Play( Sting.A4D3PartyDayStart );
            GetThisPartyStarted();
		}

		/// <summary>
		/// Hands DayManager the day assigned in the inspector as the one that follows.
		/// </summary>
		protected override Day DoNextDay()
		{
			return _nextDay;
		}

		public override void CloseDay()
		{
		}

		/// <summary>
		/// Same pattern as every public step below: optional debug log, then the real work on
		/// s_instance.
		/// </summary>
		public void OpeningConversation()
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/OpeningConversation" );
			s_instance.DoOpeningConversation();
		}

		/// <summary>
		/// Console entry point; the arguments are ignored and the returned string is the command's
		/// name.
		/// </summary>
		public static string DebugOpeningConversation( params string[] args )
		{
			s_instance.OpeningConversation();
			return "OpeningConversation";
		}

		/// <summary>
		/// The motor stays frozen after this; nothing in this method or its coroutine unfreezes it.
		/// </summary>
		private void DoOpeningConversation()
		{
            _sylvia.Set( _sylviaSpawn, _sylviaConversation, _sylviaAnimation );

            StartCoroutine( DelayOpeningConversation() );
            PlayerProxy.motor.freeze = true;
        }

		/// <summary>
		/// Holds the camera at the bedroom start pose, then pans it to the end pose and hands off
		/// to Sylvia's dialogue.
		/// </summary>
		private IEnumerator DelayOpeningConversation()
		{
			PlayerProxy.camera.transform.position = _bedroomCameraFrom.position;
			PlayerProxy.camera.transform.rotation = _bedroomCameraFrom.rotation;

            // Counts unscaled time, so the 15-second hold finishes even while Time.timeScale is 0.
            for ( float t = 0.0f; t < 15f; t += Time.unscaledDeltaTime )
                yield return null;

            // Dividing deltaTime by 3 makes t go from 0 to 1 in about three seconds of scaled
            // time. SmoothStep eases both ends of the pan.
            for ( float t = 0.0f; t < 1.0f; t += Time.deltaTime / 3f )
            {
                float smooth = Mathf.SmoothStep( 0.0f, 1.0f, t );
                PlayerProxy.camera.transform.position = Vector3.Lerp( _bedroomCameraFrom.position, _bedroomCameraTo.position, smooth );
                PlayerProxy.camera.transform.rotation = Quaternion.Slerp( _bedroomCameraFrom.rotation, _bedroomCameraTo.rotation, smooth );
				yield return null;
            }
            // The loop stops just short of t = 1, so the camera is snapped to the exact end pose
            // here.
            PlayerProxy.camera.transform.position = _bedroomCameraTo.position;
            PlayerProxy.camera.transform.rotation = _bedroomCameraTo.rotation;

            // Starts Sylvia's conversation from code once the pan has finished, without the player
            // needing to interact.
            _sylvia._dialogueTrigger.RemoteInteract();

            Stings.Play(Sting.A4D3SylviasRoom);
        }

		public void GetThisPartyStarted()
		{
            if ( DayManager.showDebug )
                Debug.Log( "Calling: A4/D3/GetThisPartyStarted" );
            s_instance.DoGetThisPartyStarted();

		}

		private static string DebugGetThisPartyStarted( params string[] args )
		{
			s_instance.GetThisPartyStarted();
			return "GetThisPartyStarted";
		}

		/// <summary>
		/// Swaps the old elevator panel for the top and bottom panels and opens the corridor, so
		/// the party area and the elevator become reachable. Betty is placed at the party with her
		/// party conversation and animation.
		/// </summary>
		private void DoGetThisPartyStarted()
		{
			_corridorDoors.SetActive( true );
			_oldElevatorPanel.SetActive( false );
			_elevatorBottomPanel.SetActive( true );
			_elevatorTopPanel.SetActive( true );

			_partySetpiece.SetActive( true );

			_betty.Set( _bettyPartyRelocate, _bettyPartyConversation, _bettyPartyAnimation );
			PlayerProxy.motor.SetLocation( _playerPartyRelocate );
            Stings.Play( Sting.A4D3PartyStart );
		}

		public void OpenPartyDoor()
		{
            if ( DayManager.showDebug )
                Debug.Log( "Calling: A4/D3/OpenPartyDoor" );
            s_instance.DoOpenPartyDoor();

		}

		private static string DebugOpenPartyDoor( params string[] args )
		{
			s_instance.OpenPartyDoor();
			return "OpenPartyDoor";
		}

		private void DoOpenPartyDoor()
		{
			Stings.Play( Sting.A4D3PartyDoorOpen );
		}

		public void BettyOffersDrinks()
		{
            if ( DayManager.showDebug )
                Debug.Log( "Calling: A4/D3/BettyOffersDrinks" );
            s_instance.DoBettyOffersDrinks();
		}

		private static string DebugBettyOffersDrinks( params string[] args )
		{
			s_instance.BettyOffersDrinks();
			return "BettyOffersDrinks";
		}

		/// <summary>
		/// The drink item only becomes active here, so TakeDrink cannot be reached before Betty
		/// makes the offer.
		/// </summary>
		private void DoBettyOffersDrinks()
		{
			Stings.Play( Sting.A4D3PartyOfferedDrink );
            _partyDrink.SetActive( true );
		}

		public void TakeDrink()
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/TakeDrink" );
			s_instance.DoTakeDrink();
		}

		private static string DebugTakeDrink( params string[] args )
		{
			s_instance.TakeDrink();
			return "TakeDrink";
		}

		/// <summary>
		/// Activates the sitdown trigger only after the drink is taken, which keeps the order
		/// offer, drink, sit.
		/// </summary>
		private void DoTakeDrink()
		{
            _partySitdownTrigger.SetActive( true );
            Stings.Play( Sting.A4D3PartyTakeDrink );
        }

		public void SitDown()
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/SitDown" );
			s_instance.DoSitDown();
		}

		private static string DebugSitDown( params string[] args )
		{
			s_instance.SitDown();
			return "SitDown";
		}

		private void DoSitDown()
		{
			Stings.Play( Sting.A4D3PartySitDown );
			StartCoroutine( SitdownAnimation() );
		}

		/// <summary>
		/// Eases the camera from its current pose to _sitdownTarget over _sitdownTime seconds. It
		/// then plays two animator states while the camera follows, and ends the day. If
		/// _sitdownTime is 0, deltaTime / 0 makes t infinite after the first frame, so the move
		/// becomes a single frame at the start pose.
		/// </summary>
		private IEnumerator SitdownAnimation()
		{
			Vector3 startPos = PlayerProxy.camera.transform.position;
			Vector3 endPos = _sitdownTarget.transform.position;
			Quaternion startRot = PlayerProxy.camera.transform.rotation;
			Quaternion endRot = _sitdownTarget.transform.rotation;

			// Freezes the motor so player input cannot move the body during the scripted move.
			PlayerProxy.motor.freeze = true;
			for ( float t = 0.0f; t < 1.0f; t += Time.deltaTime / _sitdownTime )
			{
				PlayerProxy.camera.transform.position = Vector3.Lerp( startPos, endPos, Mathf.SmoothStep( 0f, 1f, t ) );

				PlayerProxy.camera.transform.rotation = Quaternion.Slerp( startRot, endRot, Mathf.SmoothStep( 0f, 1f, t ) );

				yield return null;
			}

			// From here on, the camera is re-pinned to _sitdownTarget every frame, so any motion
			// of that transform during the animation shows up in the view.
			_sitdownAnimator.enabled = true;

			AttachSitdownAnimator();

			// One frame passes so the state info below belongs to the state the newly enabled
			// animator has entered.
			yield return null;

			// Waits until layer 0's current state reaches one full play (normalizedTime 1.0).
			while ( _sitdownAnimator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f )
			{
				AttachSitdownAnimator();
				yield return null;
			}

			// Moves on to the second state and waits for it in the same way, one frame first and
			// then until normalizedTime reaches 1.0.
			_sitdownAnimator.SetTrigger( "Beach" );

			AttachSitdownAnimator();

			yield return null;

			while ( _sitdownAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f )
			{
				AttachSitdownAnimator();
				yield return null;
			}

			EndDay();
		}

		private void AttachSitdownAnimator()
		{
			PlayerProxy.camera.transform.position = _sitdownTarget.position;
			PlayerProxy.camera.transform.rotation = _sitdownTarget.rotation;
		}

		public void NewGhostLine()
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/NewGhostLine" );
			s_instance.DoNewGhostLine();
		}

		/// <summary>
		/// Steps through the ghost lines cyclically. For example, 6 becomes 7 and is written, while
		/// 7 becomes 8, wraps to 0, and 0 is written.
		/// </summary>
		private void DoNewGhostLine()
		{
			m_ghost0++;
			if ( m_ghost0 >= GHOST_RANGE )
				m_ghost0 = 0;
			DialogueLua.SetVariable( GHOST_LINE_VAR, m_ghost0 );
		}

		public void GoDown()
		{
            if ( DayManager.showDebug )
                Debug.Log( "Calling: A4/D3/GoDown" );
            s_instance.DoGoDown();
		}

		private static string DebugGoDown( params string[] args )
		{
			s_instance.GoDown();
			return "GoDown";
		}

		/// <summary>
		/// GoDown and GoUp share one coroutine and differ only in the target spawn point.
		/// </summary>
		private void DoGoDown()
		{
			StartCoroutine( DoElevatorTravel( _elevatorBottomSpawn ) );
		}

		public void GoUp()
		{
            if ( DayManager.showDebug )
                Debug.Log( "Calling: A4/D3/GoUp" );
            s_instance.DoGoUp();
		}

		private static string DebugGoUp( params string[] args )
		{
			s_instance.GoUp();
			return "GoUp";
		}

		private void DoGoUp()
		{
			StartCoroutine( DoElevatorTravel( _elevatorTopSpawn ) );
		}

		/// <summary>
		/// Hides the teleport behind a full blackout and keeps the player frozen until the fade-in
		/// is done.
		/// </summary>
		private IEnumerator DoElevatorTravel( Transform target )
		{
			Stings.Play( Sting.A4D3ElevatorEnter );

			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = true;
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = 1f;
			PlayerProxy.motor.freeze = true;

			// Holds the blackout for 5 seconds of scaled time before the move.
			for ( float t = 0.0f; t < 5.0; t += Time.deltaTime )
				yield return null;

			// The player is relocated while the screen is fully black.
			PlayerProxy.motor.SetLocation( target );

			// t rises by deltaTime / 0.5, so the blackout weight fades from 1 to 0 in about half a
			// second.
			for ( float t = 0.0f; t < 1.0; t += Time.deltaTime / 0.5f )
			{
				PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = 1f - t;
				yield return null;
			}

			// Turns the effect off and zeroes its weight so it does not linger after the fade,
			// then gives control back.
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = false;
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = 0f;
			PlayerProxy.motor.freeze = false;
			Stings.Play( Sting.A4D3ElevatorExit );
		}

		public void GetGun()
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/GetGun" );
			s_instance.DoGetGun();
		}

		private static string DebugGetGun( params string[] args )
		{
			s_instance.GetGun();
			return "GetGun";
		}

		/// <summary>
		/// Places Kara and Sylvia with the same shooting conversation and turns on the setpieces
		/// and the trigger for ShootingConversation.
		/// </summary>
		private void DoGetGun()
		{
			Stings.Play( Sting.A4D3GetGun );
			_kara.Set( _karaShootingLocation, _shootingConversation, _karaShootingAnimation );
			_sylvia.Set( _sylviaShootingLocation, _shootingConversation, _sylviaShootingAnimation );
			_bettySaltSetpiece.SetActive( true );
			_bunkBurnSetpiece.SetActive( true );
			_shootingConversationTrigger.SetActive( true );
		}

		public void ShootingConversation()
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/ShootingConversation" );
			s_instance.DoShootingConversation();
		}

		private static string DebugShootingConversation( params string[] args )
		{
			s_instance.ShootingConversation();
			return "ShootingConversation";
		}

		private void DoShootingConversation()
		{
			Stings.Play( Sting.A4D3ShootingConversation );

			StartCoroutine( DelayShootingConversation() );
		}

		/// <summary>
		/// Starts Sylvia's side of the shooting conversation one frame after the sting.
		/// </summary>
		private IEnumerator DelayShootingConversation()
		{
			yield return null;
			_sylvia._dialogueTrigger.RemoteInteract();
		}

        /// <summary>
        /// Unlike the other public steps, this one logs nothing. Its console command is
        /// "Day.A4D3.DoGun".
        /// </summary>
        public void PointGunAtSylvia()
        {
            s_instance.DoRaiseGun();
        }

        private static string DebugRaiseGun( params string[] args )
        {
            s_instance.PointGunAtSylvia();
            return "RaiseGun";
        }

        private void DoRaiseGun()
		{
			PlayerProxy.motor.freeze = true;
			StartCoroutine( DelayRaiseGun() );
		}

		/// <summary>
		/// The first step of the gun sequence, which runs as a chain of coroutines, each starting
		/// the next: setpiece animation, first press, "Aim", second press, "Shoot", then the
		/// blackout.
		/// </summary>
		private IEnumerator DelayRaiseGun()
		{
			PlayerProxy.cameraProxy.Whiteout();
			// One frame passes after the whiteout before the camera is moved to the gun mount.
			yield return null;

			PlayerProxy.motor.freeze = true;
			PlayerProxy.camera.transform.position = _gunSetpieceCameraMount.position;
			PlayerProxy.camera.transform.rotation = _gunSetpieceCameraMount.rotation;

			_gunSetpiece.SetActive( true );

			Stings.Play( Sting.A4D3StartShootSylvia );
			StartCoroutine( WaitForGunAnimation() );
		}

		/// <summary>
		/// The one-frame wait lets the freshly activated setpiece's animator enter its first state
		/// before normalizedTime is read. The message stays up until the player presses interact.
		/// </summary>
		private IEnumerator WaitForGunAnimation()
		{
			yield return null;

            MessagePanel.ShowMessage( "Sacrifice.", true );

            while ( _gunSetpieceAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f )
			{
				yield return null;
			}

			StartCoroutine( WaitForPlayerInput() );
		}

		/// <summary>
		/// The first yield keeps an interact press from an earlier frame from being counted. After
		/// that, interactDown is polled once per frame until the player presses.
		/// </summary>
		private IEnumerator WaitForPlayerInput()
		{
			yield return null;
			while ( true )
			{
				if ( GlobalInput.interactDown )
					break;
				yield return null;
			}

			MessagePanel.Exit();

			_gunSetpieceAnimator.SetTrigger( "Aim" );

			StartCoroutine( WaitForShoot() );
		}

		private IEnumerator WaitForShoot()
		{
			// Three frames pass before a new interact press is read, so the press that ended
			// WaitForPlayerInput does not fire the shot straight after "Aim".
			yield return null;
			yield return null;
			yield return null;
			while ( true )
			{
				// Only a new press fires the shot, not the held state.
				if ( GlobalInput.interactDown )
					break;
				yield return null;
			}

			_gunSetpieceAnimator.SetTrigger( "Shoot" );

			StartCoroutine( WaitForAnimation2() );
		}

		/// <summary>
		/// Starts the blackout once the state on the setpiece animator's layer 0 has played
		/// through.
		/// </summary>
		private IEnumerator WaitForAnimation2()
		{
			while ( _gunSetpieceAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f )
			{
				yield return null;
			}

			StartCoroutine( ShootSylviaSequence() );
		}

		/// <summary>
		/// Blacks out the screen for 5 seconds of scaled time, then clears the shooting scene and
		/// goes straight into the drowning.
		/// </summary>
		private IEnumerator ShootSylviaSequence()
		{
            Stings.Play( Sting.A4D3ShootInteract );

			yield return null;

			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = true;
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = 1f;

			for ( float t = 0.0f; t < 5.0; t += Time.deltaTime )
				yield return null;

			// After the 5-second blackout, everyone in the shooting scene is hidden and the
			// blackout is lifted before the drowning begins.
			_sylvia.SetActive( false );
			_kara.SetActive( false );
			_gunSetpiece.SetActive( false );
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = false;
			StartDrowning();
		}

		public void ShootSylvia()
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/ShootSylvia" );
			s_instance.DoShootSylvia();
		}

		private static string DebugShootSylvia( params string[] args )
		{
			s_instance.ShootSylvia();
			return "DebugShootSylvia";
		}

		/// <summary>
		/// Goes straight into the drowning without the gun setpiece or the blackout that
		/// ShootSylviaSequence uses.
		/// </summary>
		private void DoShootSylvia()
		{
			Stings.Play( Sting.A4D3ShootSylvia );
			StartDrowning();
		}

		public void ShootKara()
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/ShootKara" );
			s_instance.DoShootKara();
		}

		private static string DebugShootKara( params string[] args )
		{
			s_instance.ShootKara();
			return "ShootKara";
		}

		/// <summary>
		/// Only plays a sting; it does not advance the day.
		/// </summary>
		private void DoShootKara()
		{
            Stings.Play( Sting.A4D3ShootKara );
		}

		public void StartDrowning()
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/StartDrowning" );
			s_instance.DoStartDrowning();
		}

		private static string DebugStartDrowning( params string[] args )
		{
			s_instance.StartDrowning();
			return "StartDrowning";
		}

		/// <summary>
		/// Moves the player and Kara to the drowning point, hides Kara and locks the camera. Once
		/// _drowningAnimator finishes, it continues to StartDrowningConversation. The camera pose
		/// is saved after the player is relocated and before the lock.
		/// </summary>
		private void DoStartDrowning()
		{
			PlayerProxy.motor.freeze = true;
			PlayerProxy.motor.SetLocation( _playerDrowningRelocate );
			_kara.SetLocation( _playerDrowningRelocate );

			_kara.SetActive( false );

			m_drowningCameraPos = PlayerProxy.camera.transform.position;
			m_drowningCameraRot = PlayerProxy.camera.transform.rotation;

			PlayerProxy.camera.transform.position = _drowningCameraLock.position;
			PlayerProxy.camera.transform.rotation = _drowningCameraLock.rotation;

			Stings.Play( Sting.A4D3StartDrowning );

			_drowningSetpiece.SetActive( true );
            StartCoroutine( WaitForAnimation( StartDrowningConversation ) );
        }

		public void StartDrowningConversation()
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/StartDrowningConversation" );
			s_instance.DoStartDrowningConversation();
		}

		private static string DebugStartDrowningConversation( params string[] args )
		{
			s_instance.StartDrowningConversation();
			return "StartDrowningConversation";
		}

		/// <summary>
		/// Returns the camera to the pose saved in DoStartDrowning, places Kara for the drowning
		/// conversation, and starts her dialogue two seconds later.
		/// </summary>
		private void DoStartDrowningConversation()
		{
			PlayerProxy.camera.transform.position = m_drowningCameraPos;
			PlayerProxy.camera.transform.rotation = m_drowningCameraRot;

			_kara.Set( _karaDrowningLocation, _karaDrowningConversation, _karaDrowningAnimation );

			StartCoroutine( DelayDrowningConversation() );
		}

		/// <summary>
		/// The motor is frozen again so the player stays put during the 2-second wait before Kara's
		/// dialogue starts.
		/// </summary>
		private IEnumerator DelayDrowningConversation()
		{
			PlayerProxy.motor.freeze = true;

			for ( float t = 0.0f; t < 2.0f; t += Time.deltaTime )
				yield return null;
			_kara._dialogueTrigger.RemoteInteract();
		}

		private void EndDrowningConversation()
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/EndDrowningConversation" );
			s_instance.DoEndDrowningConversation();
		}

		private static string DebugEndDrowningConversation( params string[] args )
		{
			s_instance.EndDrowningConversation();
			return "EndDrowningConversation";
		}

		/// <summary>
		/// Ending the drowning conversation leads straight into DrownKara.
		/// </summary>
		private void DoEndDrowningConversation()
		{
			DrownKara();
		}

		public void DrownKara()
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/DrownKara" );
			s_instance.DoDrownKara();
		}

		private static string DebugDrownKara( params string[] args )
		{
			s_instance.DrownKara();
			return "DrownKara";
		}

		private void DoDrownKara()
		{
            StartCoroutine( DelayDoDrownKara() );
		}

		/// <summary>
		/// Each drowning stage sets a trigger on _drowningAnimator and, through WaitForAnimation,
		/// starts the next one. The order is Kara, then the tentacles, then the transformation,
		/// then EndDrowning, then EndDay.
		/// </summary>
		private IEnumerator DelayDoDrownKara()
		{
			// One frame passes before Kara is hidden and the camera moves to the second lock pose.
			yield return null;

			_kara.SetActive( false );

            PlayerProxy.motor.freeze = true;
			PlayerProxy.camera.transform.position = _drowningCameraLock2.position;
			PlayerProxy.camera.transform.rotation = _drowningCameraLock2.rotation;

			_drowningAnimator.SetTrigger( _drowningKaraTrigger );

			Stings.Play( Sting.A4D3DrownKara );

			StartCoroutine( WaitForAnimation( DoDrowningTentacles ) );
		}

		public void DrowningTentacles()
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/DrowningTentacles" );
			s_instance.DoDrowningTentacles();
		}

		private static string DebugDrowningTentacles( params string[] args )
		{
			s_instance.DrowningTentacles();
			return "DrowningTentacles";
		}

		private void DoDrowningTentacles()
		{
			_drowningAnimator.SetTrigger( _drowningTentaclesTrigger );

			Stings.Play( Sting.A4D3DrowningTentacles );

			StartCoroutine( WaitForAnimation( DoDrowningTransformation ) );
		}

		public void DrowningTransformation()
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/DrowningTransformation" );
			s_instance.DoDrowningTransformation();
		}

		private static string DebugDrowningTransformation( params string[] args )
		{
			s_instance.DrowningTransformation();
			return "DrowningTransformation";
		}

		private void DoDrowningTransformation()
		{
			_drowningAnimator.SetTrigger( _drowningSylviaTrigger );

			Stings.Play( Sting.A4D3DrowningTransformation );

			StartCoroutine( WaitForAnimation( EndDrowning ) );
		}

		private void EndDrowning()
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/EndDrowning" );
			s_instance.DoEndDrowning();
		}

		private static string DebugEndDrowning( params string[] args )
		{
			s_instance.EndDrowning();
			return "EndDrowning";
		}

		private void DoEndDrowning()
		{
			EndDay();
		}

		public void EndDay()
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/EndDay" );
			s_instance.DoEndDay();
		}

		private static string DebugEndDay( params string[] args )
		{
			s_instance.EndDay();
			return "EndDay";
		}

		/// <summary>
		/// Stops the four party stings before handing control to DayManager. Stings started by
		/// later steps are not stopped here.
		/// </summary>
		private void DoEndDay()
		{
			Stings.Stop( Sting.A4D3PartyDoorOpen );
			Stings.Stop( Sting.A4D3PartyStart );
			Stings.Stop( Sting.A4D3PartyOfferedDrink );
			Stings.Stop( Sting.A4D3PartyTakeDrink );

			DayManager.EndDay();
		}

		/// <summary>
		/// Waits one frame so a trigger set just before takes effect. It then polls
		/// _drowningAnimator's layer 0 and calls the callback once normalizedTime reaches 0.99,
		/// just short of the 1.0 end used by the sitdown and gun waits.
		/// </summary>
		private IEnumerator WaitForAnimation( Action callback )
		{
			if ( DayManager.showDebug )
				Debug.Log( "Calling: A4/D3/WaitForAnimation" );
			yield return null;

			while ( _drowningAnimator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 0.990f )
			{
				yield return null;
			}
			callback();
		}

		/// <summary>
		/// Runs once when the game loads, so the commands exist before any day is initialized. A
		/// command used before DoInitializeDay finds s_instance null.
		/// </summary>
		[RuntimeInitializeOnLoadMethod()]
		public static void RegisterDebug()
		{
			ConsoleCommandsRepository repo = ConsoleCommandsRepository.Instance;
			repo.RegisterCommand("Day.A4D3.OpeningConversation", DebugOpeningConversation );
			repo.RegisterCommand("Day.A4D3.GetThisPartyStarted", DebugGetThisPartyStarted );
			repo.RegisterCommand("Day.A4D3.OpenPartyDoor", DebugOpenPartyDoor );
			repo.RegisterCommand("Day.A4D3.BettyOffersDrinks", DebugBettyOffersDrinks );
			repo.RegisterCommand("Day.A4D3.TakeDrink", DebugTakeDrink );
			repo.RegisterCommand("Day.A4D3.SitDown", DebugSitDown );
			repo.RegisterCommand("Day.A4D3.GoDown", DebugGoDown );
			repo.RegisterCommand("Day.A4D3.GoUp", DebugGoUp );
			repo.RegisterCommand("Day.A4D3.GetGun", DebugGetGun );
            // The console name "DoGun" maps to DebugRaiseGun, and that wrapper returns "RaiseGun".
            repo.RegisterCommand("Day.A4D3.DoGun", DebugRaiseGun );
			repo.RegisterCommand("Day.A4D3.ShootingConversation", DebugShootingConversation );
            repo.RegisterCommand("Day.A4D3.ShootSylvia", DebugShootSylvia );
			repo.RegisterCommand("Day.A4D3.ShootKara", DebugShootKara );
            repo.RegisterCommand("Day.A4D3.StartDrowning", DebugStartDrowning );
            repo.RegisterCommand("Day.A4D3.StartDrowningConversation", DebugStartDrowningConversation );
            repo.RegisterCommand("Day.A4D3.EndDrowningConversation", DebugEndDrowningConversation );
            repo.RegisterCommand("Day.A4D3.DrownKara", DebugDrownKara );
            repo.RegisterCommand("Day.A4D3.DrowningTentacles", DebugDrowningTentacles );
            repo.RegisterCommand("Day.A4D3.DrowningTransformation", DebugDrowningTransformation );
            repo.RegisterCommand("Day.A4D3.EndDrowning", DebugEndDrowning );
			repo.RegisterCommand( "Day.A4D3.EndDay", DebugEndDay );
		}
	}
}
