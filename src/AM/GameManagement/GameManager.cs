/*
 * Runs the game session through static entry points that all go through the single instance set in
 * Start. PlayGame loads the configured scenes additively. Two loading dials track its progress:
 * scene loading fills the first three quarters and shader warm-up fills the rest. It then
 * initializes the day manager, saves the untouched state to slot 2 on the first run only, and
 * loads slot 1 or slot 2. Returning to the menu and quitting both restore slot 3 and write slot 1
 * first. Pausing, titlecards and loading switch between a suspended state (time frozen, audio
 * paused, cursor free) and a playable one, and s_canPause blocks pausing during titlecards.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using AM.DaySystem;
using Interactive = EVVENEX.InteractionsControl;
using Interaction = EVVENEX.Internal.Interaction;
using Internal = EVVENEX.Internal;
using PixelCrushers;
using static AM.DaySystem.DayManager;
using System.Collections.Generic;
using AM.Utilities;
using AM.GameManagement.Menues;
using UnityEngine.SceneManagement;
using static AM.Bespoke.TitlecardDisplay;
using AM.Bespoke;
using AM.UI;

namespace AM.GameManagement
{
	public class GameManager : MonoBehaviour
	{
		/// <summary>
		/// Invoked at the start of every load, before the player is torn down and the slot is read.
		/// </summary>
		public static System.Action onGameReset { get; set; }

		public static bool gamePlaying;

		public static bool gamePaused;

		/// <summary>
		/// Set once the untouched state has been saved to slot 2, so later PlayGame calls reuse
		/// that snapshot for a new game instead of overwriting it.
		/// </summary>
		public static bool grabbedDefaults;

		/// <summary>
		/// Cleared while a titlecard shows, which makes PauseGame a no-op until EndTitlecard sets
		/// it again.
		/// </summary>
		static bool s_canPause = true;

		/// <summary>
		/// Assigned in Start; every static entry point that needs coroutines or inspector fields
		/// goes through it, so they require Start to have run.
		/// </summary>
		static GameManager s_instance { get; set; }
		static Menu s_menu { get; set; }

		/// <summary>
		/// Held from DoTitlecard until EndTitlecard invokes it.
		/// </summary>
		System.Action m_startDayCallback;
		/// <summary>
		/// Public names of only the scenes this run actually loads, kept parallel to the async
		/// operation list.
		/// </summary>
		List<string> m_loadingNames;

		public string titlecardQuote { get; set; }

		public AlchemicalSymbol alchemicalSymbol { get; set; }

		public string _systemsScene;
		public string _worldScene;
		public string _audioScene;

		[Space]
		public string[] _sceneNames;
		/// <summary>
		/// Indexed in step with _sceneNames, so it must be at least as long.
		/// </summary>
		public string[] _sceneNamesPublic;
		[Space]
		public string _systemPublicName = "Systems";
		public string _worldPublicName = "Environment";
		public string _audioPublicName = "Audio";

		[Space]
		public GameObject _loadingCanvas;
		public UnityEngine.UI.Image _loadingDialA;
		public UnityEngine.UI.Image _loadingDialB;
		public TextMeshProUGUI _loadingText;

		[Space]
		public Object _playerHolder;

		[Space]
		public TitlecardDisplay _titlecardDisplay;
		public CanvasGroup _whiteFade;
		public float _whiteTime = 3;

		[Space]
		public ShaderVariantCollection _shaderVariants;
		public ShaderVariantCollection[] _shaderVariantPacks;

		/// <summary>
		/// Begins suspended and paused, so the menu gets a free cursor and frozen time until
		/// PlayGame runs.
		/// </summary>
		void Start()
		{
			titlecardQuote = "\"[DAY TITLE]\"";
			s_instance = this;
			s_menu = FindObjectOfType<Menu>();
			SetSuspendState();

			gamePaused = true;
		}

		public static void PlayGame(bool loadGame = false)
		{
			s_instance.StartCoroutine(s_instance.OnPlayGame(loadGame));
		}

		IEnumerator OnPlayGame(bool loadGame)
		{
			_loadingCanvas.SetActive(true);
			SetSuspendState();
			_loadingText.text = string.Empty;
			_loadingDialA.fillAmount = 0;
			_loadingDialB.fillAmount = 0;

			// Waits one frame so the shown canvas and emptied dials render before any scene load
			// starts.
			yield return null;

			List<AsyncOperation> asyncOperations = new List<AsyncOperation>();
			m_loadingNames = new List<string>();
			for (int i = 0; i < _sceneNames.Length; i++)
			{
				// Scenes already loaded are skipped, and neither an operation nor a name is
				// recorded for them.
				if (!SceneManager.GetSceneByName(_sceneNames[i]).isLoaded)
				{
					asyncOperations.Add(SceneManager.LoadSceneAsync(_sceneNames[i], LoadSceneMode.Additive));
					m_loadingNames.Add(_sceneNamesPublic[i]);
				}
			}

			// Always shows the first configured public name, even when that scene was skipped.
			_loadingText.text = "Loading " + _sceneNamesPublic[0];

			int currentLoadScene = 0;
			bool isDone = false;
			// Polls once per frame until every operation reports done.
			while (!isDone)
			{
				isDone = OnLoading(asyncOperations, ref currentLoadScene);
				yield return null;
			}

			yield return null;

			_loadingText.text = "Loading Shaders";

			yield return null;

			for (int i = 0; i < _shaderVariantPacks.Length; i++)
			{
				_shaderVariantPacks[i].WarmUp();

				float percent = 1f;
				if (_shaderVariantPacks.Length > 1)
				{
					// With a single pack, percent stays 1, so the dials end full; with 4 packs,
					// pack 2 gives 0.75 + 0.5 * 0.25 = 0.875.
					percent = (float)(i + 1) / _shaderVariantPacks.Length;
				}

				// Warm-up fills the last quarter of each dial, on top of the 0.75 reached by scene
				// loading.
				_loadingDialA.fillAmount = 0.75f + (percent * 0.25f);
				_loadingDialB.fillAmount = 0.75f + (percent * 0.25f);
				yield return null;
			}

			yield return null;
			// Scene loading is finished here; from this point newly instantiated objects land in
			// the systems scene, because it is the active scene.
			SceneManager.SetActiveScene(SceneManager.GetSceneByName(_systemsScene));
			DayManager.Initialize();

			// On the first run only, the freshly initialized world is written to slot 2 before any
			// load touches it, and slot 2 then serves as the new-game state.
			if (!grabbedDefaults)
			{
				DoSaveGame(2);
				grabbedDefaults = true;
			}

			// Continuing reads slot 1; a new game reloads the slot-2 defaults.
			if (loadGame)
			{
				DoLoadGame(1);
			}
			else
			{
				DoLoadGame(2);
			}

			SettingManager.Apply();
			SetPlayableState();

			gamePlaying = true;
			gamePaused = false;

			_loadingCanvas.SetActive(false);
		}

		/// <summary>
		/// Called once per frame. It averages the scaled progress of all operations onto the first
		/// 75% of both dials, steps the label when the current operation reaches full scaled
		/// progress, and returns true once every operation is done. Scaling by 1.12 lets a progress
		/// of 0.9 count as full (0.9 × 1.12 = 1.008, clamped to 1). For example, operations at 0.9
		/// and 0.45 scale to 1.0 and 0.504, which average 0.752 and give a fill of 0.564.
		/// </summary>
		public bool OnLoading(List<AsyncOperation> asyncOperations, ref int currentLoadScene)
		{
			float sum = 0;
			for (int i = 0; i < asyncOperations.Count; i++)
			{
				sum += Mathf.Clamp01(asyncOperations[i].progress * 1.12f);
			}

			if (asyncOperations.Count > 0)
			{
				sum /= asyncOperations.Count;
			}
			else
			{
				// With nothing to load, progress counts as complete, and the caller's loop ends on
				// its first check.
				sum = 1;
			}

			_loadingDialA.fillAmount = sum * 0.75f;
			_loadingDialB.fillAmount = sum * 0.75f;

			int doneCount = 0;
			for (int i = 0; i < asyncOperations.Count; i++)
			{
				if (asyncOperations[i].isDone)
				{
					doneCount++;
				}

				// After an advance, the next iteration can match as well, so several finished
				// operations can step the label in one frame.
				if (currentLoadScene == i)
				{
					if (Mathf.Clamp01(asyncOperations[i].progress * 1.12f) >= 1)
					{
						currentLoadScene++;
						// The label takes the public name of the operation's scene, kept when the
						// operation started, so scenes skipped as already loaded do not shift it.
						_loadingText.text = "Loading " + m_loadingNames[i];
					}
				}
			}

			return doneCount >= asyncOperations.Count;
		}

		public static void ReturnToMenu()
		{ 
			gamePlaying = false;
			s_instance.StartCoroutine(s_instance.DoReturnToMenu());
		}

		/// <summary>
		/// Saves, clears the interactive registry, unloads every configured scene while filling the
		/// dials, then activates the menu scene and shows the main menu.
		/// </summary>
		IEnumerator DoReturnToMenu()
		{
			Debug.LogError("Unloading");
			// The state is first restored from slot 3, so the save written to slot 1 reflects that
			// slot rather than the moment of leaving.
			SaveSystem.LoadFromSlot(3);
			SaveGame(1);
			Interactive.allInteractives.Clear();

			_loadingText.text = "Unloading";
			_loadingDialA.fillAmount = 0;
			_loadingDialB.fillAmount = 0;

			List<AsyncOperation> asyncOperations = new List<AsyncOperation>();
			for (int i = 0; i < _sceneNames.Length; i++)
			{
				asyncOperations.Add(SceneManager.UnloadSceneAsync(_sceneNames[i]));
			}

			while (!OnUnloading(asyncOperations))
			{
				yield return null;
			}

			SceneManager.SetActiveScene(SceneManager.GetSceneByName("Menu"));
			s_menu.gameObject.SetActive(true);
			s_menu.GoToMainMenu();
		}

		/// <summary>
		/// Unlike loading, raw progress is averaged without scaling and fills the whole dial;
		/// unloading counts as finished only when the average reaches 1.
		/// </summary>
		public bool OnUnloading(List<AsyncOperation> asyncOperations)
		{
			float sum = 0;
			for (int i = 0; i < asyncOperations.Count; i++)
			{
				sum += asyncOperations[i].progress;
			}

			if (asyncOperations.Count > 0)
			{
				sum /= asyncOperations.Count;
			}
			else
			{
				sum = 1;
			}

			_loadingDialA.fillAmount = sum;
			_loadingDialB.fillAmount = sum;

			return sum >= 1;
		}

		public static void PauseGame()
		{
			// Ignored while a titlecard is showing.
			if (!s_canPause)
				return;

			s_menu.PauseSignal();
			SetSuspendState();
			gamePaused = true;
		}

		public static void UnpauseGame()
		{
			// The menu decides whether unpausing happens, and the state changes only when it
			// returns true.
			if (s_menu.UnpauseSignal())
			{
				SetPlayableState();
				gamePaused = false;
			}
		}

		public static void ExitGame()
		{
			// Only a running game is saved on quit, using the same slot 3 to slot 1 step as
			// returning to the menu.
			if (gamePlaying)
			{
				SaveSystem.LoadFromSlot(3);
				SaveGame(1);
			}
			Application.Quit();
		}

		public static void Titlecard(int currentDay, string daysRemaining, System.Action callback)
		{
			s_instance.DoTitlecard(currentDay, daysRemaining, callback);
		}

		/// <summary>
		/// Freezes time and blocks pausing but leaves pausable audio emitters running, then shows
		/// the titlecard with the current quote and symbol, with EndTitlecard as its completion
		/// callback.
		/// </summary>
		void DoTitlecard(int currentDay, string daysRemaining, System.Action callback)
		{
			m_startDayCallback = callback;

			s_canPause = false;
			SetSuspendState(false);

			_titlecardDisplay.gameObject.SetActive(true);
			_titlecardDisplay.ShowTitlecard(currentDay, daysRemaining, titlecardQuote, alchemicalSymbol, EndTitlecard);
		}

		void EndTitlecard()
		{
			_titlecardDisplay.gameObject.SetActive(false);

			// Resumes time and locks the cursor without touching emitter pause state, matching the
			// suspend in DoTitlecard.
			SetPlayableState(false);

			s_canPause = true;

			StartCoroutine(FadeFromWhite());

			// The day-start callback runs in the same frame the fade begins.
			m_startDayCallback();
		}

		IEnumerator FadeFromWhite()
		{
			_whiteFade.gameObject.SetActive(true);
			// Uses unscaled time; with _whiteTime 3, t climbs to 1 over about three seconds of
			// real time while alpha eases from 1 to 0. _whiteTime must be positive for the fade to
			// progress.
			for (float t = 0; t < 1; t += Time.unscaledDeltaTime / _whiteTime)
			{
				_whiteFade.alpha = Mathf.SmoothStep(1, 0, t);
				yield return null;
			}
			_whiteFade.gameObject.SetActive(false);

			Crosshair.Show();
		}

		public static void SaveGame(int slot)
		{
			DoSaveGame(slot);
		}

		public static void LoadGame()
		{
			// With no game running or no day manager loaded, a full PlayGame load is needed, and
			// that load reads slot 1 itself.
			if (!gamePlaying || !DayManager.managerLoaded)
			{
				PlayGame(true);
				return;
			}

			DoLoadGame(1);
		}

		static void DoSaveGame(int slot)
		{
			SaveSystem.SaveToSlot(slot);
		}

		/// <summary>
		/// Reset listeners run first, then the existing player is torn down, then the slot is read
		/// with current-scene saving off, and finally the day manager applies the loaded data.
		/// </summary>
		static void DoLoadGame(int slot)
		{
			onGameReset?.Invoke();

			// ResetPlayer gets no location here, so it only tears down and spawns nothing.
			if (PlayerProxy.motor != null)
			{
				ResetPlayer();
			}


			SaveSystem.saveCurrentScene = false;
			SaveSystem.LoadFromSlot(slot);

			DayManager.LoadGame();
		}

		/// <summary>
		/// Stops interaction, destroys the current player, and resets sun, lights, snapshot,
		/// emitters and event managers. Only when a location is given does it spawn a new player
		/// there, reapply mouse look, settings and effects, and return the new object; otherwise it
		/// returns null.
		/// </summary>
		public static GameObject ResetPlayer(Transform location = null)
		{
			Interaction.StopFrob();
			if (PlayerProxy.motor != null)
			{
				Destroy(PlayerProxy.motor.gameObject);
			}

			SunControlTrigger.Reset();
			if (LightControlTrigger.all != null)
			{
				for (int i = 0; i < LightControlTrigger.all.Count; i++)
				{
					LightControlTrigger.all[i].ResetLights();
				}
			}

			if (FMODUnity.StudioEventEmitter.onPlayerEnd != null)
				FMODUnity.StudioEventEmitter.onPlayerEnd(null);

			if (ExclusiveSnapshotTrigger.currentEventEmitter != null) 
			{ 
				ExclusiveSnapshotTrigger.currentEventEmitter.Stop();
				ExclusiveSnapshotTrigger.currentEventEmitter = null;
			}

			if (EventPlayManager.all != null) 
			{
				for (int i = 0; i < EventPlayManager.all.Count; i++)
				{
					EventPlayManager.all[i].ResetManager();
				}
			}

			if (location != null)
			{
				// _playerHolder must be a GameObject, or the cast yields null.
				GameObject player = Instantiate(s_instance._playerHolder, location.position, location.rotation) as GameObject;
				Internal.MouseLook.ForceRotation();
				SettingManager.Apply();

				DefaultEffectsContainer.instance.ResetEffects();
				if (LocalEffectsTrigger.all != null)
				{
					for (int i = 0; i < LocalEffectsTrigger.all.Count; i++)
					{
						LocalEffectsTrigger.all[i].ResetEffects();
					}
				}

				return player;
			}

			return null;
		}

		public static void ForceCursorLock()
		{
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}

		/// <summary>
		/// Undoes SetSuspendState; passing false leaves pausable emitters as they are.
		/// </summary>
		static void SetPlayableState(bool handleAudio = true)
		{
			AudioListener.pause = false;
			Time.timeScale = 1;

			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
			ForceCursorLock();

			if (handleAudio)
			{
				for (int i = 0; i < FMODUnity.StudioEventEmitter.pausableEmitters.Count; i++)
				{
					FMODUnity.StudioEventEmitter.pausableEmitters[i].EventInstance.setPaused(false);
				}
			}
		}

		/// <summary>
		/// Passing false pauses the listener and time but leaves pausable emitters running, as
		/// titlecards use it.
		/// </summary>
		static void SetSuspendState(bool handleAudio = true)
		{
			AudioListener.pause = true;

			Cursor.lockState = CursorLockMode.Confined;
			Cursor.visible = true;

			Time.timeScale = 0;

			if (handleAudio)
			{
				for (int i = 0; i < FMODUnity.StudioEventEmitter.pausableEmitters.Count; i++)
				{
					FMODUnity.StudioEventEmitter.pausableEmitters[i].EventInstance.setPaused(true);
				}
			}
		}

		/// <summary>
		/// Runs automatically at startup to register console commands that save and load any
		/// numbered slot.
		/// </summary>
		[RuntimeInitializeOnLoadMethod]
		public static void RegisterDebug()
		{
			ConsoleCommandsRepository repository = ConsoleCommandsRepository.Instance;

			repository.RegisterCommand("GameManager.Save", DebugSaveGame);
			repository.RegisterCommand("GameManager.Load", DebugLoadGame);
		}

		/// <summary>
		/// Accepts any slot number, including 2, which holds the new-game defaults.
		/// </summary>
		public static string DebugSaveGame(params string[] args)
		{
			if (args != null && args.Length > 0 && int.TryParse(args[0], out int slot))
			{
				DoSaveGame(slot);
				return "Saved to " + slot;
			}

			return "SAVE FAILED: Please enter a valid integer.";
		}

		public static string DebugLoadGame(params string[] args)
		{
			if (args != null && args.Length > 0 && int.TryParse(args[0], out int slot))
			{
				// Reads the same slot that "GameManager.Save" with that number writes.
				DoLoadGame(slot);
				return "Loaded " + slot;
			}

			return "LOAD FAILED: Please enter a valid integer.";
		}
	}
}
