/// design
/// I should really have explicit name ids for the different sets of NPC positions.

using UnityEngine;
using System.Collections;
using FMODUnity;

using PixelCrushers.DialogueSystem;
using AM.Bespoke;
using AM.Audio;
using AM.Interactives;

namespace AM.DaySystem
{

/// <summary>
/// Runs the scripted events of one day. DoInitializeDay places the player and the NPCs and sets up
/// the props, and DoStartDay plays the wake-up sequence that opens Kara's conversation. Each public
/// hook after that logs a line when DayManager.showDebug is set and then calls the matching Do
/// method on s_instance. Static console commands, registered at load, call those same hooks and
/// return their own name as the result text.
/// </summary>
public class DayA3D4 : Day
{
    // Reference to the shared instance
    static DayA3D4			s_instance;

	[Header("Overheads")]
	public Day				_nextDay;
	public DayItem			_lobbyJumps;
	public DayItem			_ledger;
	public DayItem			_conciergeJump;
	public InteractiveMap	_map;
	public Transform		_wakeupMount;

	[Header("NPCs - Betty")]
	public DayItemNPC		_betty;
	public Transform		_bettySpawn;
	public string			_bettyAnimation;
	public string			_bettyConversation;

	[Header("NPCs - Bunk")]
	public DayItemNPC		_bunk;
	public Transform		_bunkSpawn;
	public string			_bunkAnimation;
	public string			_bunkConversation;

	[Header("NPCs - Sylvia")]
	public DayItemNPC		_sylvia;
	public Transform		_sylviaSpawn;
	public string			_sylviaAnimation;
	public string			_sylviaConversation;

	[Header("NPCs - Kara")]
	public DayItemNPC		_kara;
	public Transform		_karaSpawn;
	public string			_karaAnimation;
	public string			_karaConversation;
	public Transform		_karaCourtyardRelocate;
	public string			_karaCourtyardAnimation;
	public string			_karaCourtyardConversation;

	[Header("Betty Towel")]
	public DayItem					_oldTowels;
	public DayItem					_towel1;
	public DayItem					_towel2;
	public Interactive_RSPickup		_towel1Interactive;
	public Interactive_RSPickup		_towel2Interactive;
	public string					_getTowelQuest;

	[Header("Sylvia Keycard")]
	public DayItem					_sylviaKeycard;
	public string					_keycardQuest;

	[Header("Bunk Drinks")]
	public DayItem					_oldLiquor;
	public DayItem					_liquorBox;
	public DayItem					_karaRelocateTrigger;
	public DayItem					_barAreaTrigger;
	public DayItem					_bunkDrink;
	public string					_bunkDrinkCountVar;
	public string					_onDrinkVar;

	[Header("Prime Bottle Animation")]
	public GameObject[]				_bottles;
	public Transform				_bottleStart;
	public Transform				_bottleEnd;
	/// <summary>
	/// Time in seconds for one slide, shared by the bottle and the bullet: progress grows by
	/// deltaTime divided by this value, so 0.5 gives a slide of about half a second.
	/// </summary>
	public float					_bottleAnimationTime = 0.5f;
	/// <summary>
	/// Maps slide progress from 0 to 1 onto the lerp fraction between the start and end points, and
	/// is used for both the bottle and the bullet.
	/// </summary>
	public AnimationCurve			_bottleAnimation;
	public Transform				_bottleInteractive;
	public StudioEventEmitter		_bottleSlideEmitter;
	public float					_drinkConversationDelayTime = 0.25f;

	/// <summary>
	/// Dialogue Lua variable paths, except GETDRINKS_VAR, which DoGetDrinks passes to QuestLog as a
	/// quest name.
	/// </summary>
	const string DOOR_VAR = "Global/Doors";
	const string BEHIND_BAR = "A3/D4/BehindBar";
	const string GETDRINKS_VAR = "A3/D4/BunkLiquor";

	public Interactive_SetpieceBullet	_bullet;
	public Transform					_bulletStart;
	public Transform					_bulletEnd;


    protected override void DoInitializeDay()
    {
		DayManager.jumpDay = true;

		// Assigned before any hook can run, because every hook reaches this instance through
		// s_instance.
		s_instance = this;

		_lobbyJumps.SetActive(true);
		_map.Refresh();

		// the player is positioned in a specific place at base setup

		PlayerProxy.motor.SetLocation(_playerSpawn);
		// Stores true in the door variable in the dialogue Lua state, where conversations can read
		// it.
		DialogueLua.SetVariable(DOOR_VAR, true);

		// NPCs are all ready to start
		_betty.Set(_bettySpawn, _bettyConversation, _bettyAnimation);
		// Player look is switched off only for Betty and Bunk; Sylvia and Kara keep whatever their
		// head-look components already have.
		_betty._headLook._canPlayerLook = false;
		_bunk.Set(_bunkSpawn, _bunkConversation, _bunkAnimation);
		_bunk._headLook._canPlayerLook = false;
		_sylvia.Set(_sylviaSpawn, _sylviaConversation, _sylviaAnimation);
		_kara.Set(_karaSpawn, _karaConversation, _karaAnimation);

		// The old liquor is hidden at setup; the liquor box appears later, in DoGetDrinks.
		_oldLiquor.SetActive(false);

		_barAreaTrigger.SetActive(true);

		_ledger.SetActive(true);
		_conciergeJump.SetActive(true);
		_karaRelocateTrigger.SetActive(true);

		ConciergeLights.instance.SetActive(true);

		// player is frozen for awakening sequence
		PlayerProxy.motor.freeze = true;
    }

	protected override void DoStartDay()
	{
		// Freeze is set again after base.DoStartDay, so the player stays frozen through the
		// wake-up animation.
		base.DoStartDay();
		
		// player is still frozen
		PlayerProxy.motor.freeze = true;

		// player is positioned at his bed
		PlayerProxy.camera.transform.position = _wakeupMount.position;
		// The camera is moved to the bed mount before WakeupAnim starts, and KaraOPConversation is
		// handed to it as the callback.
		PlayerProxy.camera.transform.rotation = _wakeupMount.rotation;

		// kicks off awakening sequence with kara's conversation
		PlayerProxy.cameraProxy.WakeupAnim( KaraOPConversation );
	}

	void KaraOPConversation()
	{
		// Skips the trigger's animation and starts Kara's conversation remotely, without the
		// player walking up to her.
		_kara._dialogueTrigger.skipAnimation = true;
		_kara._dialogueTrigger.RemoteInteract();
	}

    protected override Day DoNextDay()
    {
        return _nextDay;
    }

	//
	// Towel Pickup
	//

	public void PrimeTowel()
	{
		// Same pattern in every hook: an optional log line, then a forward to the shared instance.
		if (DayManager.showDebug)
			Debug.Log("Calling: A3/D4/PrimeTowel");
		s_instance.DoPrimeTowel();
	}

	/// <summary>
	/// Unity calls this once at runtime load, so the console commands exist before any day starts;
	/// KaraRelocate has no command.
	/// </summary>
	[RuntimeInitializeOnLoadMethod]
	public static void RegisterDebug()
	{
		var repo = ConsoleCommandsRepository.Instance;
		repo.RegisterCommand("Day.A3D4.PrimeTowel", DebugPrimeTowel);
		repo.RegisterCommand("Day.A3D4.GetTowel", DebugGetTowel);
		repo.RegisterCommand("Day.A3D4.PrimeSylviaKeycard", DebugPrimeSylviaKeycard);
		repo.RegisterCommand("Day.A3D4.CollectSylviaKeycard", DebugCollectSylviaKeycard);
		repo.RegisterCommand("Day.A3D4.NeedDrinks", DebugNeedDrinks);
		repo.RegisterCommand("Day.A3D4.GetDrinks", DebugGetDrinks);
		repo.RegisterCommand("Day.A3D4.EnterBar", DebugEnterBar);
		repo.RegisterCommand("Day.A3D4.ExitBar", DebugExitBar);
		repo.RegisterCommand("Day.A3D4.PrimeBottle", DebugPrimeBottle);
		repo.RegisterCommand("Day.A3D4.UseBottle", DebugUseBottle);
		repo.RegisterCommand("Day.A3D4.EndDrinks", DebugEndDrinks);
		repo.RegisterCommand("Day.A3D4.ChamberClick", DebugChamberClick);
		repo.RegisterCommand("Day.A3D4.GiveBullet", DebugGiveBullet);
		repo.RegisterCommand("Day.A3D4.EndDay", DebugEndDay);
	}
	static string DebugPrimeTowel(params string[] args)
	{
		s_instance.PrimeTowel();
		return "PrimeTowel";
	}

	void DoPrimeTowel()
	{
		// Swaps the old towels for the two pickups and makes both of them interactive.
		_oldTowels.SetActive(false);
		_towel1.SetActive(true);
		_towel2.SetActive(true);
		_towel1Interactive.interactive.enabled = true;
		_towel2Interactive.interactive.enabled = true;
	}

	public void GetTowel()
	{
		if (DayManager.showDebug)
			Debug.Log("Calling: A3/D4/GetTowel");
		s_instance.DoGetTowel();
	}
	static string DebugGetTowel(params string[] args)
	{
		s_instance.GetTowel();
		return "GetTowel";
	}

	void DoGetTowel()
	{
		// Either towel completes the quest; both interactives are then switched off, so the second
		// one can't also be picked up.
		QuestLog.SetQuestState(_getTowelQuest, QuestState.Success);
		_towel1Interactive.interactive.enabled = false;
		_towel2Interactive.interactive.enabled = false;
	}

	//
	// Kara moves to courtyard
	//
	public void KaraRelocate()
	{
		if (DayManager.showDebug)
			Debug.Log("Calling: A3/D4/KaraRelocate");
		s_instance.DoKaraRelocate();
	}

	void DoKaraRelocate()
	{
		// Kara is set again with her courtyard position, conversation and animation, replacing her
		// spawn setup.
		_kara.Set(_karaCourtyardRelocate, _karaCourtyardConversation, _karaCourtyardAnimation);
	}

	//
	// Sylvia keycard Pickup
	//

	public void PrimeSylviaKeycard()
	{
		if (DayManager.showDebug)
			Debug.Log("Calling: A3/D4/PrimeSylviaKeycard");
		s_instance.DoPrimeSylviaKeycard();
	}
	static string DebugPrimeSylviaKeycard(params string[] args)
	{
		s_instance.PrimeSylviaKeycard();
		return "PrimeSylviaKeycard";
	}

	void DoPrimeSylviaKeycard()
	{
		_sylviaKeycard.SetActive(true);
	}


	public void CollectSylviaKeycard()
	{
		if (DayManager.showDebug)
			Debug.Log("Calling: A3/D4/CollectSylviaKeycard");
		s_instance.DoCollectSylviaKeycard();
	}
	static string DebugCollectSylviaKeycard(params string[] args)
	{
		s_instance.CollectSylviaKeycard();
		return "CollectSylviaKeycard";
	}

	void DoCollectSylviaKeycard()
	{
		QuestLog.SetQuestState(_keycardQuest, QuestState.Success);
	}

	//
	// bunk drinks
	//
	public void NeedDrinks()
	{
		if (DayManager.showDebug)
			Debug.Log("Calling: A3/D4/NeedDrinks");
		s_instance.DoNeedDrinks();
	}
	static string DebugNeedDrinks(params string[] args)
	{
		s_instance.NeedDrinks();
		return "NeedDrinks";
	}

	void DoNeedDrinks()
	{
	}


	public void GetDrinks()
	{
		if (DayManager.showDebug)
			Debug.Log("Calling: A3/D4/GetDrinks");
		s_instance.DoGetDrinks();
	}
	public static string DebugGetDrinks(params string[] args)
	{
		s_instance.GetDrinks();
		return "GetDrinks";
	}

	void DoGetDrinks()
	{
		// Shows the liquor box and marks the drinks quest as a success.
		_liquorBox.SetActive(true);
		QuestLog.SetQuestState( GETDRINKS_VAR, QuestState.Success );
	}

	//   entering the bar area
	public void EnterBar()
	{
		if (DayManager.showDebug)
			Debug.Log("Calling: A3/D4/EnterBar");
		s_instance.DoEnterBar();
	}
	static string DebugEnterBar(params string[] args)
	{
		s_instance.EnterBar();
		return "EnterBar";
	}

	void DoEnterBar()
	{
		// EnterBar and ExitBar toggle this Lua flag, so conversations can tell whether the player
		// is behind the bar.
		DialogueLua.SetVariable(BEHIND_BAR, true);
	}

	public void ExitBar()
	{
		if (DayManager.showDebug)
			Debug.Log("Calling: A3/D4/ExitBar");
		s_instance.DoExitBar();
	}
	static string DebugExitBar(params string[] args)
	{
		s_instance.ExitBar();
		return "ExitBar";
	}

	void DoExitBar()
	{
		DialogueLua.SetVariable(BEHIND_BAR, false);
	}

	//
	// prime and use the drink-bottle
	//
	public void PrimeBottle()
	{
		if (DayManager.showDebug)
			Debug.Log("Calling: A3/D4/PrimeBottle");
		s_instance.DoPrimeBottle();
	}
	static string DebugPrimeBottle(params string[] args)
	{
		s_instance.PrimeBottle();
		return "PrimeBottle";
	}

	void DoPrimeBottle()
	{
		// this also enables Bunk's drink
		if (!_bunkDrink.gameObject.activeInHierarchy)
			_bunkDrink.SetActive(true);

		StartCoroutine( PrimeBottleAnim() );
	}

	IEnumerator PrimeBottleAnim()
	{
		float t;

		// short delay before the bottle appears
		for (t = 0f; t < 0.4f; t += Time.deltaTime)
			yield return null;

		// put a bottle in place
		_bottleInteractive.gameObject.SetActive(true);
		_bottleSlideEmitter.Play();

		// cycle it into place
		for (t = 0f; t < 1f; t += Time.deltaTime/_bottleAnimationTime)
		{
			_bottleInteractive.position = Vector3.Lerp(_bottleStart.position, _bottleEnd.position, _bottleAnimation.Evaluate(t));
			yield return null;
		}
		// The loop stops once t reaches 1, without evaluating that final step, so the position is
		// snapped to the exact end point.
		_bottleInteractive.position = _bottleEnd.position;
	}

	public void UseBottle()
	{
		if (DayManager.showDebug)
			Debug.Log("Calling: A3/D4/UseBottle");
		s_instance.DoUseBottle();
	}
	static string DebugUseBottle(params string[] args)
	{
		s_instance.UseBottle();
		return "UseBottle";
	}

	void DoUseBottle()
	{
		// Hides the bottle and freezes the player for the drink conversation.
		_bottleInteractive.gameObject.SetActive(false);
		PlayerProxy.motor.freeze = true;

		// Reads, increments and writes back the Lua drink counter, so a count of 2 becomes 3 on
		// each use.
		int drinkCount = DialogueLua.GetVariable(_bunkDrinkCountVar).asInt;
		++ drinkCount;
		DialogueLua.SetVariable(_bunkDrinkCountVar,drinkCount);

		DialogueLua.SetVariable(_onDrinkVar, true);

		// The conversation is started through a coroutine so it begins a frame after the sting.
		StartCoroutine( DelayedDrinkTalk() );
	}

	IEnumerator DelayedDrinkTalk()
	{
		Stings.Play( Sting.A3D4BunkGetsDrink );
		yield return null;

		// Freeze is set again, one frame after the sting, right before Bunk's dialogue is
		// triggered remotely.
		PlayerProxy.motor.freeze = true;
		_bunk._dialogueTrigger.RemoteInteract();
	}


	public void EndDrinks()
	{
		if (DayManager.showDebug)
			Debug.Log("Calling: A3/D4/EndDrinks");
		s_instance.DoEndDrinks();
	}
	static string DebugEndDrinks(params string[] args)
	{
		s_instance.EndDrinks();
		return "EndDrinks";
	}

	void DoEndDrinks()
	{
		// Turns off the bar-area trigger and Bunk's drink once the drinking sequence is over.
		_barAreaTrigger.SetActive(false);
		_bunkDrink.SetActive(false);
	}

	public void ChamberClick()
	{
		if (DayManager.showDebug)
			Debug.Log("Calling: A3/D4/ChamberClick");
		s_instance.DoChamberClick();
	}
	static string DebugChamberClick(params string[] args)
	{
		s_instance.ChamberClick();
		return "ChamberClick";
	}

	void DoChamberClick()
	{
		Stings.Play( Sting.A3D4BunkChamberClick );
	}

	public void GiveBullet()
	{
		if (DayManager.showDebug)
			Debug.Log("Calling: A3/D4/GiveBullet");
		s_instance.DoGiveBullet();
	}
	static string DebugGiveBullet(params string[] args)
	{
		s_instance.GiveBullet();
		return "GiveBullet";
	}

	/// <summary>
	/// Works through s_instance explicitly, so the bullet and its slide coroutine always belong to
	/// the shared instance.
	/// </summary>
	public void DoGiveBullet()
	{
		// Bunk has given the bullet to player
		s_instance._bullet.gameObject.SetActive(true);
		s_instance.StartCoroutine( s_instance.DoBulletSlide() );
	}

	IEnumerator DoBulletSlide()
	{
		Stings.Play( Sting.A3D4BulletSlide );

		// cycle it into place
		for (float t = 0f; t < 1f; t += Time.deltaTime/_bottleAnimationTime)
		{
			// Reuses the bottle's duration and curve for the bullet slide.
			_bullet.transform.position = Vector3.Lerp(_bulletStart.position, _bulletEnd.position, _bottleAnimation.Evaluate(t));
			yield return null;
		}
		_bullet.transform.position = _bulletEnd.position;

		// After the slide, interacts with the bullet remotely instead of waiting for the player.
		_bullet.RemoteInteract();
	}

	//
	// end the day
	//
	public void EndDay()
	{
		if (DayManager.showDebug)
			Debug.Log("Calling: A3/D4/EndDay");
		s_instance.DoEndDay();
	}
	static string DebugEndDay(params string[] args)
	{
		s_instance.EndDay();
		return "EndDay";
	}

	void DoEndDay()
	{
		// Hands the end of the day to DayManager.
		DayManager.EndDay();
	}



}

} // namespace AM.DaySystem
