/*
 * Runs the title and pause menu. After a one-frame delay it applies the settings, shows two timed
 * cards, waits for any key to dismiss the splash, and then reveals the animated menu. Hovering a
 * label animates its character spacing and colour. Clicks go through ClickButton, which stops
 * every running coroutine and calls a Do handler either at once or after a short click animation.
 * Screen changes fire Animator triggers and set the FMOD "CurrentSubmenu" parameter, while option
 * handlers change SettingManager values, refresh the paired value label and save. Whether a game
 * is playing decides which listener, backgrounds, audio proxy and buttons are active.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using TMPro;

using System.Collections;
using System.Collections.Generic;
using System;

namespace AM.GameManagement.Menues
{
	public class Menu : MonoBehaviour
	{
		/// <summary>
		/// Assigned in DelayAwake once the first frame has ended, not in Awake.
		/// </summary>
		private static Menu s_instance;

		// ---------------------------------------------------------------------
		public FMODUnity.StudioListener _studioListener;

		// ---------------------------------------------------------------------
		[Header("Dynamic buttons")]
		public GameObject _continueButton;
		/// <summary>
		/// These buttons and _continueButton are switched by ShowDynamicButtons: the new game and
		/// quit buttons show on the title menu, and the return, save-and-quit and exit-to-menu
		/// buttons show only while a game is playing.
		/// </summary>
		public GameObject _newGameButton;
		public GameObject _returnButton;
		public GameObject _quitButton;
		public GameObject _saveAndQuitButton;
		public GameObject _exitToMenuButton;
		
		// ---------------------------------------------------------------------
		[Space]
		[Header("Components")]
		public Animator _splashAnimator;
		/// <summary>
		/// Enabled only while a screen transition plays; the WaitForAnimation coroutines disable it
		/// again once layer 0 reaches normalized time 1.
		/// </summary>
		public Animator _animator;
		/// <summary>
		/// While its isLocked is true, every hover and click handler returns at once (see
		/// animatorLocked).
		/// </summary>
		public MenuAnimatorLock _animatorLock;
		/// <summary>
		/// Turned off when a game is started or continued from the title menu.
		/// </summary>
		public GameObject[] _menuBackgrounds;
		/// <summary>
		/// Set active or inactive on every enable to match whether a game is playing.
		/// </summary>
		public GameObject[] _gameBackgrounds;

		// ---------------------------------------------------------------------
		[Header("Button behaviour")]
		public Color _buttonHighlight;

		// ---------------------------------------------------------------------
		[Header("Button behaviour")]
		public Color _buttonDefault;

		// ---------------------------------------------------------------------
		[Header("Button behaviour")]
		public Color _buttonClick;
		
		// ---------------------------------------------------------------------
		[Space]
		public MenuAudioProxy _titleAudioProxy;
		/// <summary>
		/// OnEnable copies one of these two proxies into m_audioProxy, depending on whether a game
		/// is playing. Every sound in this class plays through m_audioProxy without a null check on
		/// the proxy itself, so it has to be set before any sound plays.
		/// </summary>
		public MenuAudioProxy _ingameAudioProxy;
		MenuAudioProxy m_audioProxy;

		// ---------------------------------------------------------------------

		[Space]
		public float _spacingHighlight = 17F;

		// ---------------------------------------------------------------------
		[Space]
		public float _spacingDefault = 2.2F;

		// ---------------------------------------------------------------------
		[Space]
		public float _spacingClick = 10F;

		// ---------------------------------------------------------------------
		[Space]
		public float _enterTime = 0.25F;

		// ---------------------------------------------------------------------
		[Space]
		public float _exitTime = 0.125F;

		// ---------------------------------------------------------------------
		public AnimationCurve _enterCurve = new AnimationCurve();

		// ---------------------------------------------------------------------
		[Space]
		public float _clickTime = 0.25F;

		// ---------------------------------------------------------------------
		private TextMeshProUGUI m_currentText { get; set; }
		/// <summary>
		/// Label whose enter animation is running. A repeated enter on the same label leaves that
		/// animation alone instead of restarting it.
		/// </summary>
		private TextMeshProUGUI m_currentEnterText;
		/// <summary>
		/// Handle of the enter animation; it is stopped when another label is entered or when this
		/// label's exit runs.
		/// </summary>
		private Coroutine m_currentEnterCoroutine;
		private Coroutine m_currentPushButton;

		/// <summary>
		/// Checked by the hover and click gates; WaitForKeybindInput clears it when it ends.
		/// </summary>
		private bool m_waitingForTransition;

		/// <summary>
		/// True while a keybind capture waits for a key. It blocks hovering, clicking and
		/// AttemptUnpause.
		/// </summary>
		private bool m_waitingForAction;

		/// <summary>
		/// Every keybind button under this menu, refreshed together by SetKeybinds.
		/// </summary>
		private KeybindButton[] m_keybindButtons;
		/// <summary>
		/// Set at the end of DelayAwake. The first OnEnable comes before DelayAwake has run, so
		/// that call skips ShowDynamicButtons and DelayAwake shows the buttons itself.
		/// </summary>
		private bool m_initialized = false;

		/// <summary>
		/// Reset to the default colour on each enable, so a label that was highlighted when the
		/// menu closed does not stay highlighted.
		/// </summary>
		private TextMeshProUGUI m_lastSelectedText;

		/// <summary>
		/// The Return trigger that the pause key fires while m_onSubscreen is true; DoChangeScreen
		/// sets it from the screen name.
		/// </summary>
		private string m_currentReturnString;
		/// <summary>
		/// True after a screen trigger whose name contains "GoTo"; it decides what the pause key
		/// does in Update.
		/// </summary>
		private bool m_onSubscreen;
		// ---------------------------------------------------------------------
		[Header("Partner Cards")]
		public Image _partnerCard1;
		/// <summary>
		/// Shown one after the other by WaitForPartnerCards, for _partnerCard1Time and
		/// _partnerCard2Time seconds of unscaled time.
		/// </summary>
		public Image _partnerCard2;

		// ---------------------------------------------------------------------
		public float _partnerCard1Time = 5.0F;

		// ---------------------------------------------------------------------
		public float _partnerCard2Time = 5.0F;

		// ---------------------------------------------------------------------
		[Space]
		public FMODUnity.StudioEventEmitter _partnerCardEvent;
		public FMODUnity.StudioEventEmitter _changeCardEvent;

		// ---------------------------------------------------------------------

		public GameObject[] _allScreens;
		private Dictionary<TextMeshProUGUI, Coroutine> m_allAnimations = new Dictionary<TextMeshProUGUI, Coroutine>();

		/// <summary>
		/// Gets a restart notice from UpdateSettingManager once auraBeenEnabled is set.
		/// </summary>
		public TextMeshProUGUI _auraLabel;

		// ---------------------------------------------------------------------
		void Awake()
		{
			// Passing true includes inactive children, so keybind buttons on hidden screens are
			// found too.
			m_keybindButtons = GetComponentsInChildren<KeybindButton>(true);

			StartCoroutine(DelayAwake());
		}

		// ---------------------------------------------------------------------
		void OnEnable()
		{
			// Each enable starts on the main screen, so the pause key acts at the top level until
			// a GoTo trigger runs.
			m_onSubscreen = false;
			
			if(m_lastSelectedText)
				m_lastSelectedText.color = _buttonDefault;

			// Only one FMOD listener is left on: the player's while a game is playing, the menu's
			// own otherwise.
			if(PlayerProxy.studioListener != null)
				PlayerProxy.studioListener.enabled = GameManager.gamePlaying;

			if(_studioListener != null)
				_studioListener.enabled = !GameManager.gamePlaying;

			for(int k = 0; k < _gameBackgrounds.Length; k++)
				_gameBackgrounds[k].SetActive(GameManager.gamePlaying);
			
			if(GameManager.gamePlaying)
				m_audioProxy = _ingameAudioProxy;
			else
				m_audioProxy = _titleAudioProxy;

			// Parameter value 0 stands for the main screen; DoChangeScreen sets the other values.
			FMODBridge.SetGlobalParameter("CurrentSubmenu", 0F);

			if(m_audioProxy._mainMusic != null)
				m_audioProxy._mainMusic.Play();

			// On the very first enable m_initialized is still false, and DelayAwake shows the
			// buttons instead.
			if(m_initialized)
				ShowDynamicButtons();
		}

		// ---------------------------------------------------------------------
		void OnDisable()
		{
			// Stops the same main music event that OnEnable started through the proxy it picked.
			if(m_audioProxy._mainMusic != null)
				m_audioProxy._mainMusic.Stop();
		}

		// ---------------------------------------------------------------------
		void ShowDynamicButtons()
		{
			// Continue appears only on the title menu and only when save slot 1 holds a game.
			// DoContinueGame then starts play with loadGame set to true.
			_continueButton.SetActive(!GameManager.gamePlaying && PixelCrushers.SaveSystem.HasSavedGameInSlot(1));
			_newGameButton.SetActive(!GameManager.gamePlaying);
			_returnButton.SetActive(GameManager.gamePlaying);
			_quitButton.SetActive(!GameManager.gamePlaying);
			_saveAndQuitButton.SetActive(GameManager.gamePlaying);
			_exitToMenuButton.SetActive(GameManager.gamePlaying);
		}

		// ---------------------------------------------------------------------
		IEnumerator DelayAwake()
		{
			// Everything below runs after the first frame has finished rendering, not during
			// Awake.
			yield return new WaitForEndOfFrame();

			s_instance = this;

			// Uses MenuApply, the same variant UpdateSettingManager calls when no game is playing.
			SettingManager.MenuApply();

			ShowDynamicButtons();

			m_initialized = true;

			// Starts the splash sequence: partner cards, then WaitForInput, then the menu intro.
			StartCoroutine(WaitForPartnerCards());
		}

		// ---------------------------------------------------------------------
		IEnumerator WaitForPartnerCards()
		{
			// This event keeps playing across both cards and is stopped after the second one.
			if(_partnerCardEvent != null)
				_partnerCardEvent.Play();

			_partnerCard1.gameObject.SetActive(true);

			// Two extra frames pass before timing starts, so the first card stays up for
			// _partnerCard1Time seconds plus two frames.
			yield return null;
			yield return null;
			// Unscaled delta time keeps the countdown running even when Time.timeScale is 0.
			for(float t = 0F; t < _partnerCard1Time; t += Time.unscaledDeltaTime)
				yield return null;

			_partnerCard1.gameObject.SetActive(false);
			_partnerCard2.gameObject.SetActive(true);

			if(_changeCardEvent != null)
				_changeCardEvent.Play();

			for(float t = 0F; t < _partnerCard2Time; t += Time.unscaledDeltaTime)
				yield return null;

			_partnerCard2.gameObject.SetActive(false);

			if(_partnerCardEvent != null)
				_partnerCardEvent.Stop();

			// Hands over to WaitForInput only after the second card has been hidden.
			StartCoroutine(WaitForInput());
		}

		// ---------------------------------------------------------------------
		IEnumerator WaitForInput()
		{
			// Input.anyKeyDown is also true for mouse buttons, so a click dismisses the splash as
			// well.
			while(!Input.anyKeyDown)
				yield return null;
			
			_splashAnimator.SetTrigger("Start");

			if(m_audioProxy._mainOpen != null)
				m_audioProxy._mainOpen.Play();

			// A fixed wait of 1.15 seconds of unscaled time before the splash is swapped for the
			// menu animator.
			for(float t = 0F; t < 1.15F; t += Time.unscaledDeltaTime)
				yield return null;

			_splashAnimator.gameObject.SetActive(false);
			_animator.gameObject.SetActive(true);

			// Waits one frame after activating the animator before WaitForAnimation starts
			// sampling its state.
			yield return null;

			StartCoroutine(WaitForAnimation());
		}

		// ---------------------------------------------------------------------
		void Update()
		{
			// The pause key steps back one level. From a subscreen it fires the stored Return
			// trigger; from the top level it resumes play, or on the title menu it opens the exit
			// screen.
			if(InputManagement.GlobalInput.pauseDown)
			{
				if(m_onSubscreen)
				{
					FunctionSetScreen(m_currentReturnString);
				}
				else
				{
					// Called directly rather than through FunctionReturnToGame, so this path skips
					// the ClickButton gates and the click sound.
					if(GameManager.gamePlaying)
						DoReturnToGame(null, "GoToReturnSilent");
					
					else
						FunctionSetScreen("GoToExit");
				}
			}
		}

		// ---------------------------------------------------------------------
		IEnumerator DelayUnpauseGame()
		{
			// Defers GameManager.UnpauseGame by one frame.
			yield return null;
			GameManager.UnpauseGame();
		}

		// ---------------------------------------------------------------------
		public void FunctionButtonEnterSpaced(TextMeshProUGUI text)
		{
			// The Spaced variants use _spacingDefault as the resting spacing instead of 0.
			OnFunctionButtonEnter(text, true);
		}

		// ---------------------------------------------------------------------
		public void FunctionButtonEnter(TextMeshProUGUI text)
		{
			OnFunctionButtonEnter(text, false);
		}

		// ---------------------------------------------------------------------
		void OnFunctionButtonEnter(TextMeshProUGUI text, bool wideSpacing)
		{
			// All three gates must be open; the same checks guard exit and click.
			if(animatorLocked)
				return;

			if(m_waitingForAction)
				return;

			if(m_waitingForTransition)
				return;

			// Only a different label restarts the animation. Entering the same label again keeps
			// its running coroutine and only reapplies the colour and sound.
			if(m_currentEnterText != text)
			{
				if(m_currentEnterCoroutine != null)
					StopCoroutine(m_currentEnterCoroutine);

				m_currentEnterText = text;
				m_currentEnterCoroutine = StartCoroutine(OnEnterButton(text, wideSpacing));
			}
			m_lastSelectedText = text;
			text.color = _buttonHighlight;

			if(m_audioProxy._menuMouseover != null)
				m_audioProxy._menuMouseover.Play();
		}

		// ---------------------------------------------------------------------
		IEnumerator OnEnterButton(TextMeshProUGUI text, bool wideSpacing)
		{
			// Starts from where the current spacing lies on the rest-to-highlight range, so an
			// interrupted exit continues smoothly. With rest 0, highlight 17 and spacing 8.5, t
			// starts at 0.5.
			float startPosition = Mathf.InverseLerp(wideSpacing ? _spacingDefault : 0F, _spacingHighlight, text.characterSpacing);

			// t grows by frame time divided by _enterTime, so a full sweep takes _enterTime
			// seconds and a sweep from 0.5 takes half of that.
			for(float t = startPosition; t < 1F; t += Time.unscaledDeltaTime / _enterTime)
			{
				// _enterCurve shapes the easing, and Lerp clamps its factor to the range 0 to 1.
				text.characterSpacing = Mathf.Lerp(wideSpacing ? _spacingDefault : 0F, _spacingHighlight, _enterCurve.Evaluate(t));
				yield return null;
			}

			// Snaps to the exact highlight value, because the loop ends before t reaches 1.
			text.characterSpacing = _spacingHighlight;
		}

		// ---------------------------------------------------------------------
		public void FunctionButtonExitSpaced(TextMeshProUGUI text)
		{
			OnFunctionButtonExit(text, true);
		}

		// ---------------------------------------------------------------------
		public void FunctionButtonExit(TextMeshProUGUI text)
		{
			OnFunctionButtonExit(text, false);
		}

		// ---------------------------------------------------------------------
		void OnFunctionButtonExit(TextMeshProUGUI text, bool wideSpacing)
		{
			if(animatorLocked)
				return;

			if(m_waitingForAction)
				return;

			if(m_waitingForTransition)
				return;

			// The enter animation is cancelled only if it belongs to this label.
			if(m_currentEnterText == text)
			{
				if(m_currentEnterCoroutine != null)
					StopCoroutine(m_currentEnterCoroutine);

				m_currentEnterText = null;
				m_currentEnterCoroutine = null;
			}
			
			// Exit coroutines are not tracked. Only ClickButton's StopAllCoroutines, or disabling
			// the menu, ends them early.
			StartCoroutine(OnExitButton(text, wideSpacing));
			text.color = _buttonDefault;
		}

		// ---------------------------------------------------------------------
		IEnumerator OnExitButton(TextMeshProUGUI text, bool wideSpacing)
		{
			// The range is reversed here: the highlight value maps to 0 and rest maps to 1. With
			// highlight 17, rest 2.2 and spacing 9.6, t starts at 0.5.
			float startPosition = Mathf.InverseLerp(_spacingHighlight, wideSpacing ? _spacingDefault : 0F, text.characterSpacing);

			for(float t = startPosition; t < 1F; t += Time.unscaledDeltaTime / _exitTime)
			{
				// Linear, with no curve, over _exitTime seconds.
				text.characterSpacing = Mathf.Lerp(_spacingHighlight, wideSpacing ? _spacingDefault : 0F, t);
				yield return null;
			}

			// Writes the exact resting spacing after the loop.
			text.characterSpacing = wideSpacing ? _spacingDefault : 0F;
			yield return null;
		}

		// ---------------------------------------------------------------------
		void ClickButton(TextMeshProUGUI text, Action<TextMeshProUGUI, object> action, object actionObject, bool isSubmenu)
		{
			if(animatorLocked)
				return;

			if(m_waitingForAction)
				return;

			if(m_waitingForTransition)
				return;

			// Stops every coroutine on this component, hover animations included, so labels keep
			// whatever spacing they had at that moment.
			StopAllCoroutines();

			// Submenu clicks, which are option changes and Return triggers, wait for the click
			// animation. Every other click runs its action through OnPushButton straight away.
			if(isSubmenu)
			{
				if(m_currentPushButton != null)
					StopCoroutine(m_currentPushButton);

				m_currentPushButton = StartCoroutine(OnPushButtonAnimated(text, action, actionObject));
			}
			else
			{
				StartCoroutine(OnPushButton(text, action, actionObject));
			}
			
			// Submenu clicks play the submenu click sound; all others play the main click sound.
			if(isSubmenu)
			{
				if(m_audioProxy._submenuClick != null)
					m_audioProxy._submenuClick.Play();
			}
			else
			{
				if(m_audioProxy._mainClick != null)
					m_audioProxy._mainClick.Play();
			}
		}

		// ---------------------------------------------------------------------
		IEnumerator OnPushButtonAnimated(TextMeshProUGUI text, Action<TextMeshProUGUI, object> action, object actionObject)
		{
			text.color = _buttonClick;

			// Waits 1.025 times _clickTime in unscaled seconds; with _clickTime at 0.25 that is
			// about 0.256 s.
			for(float t = 0F; t < 1.025F; t += Time.unscaledDeltaTime / _clickTime)
				yield return null;

			// Returns to the highlight colour only if AssignText has not switched to another label
			// since the click; otherwise the click colour remains.
			if(m_currentText == text)
				text.color = _buttonHighlight;

			// The action runs only once the click animation has finished.
			action(text, actionObject);
		}

		// ---------------------------------------------------------------------
		IEnumerator OnPushButton(TextMeshProUGUI text, Action<TextMeshProUGUI, object> action, object actionObject)
		{
			// A coroutine runs synchronously up to its first yield, so the action still runs in
			// the same frame as the click.
			action(text, actionObject);
			yield return null;
		}

		// ---------------------------------------------------------------------
		void UpdateSettingManager()
		{
			// Saves first, then applies the settings with the variant that fits whether a game is
			// playing.
			SettingManager.Save();

			if(GameManager.gamePlaying)
				SettingManager.Apply();
			
			else
				SettingManager.MenuApply();

			// Once aura has been turned off during play, the label asks for a restart.
			if(SettingManager.auraBeenEnabled)
				_auraLabel.text = "Volumetric Light (Requires Restart)";
		}

		// ---------------------------------------------------------------------
		public void AssignText(TextMeshProUGUI text)
		{
			// Every Function method acts on the label stored here, so this must be called before
			// them.
			m_currentText = text;
		}

		// ---------------------------------------------------------------------
		public void FunctionSetScreen(string targetScreen)
		{
			// Targets that contain "return" in any letter case count as submenu clicks and get the
			// click animation and submenu sound. For example, "ReturnFromSystem" is a submenu
			// click and "GoToSystem" is not.
			ClickButton(m_currentText, DoChangeScreen, targetScreen, targetScreen.ToLower().Contains("return") ? true : false);
		}

		// ---------------------------------------------------------------------
		public void FunctionPlay(string animation)
		{
			// The argument is the Animator trigger that DoPlayGame fires.
			ClickButton(m_currentText, DoPlayGame, animation, false);
		}

		// ---------------------------------------------------------------------
		public void FunctionExit()
		{
			ClickButton(m_currentText, DoExitGame, null, false);
		}

		// ---------------------------------------------------------------------
		public void FunctionReturnToGame(string animation)
		{
			ClickButton(m_currentText, DoReturnToGame, animation, false);
		}

		// ---------------------------------------------------------------------
		public void FunctionReturnToMenu()
		{
			ClickButton(m_currentText, DoReturnToMenu, null, false);
		}

		// ---------------------------------------------------------------------
		public void FunctionContinue(string animation)
		{
			ClickButton(m_currentText, DoContinueGame, animation, false);
		}

		// ---------------------------------------------------------------------
		public void FunctionAura()
		{
			// Option handlers are all submenu clicks, so each waits for the click animation before
			// changing its setting.
			ClickButton(m_currentText, DoAura, null, true);
		}

		// ---------------------------------------------------------------------
		public void FunctionInvertMouse()
		{
			ClickButton(m_currentText, DoInvertMouse, null, true);
		}

		// ---------------------------------------------------------------------
		public void FunctionMouseSensitivity(BaseEventData baseData)
		{
			// The event's mouse button is passed on and decides in DoMouseSensitivity whether the
			// value goes up or down.
			ClickButton(m_currentText, DoMouseSensitivity, baseData, true);
		}

		// ---------------------------------------------------------------------
		public void FunctionFOV(BaseEventData baseData)
		{
			ClickButton(m_currentText, DoFOV, baseData, true);
		}

		// ---------------------------------------------------------------------
		public void FunctionVolume(BaseEventData baseData)
		{
			ClickButton(m_currentText, DoVolume, baseData, true);
		}

		// ---------------------------------------------------------------------
		public void FunctionToggleRun()
		{
			ClickButton(m_currentText, DoRunToggle, null, true);
		}

		// ---------------------------------------------------------------------
		public void FunctionToggleCrouch()
		{
			ClickButton(m_currentText, DoCrouchToggle, null, true);
		}

		// ---------------------------------------------------------------------
		public void FunctionChangeWindowed()
		{
			ClickButton(m_currentText, DoChangeWindowed, null, true);
		}

		// ---------------------------------------------------------------------
		public void FunctionChangeResolution(BaseEventData baseData)
		{
			ClickButton(m_currentText, DoChangeResolution, baseData, true);
		}

		// ---------------------------------------------------------------------
		public void FunctionSetKeybind(KeybindButton keyBindButton)
		{
			// The KeybindButton travels as the action object to DoSetKeybind.
			ClickButton(m_currentText, DoSetKeybind, keyBindButton, true);
		}

		// ---------------------------------------------------------------------
		void DoChangeScreen(TextMeshProUGUI text, object targetScreen)
		{
			CloseAllScreens();
			string targetScreenString = targetScreen as string;

			// An empty target means the main screen: no trigger is fired and the menu counts as
			// the full menu.
			bool unset = targetScreenString == string.Empty;

			// Re-enabled here because WaitForAnimation disables it at the end of each transition.
			_animator.enabled = true;
			if(!unset)
				_animator.SetTrigger(targetScreenString);

			// Any target containing "GoTo" is a subscreen; Return targets and the empty target are
			// not.
			m_onSubscreen = targetScreenString.Contains("GoTo");
			// On the pause menu only the empty target counts as full, so the pause menu sets the
			// parameter only to 0.
			bool isFullMenu = unset || !GameManager.gamePlaying;

			// Name checks run in this order. On the title menu, "GoToSystem" sets the parameter to
			// 1 and stores "ReturnFromSystem", while "ReturnFromSystem" itself takes this first
			// branch and sets 0. During play, "ReturnFromSystem" reaches the System branch and
			// only stores its own return name.
			if(!m_onSubscreen && isFullMenu)
			{
				FMODBridge.SetGlobalParameter("CurrentSubmenu", 0F);
			}
			else if(targetScreenString.Contains("System"))
			{
				if(isFullMenu)
					FMODBridge.SetGlobalParameter("CurrentSubmenu", 1F);

				m_currentReturnString = "ReturnFromSystem";
			}
			else if(targetScreenString.Contains("Controls"))
			{
				if(isFullMenu)
					FMODBridge.SetGlobalParameter("CurrentSubmenu", 2F);

				m_currentReturnString = "ReturnFromControls";
			}
			else if(targetScreenString.Contains("Keybinds"))
			{
				if(isFullMenu)
					FMODBridge.SetGlobalParameter("CurrentSubmenu", 3F);

				m_currentReturnString = "ReturnFromKeybinds";
			}
			else if(targetScreenString.Contains("Exit"))
			{
				// The exit screen shares parameter value 1 with the system screen.
				if(isFullMenu)
					FMODBridge.SetGlobalParameter("CurrentSubmenu", 1F);

				m_currentReturnString = "ReturnFromExit";
			}
			
			// Passes unset as the isFullMenu argument of DelayScreenChangeAudio.
			StartCoroutine(DelayScreenChangeAudio(unset));

			StartCoroutine(WaitForAnimation());
		}

		// ---------------------------------------------------------------------
		IEnumerator DelayScreenChangeAudio(bool isFullMenu)
		{
			// The sound is chosen one frame later. Opening a subscreen plays submenu open, going
			// to the main screen plays main open, and anything else plays submenu close.
			yield return null;
			if(m_onSubscreen)
			{
				if(m_audioProxy._submenuOpen != null)
					m_audioProxy._submenuOpen.Play();
			}
			else if(isFullMenu)
			{
				if(m_audioProxy._mainOpen)
					m_audioProxy._mainOpen.Play();
			}
			else
			{
				if(m_audioProxy._submenuClose != null)
					m_audioProxy._submenuClose.Play();
			}
		}

		// ---------------------------------------------------------------------
		IEnumerator WaitForAnimation()
		{
			// Starts reading the animator state only from the next frame, after the trigger set
			// this frame.
			yield return null;
			// Reads layer 0 only. For a looping state, normalizedTime passes 1 at the end of the
			// first loop.
			while(_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1F)
				yield return null;

			// Disabling the animator holds the screen in its final pose until the next trigger.
			_animator.enabled = false;
		}

		// ---------------------------------------------------------------------
		void DoPlayGame(TextMeshProUGUI text, object stringObject)
		{
			// During play only the trigger fires; the start sequence runs only from the title
			// menu.
			_animator.enabled = true;
			_animator.SetTrigger(stringObject.ToString());
			if(!GameManager.gamePlaying)
				StartCoroutine(WaitForAnimationPlayGame());
		}

		// ---------------------------------------------------------------------
		IEnumerator WaitForAnimationPlayGame(bool loadGame = false)
		{
			// loadGame is true only when called from DoContinueGame.
			yield return null;

			if(m_audioProxy._mainClose != null)
				m_audioProxy._mainClose.Play();

			while(_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1F)
				yield return null;

			_animator.enabled = false;

			// Switches to the player's listener before GameManager.PlayGame.
			if(PlayerProxy.studioListener != null)
				PlayerProxy.studioListener.enabled = true;

			if(_studioListener != null)
				_studioListener.enabled = false;

			GameManager.PlayGame(loadGame);
			for(int k = 0; k < _menuBackgrounds.Length; k++)
				_menuBackgrounds[k].SetActive(false);
			
			CloseAllScreens();

			// Deactivating runs OnDisable, which stops the main music, and also ends this
			// coroutine.
			gameObject.SetActive(false);
		}

		// ---------------------------------------------------------------------
		void DoExitGame(TextMeshProUGUI text, object nullObject)
		{
			GameManager.ExitGame();
		}

		// ---------------------------------------------------------------------
		void DoReturnToGame(TextMeshProUGUI text, object stringObject)
		{
			_animator.enabled = true;
			// Update passes "GoToReturnSilent" here directly; FunctionReturnToGame passes its own
			// trigger.
			_animator.SetTrigger(stringObject.ToString());
			StartCoroutine(WaitForAnimationReturnToGame());
		}

		// ---------------------------------------------------------------------
		IEnumerator WaitForAnimationReturnToGame()
		{
			yield return null;

			if(m_audioProxy._mainClose != null)
				m_audioProxy._mainClose.Play();

			while(_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1F)
				yield return null;

			// After the close animation, control returns through GameManager.UnpauseGame.
			_animator.enabled = false;

			CloseAllScreens();
			GameManager.UnpauseGame();
		}

		// ---------------------------------------------------------------------
		void DoReturnToMenu(TextMeshProUGUI text, object nullObject)
		{
			// Runs with no animation and hides the menu straight away.
			CloseAllScreens();
			GameManager.ReturnToMenu();
			gameObject.SetActive(false);
		}

		// ---------------------------------------------------------------------
		void DoContinueGame(TextMeshProUGUI text, object stringObject)
		{
			// Same as DoPlayGame, except that play starts with loadGame set to true.
			_animator.enabled = true;
			_animator.SetTrigger(stringObject.ToString());

			if(!GameManager.gamePlaying)
				StartCoroutine(WaitForAnimationPlayGame(true));
		}

		// ---------------------------------------------------------------------
		void CloseAllScreens()
		{
		}

		// ---------------------------------------------------------------------
		void DoAura(TextMeshProUGUI text, object nullObject)
		{
			// The clicked label carries a MenuOptionPair whose _value is the label showing the
			// setting. Every option handler swaps text for that label first.
			text = text.GetComponent<MenuOptionPair>()._value;
			// Once auraBeenEnabled is set, clicking no longer changes isAura.
			if(!SettingManager.auraBeenEnabled)
				SettingManager.isAura 			= !SettingManager.isAura;

			// Whenever isAura ends up false while a game is playing, this flag is set. That
			// freezes the toggle and makes UpdateSettingManager show the restart notice.
			if(!SettingManager.isAura && GameManager.gamePlaying)
				SettingManager.auraBeenEnabled = true;

			SetAura(text);
			UpdateSettingManager();
		}

		// ---------------------------------------------------------------------
		void DoInvertMouse(TextMeshProUGUI text, object nullObject)
		{
			text = text.GetComponent<MenuOptionPair>()._value;
			SettingManager.invertMouse 		= !SettingManager.invertMouse;

			SetInvert(text);
			UpdateSettingManager();
		}

		// ---------------------------------------------------------------------
		void DoMouseSensitivity(TextMeshProUGUI text, object baseData)
		{
			text = text.GetComponent<MenuOptionPair>()._value;

			// Anything that is not a PointerEventData counts as a left click.
			PointerEventData eventData = baseData as PointerEventData;
			if(eventData == null || eventData.button == PointerEventData.InputButton.Left)
			{
				// Left adds 0.05 and wraps past 3.0 to 0.25: 2.98 becomes 3.03, then 0.25.
				SettingManager.mouseSensitivity += 0.05F;
				if(SettingManager.mouseSensitivity > 3.0F)
					SettingManager.mouseSensitivity 	= 0.25F;
			}
			else if(eventData.button == PointerEventData.InputButton.Right)
			{
				// Right subtracts 0.05 and wraps below 0.125 to 3.0: 0.15 becomes 0.10, then 3.0.
				SettingManager.mouseSensitivity -= 0.05F;
				if(SettingManager.mouseSensitivity < 0.125F)
					SettingManager.mouseSensitivity 	= 3.0F;
			}
			else
			{
				// Any other button, such as the middle one, changes nothing and skips the save.
				return;
			}

			SetSensitivity(text);
			UpdateSettingManager();
		}

		// ---------------------------------------------------------------------
		void DoFOV(TextMeshProUGUI text, object baseData)
		{
			text = text.GetComponent<MenuOptionPair>()._value;
			PointerEventData eventData = baseData as PointerEventData;
			if(eventData == null || eventData.button == PointerEventData.InputButton.Left)
			{
				// Steps of 5 between 65 and 105 that wrap both ways: 105 + 5 gives 65, and 65 − 5
				// gives 105.
				SettingManager.fov += 5;
				if(SettingManager.fov > 105)
					SettingManager.fov 				= 65;
			}
			else if(eventData.button == PointerEventData.InputButton.Right)
			{
				SettingManager.fov -= 5;
				if(SettingManager.fov < 65)
					SettingManager.fov 				= 105;
			}
			else
			{
				return;
			}

			SetFov(text);
			UpdateSettingManager();
		}

		// ---------------------------------------------------------------------
		void DoVolume(TextMeshProUGUI text, object baseData)
		{
			text = text.GetComponent<MenuOptionPair>()._value;
			PointerEventData eventData = baseData as PointerEventData;
			if(eventData == null || eventData.button == PointerEventData.InputButton.Left)
			{
				SettingManager.volume += 0.05F;
				// The limit is 1.01, so a sum that lands just above 1 through float rounding still
				// counts as 100%. A further step from 1.0 gives 1.05 and wraps to 0.
				if(SettingManager.volume > 1.01F)
					SettingManager.volume 			= 0F;
			}
			else if(eventData.button == PointerEventData.InputButton.Right)
			{
				SettingManager.volume -= 0.05F;
				// 0.02 − 0.05 gives −0.03, which wraps to 1.0.
				if(SettingManager.volume < 0F)
					SettingManager.volume 			= 1F;
			}
			else
			{
				return;
			}

			SetVolume(text);
			UpdateSettingManager();
		}

		// ---------------------------------------------------------------------
		void DoRunToggle(TextMeshProUGUI text, object nullObject)
		{
			text = text.GetComponent<MenuOptionPair>()._value;
			SettingManager.runToggle 		= !SettingManager.runToggle;

			SetRunToggle(text);
			UpdateSettingManager();
		}

		// ---------------------------------------------------------------------
		void DoCrouchToggle(TextMeshProUGUI text, object nullObject)
		{
			text = text.GetComponent<MenuOptionPair>()._value;
			SettingManager.crouchToggle 	= !SettingManager.crouchToggle;

			SetCrouchToggle(text);
			UpdateSettingManager();
		}

		// ---------------------------------------------------------------------
		void DoChangeWindowed(TextMeshProUGUI text, object nullObject)
		{
			text = text.GetComponent<MenuOptionPair>()._value;
			// Stores the mode opposite to the current one: being fullscreen now stores windowed as
			// true.
			SettingManager.isWindowed 	= Screen.fullScreen ? true : false;
			UpdateSettingManager();
			
			SetWindowed(text);
		}

		// ---------------------------------------------------------------------
		void DoChangeResolution(TextMeshProUGUI text, object baseData)
		{
			text = text.GetComponent<MenuOptionPair>()._value;
			PointerEventData eventData = baseData as PointerEventData;

			// Left moves to the next resolution and right to the previous one, wrapping at both
			// ends. With 4 entries, index 3 goes to 0 and index 0 goes to 3.
			int index = ResolutionManager.IndexOf(SettingManager.resolution);
			List<ResolutionManager.ShortRes> availableResolutions = ResolutionManager.available;

			if(eventData == null || eventData.button == PointerEventData.InputButton.Left)
			{
				index ++;
			}
			else if(eventData.button == PointerEventData.InputButton.Right)
			{
				index --;
			}
			else
			{
				return;
			}
				
			if(index >= availableResolutions.Count)
				index = 0;

			if(index < 0)
				index = availableResolutions.Count - 1;

			SettingManager.resolution = availableResolutions[index];
			// Saved and applied before the label is refreshed.
			UpdateSettingManager();
			SetResolution(text);
		}

		// ---------------------------------------------------------------------
		void DoSetKeybind(TextMeshProUGUI text, object keybindButton)
		{
			text = text.GetComponent<MenuOptionPair>()._value;
			// Set before the capture starts, so any other hover or click in this frame is blocked.
			m_waitingForAction = true;
			StartCoroutine(WaitForKeybindInput(text, keybindButton as KeybindButton));
		}

		// ---------------------------------------------------------------------
		IEnumerator WaitForKeybindInput(TextMeshProUGUI text, KeybindButton button)
		{
			m_waitingForAction = true;

			// Passed by ref, so DetectInput can write the detected binding into it; the loop ends
			// when it returns true.
			InputManagement.AssignedInput assignedInput = button.assignedInput;
			// Placeholder text until SetKeybinds rewrites every keybind label.
			text.text = "...";

			bool waitingForInput = true;
			while(waitingForInput)
			{
				if(InputManagement.KeybindManager.DetectInput(ref assignedInput))
				{
					UpdateSettingManager();
					waitingForInput = false;
				}
				
				// The pause key cancels without saving. Update runs before coroutines resume, so
				// in that frame Update still meets m_waitingForAction and does not also leave the
				// screen.
				if(InputManagement.GlobalInput.pauseDown)
				{
					waitingForInput = false;
				}

				yield return null;
			}

			// Rewrites every keybind label from its binding, which also replaces the "..."
			// placeholder.
			SetKeybinds();

			m_waitingForAction = false;
			m_waitingForTransition = false;
		}

		// ---------------------------------------------------------------------
		public void SetAura(TextMeshProUGUI text)
		{
			text.text = (SettingManager.isAura ? "Enabled" : "Disabled");
		}

		// ---------------------------------------------------------------------
		public void SetInvert(TextMeshProUGUI text)
		{
			text.text = (SettingManager.invertMouse ? "Yes" : "No");
		}

		// ---------------------------------------------------------------------
		public void SetSensitivity(TextMeshProUGUI text)
		{
			// Shows the multiplier as a rounded percent: 1.25 gives "125%".
			text.text = (Mathf.Round(SettingManager.mouseSensitivity * 100F)).ToString() + "%";
		}

		// ---------------------------------------------------------------------
		public void SetFov(TextMeshProUGUI text)
		{
			text.text = SettingManager.fov.ToString();
		}

		// ---------------------------------------------------------------------
		public void SetVolume(TextMeshProUGUI text)
		{
			// Rounding hides float residue: 0.35 becomes "35%" even if the sum is 34.999 when
			// scaled.
			text.text = (Mathf.Round(SettingManager.volume * 100F)).ToString() + "%";
		}

		// ---------------------------------------------------------------------
		public void SetRunToggle(TextMeshProUGUI text)
		{
			text.text = (SettingManager.runToggle ? "Enabled" : "Disabled");
		}

		// ---------------------------------------------------------------------
		public void SetCrouchToggle(TextMeshProUGUI text)
		{
			text.text = (SettingManager.crouchToggle ? "Enabled" : "Disabled");
		}

		// ---------------------------------------------------------------------
		public void SetWindowed(TextMeshProUGUI text)
		{
			text.text = (Screen.fullScreen ? "Yes" : "No");
		}

		// ---------------------------------------------------------------------
		public void SetResolution(TextMeshProUGUI text)
		{
			// The resolution value is shown only while windowed, the one mode that uses it.
			if(Screen.fullScreen)
				text.gameObject.SetActive(false);
			else
				text.gameObject.SetActive(true);

			text.text = SettingManager.resolution.ToString();
		}

		// ---------------------------------------------------------------------
		public void SetKeybinds()
		{
			// Each button rebuilds its own text.
			for(int k = 0; k < m_keybindButtons.Length; k++)
				m_keybindButtons[k].UpdateText();
		}

		// ---------------------------------------------------------------------
		public bool UnpauseSignal()
		{
			// Passes on AttemptUnpause's result, which is true only when the menu actually closed.
			return AttemptUnpause();
		}

		// ---------------------------------------------------------------------
		public void PauseSignal()
		{
			PauseGame();
		}

		// ---------------------------------------------------------------------
		bool AttemptUnpause()
		{
			// Refused while a keybind capture is waiting.
			if(m_waitingForAction)
				return false;

			// Closes only when the first entry of _allScreens is active in the hierarchy and a
			// game is playing; every other case returns false.
			if(_allScreens[0].activeInHierarchy && GameManager.gamePlaying)
			{
				UnpauseGame();
				return true;
			}
			else if(!_allScreens[0].activeInHierarchy)
			{
				return false;
			}
			else
			{
				return false;
			}
		}

		// ---------------------------------------------------------------------
		void UnpauseGame()
		{
			// Ends all running coroutines, then hides the menu; its OnDisable stops the main
			// music.
			StopAllCoroutines();
			gameObject.SetActive(false);
		}

		// ---------------------------------------------------------------------
		void PauseGame()
		{
			// Activating first runs OnEnable, which picks the audio proxy used just below and
			// resets the subscreen state.
			gameObject.SetActive(true);
			if(m_audioProxy._mainOpen != null)
				m_audioProxy._mainOpen.Play();

			GoToMainMenu();
		}

		// ---------------------------------------------------------------------
		public void GoToMainMenu()
		{
			// Stops everything, then shows the main screen through the empty target, which fires
			// no trigger and counts as the full menu.
			StopAllCoroutines();

			DoChangeScreen(null, string.Empty);
		}

		// ---------------------------------------------------------------------
		static ConsoleCommandCallback debugFastPlayer;
		static ConsoleCommandCallback debugFastDialogue;

		// ---------------------------------------------------------------------
		[RuntimeInitializeOnLoadMethod]
		public static void RegisterDebug()
		{
			// Unity calls this static method once at startup, without needing any Menu instance.
			ConsoleCommandsRepository repo = ConsoleCommandsRepository.Instance;

			repo.RegisterCommand("Player.FastDialogue", DebugFastDialogue);
			repo.RegisterCommand("Player.FastPlayer", DebugFastPlayer);
		}

		// ---------------------------------------------------------------------
		public static string DebugFastDialogue(params string[] args)
		{
			// Only "true" in any case enables it; any other text, or none, disables it.
			bool enabled = args.Length > 0 && args[0].ToLower() == "true" ? true : false;
			// The console value goes straight to MenuAnimatorLock's static override.
			MenuAnimatorLock.lockOverride = enabled;

			return "Fast Dialogue set to " + enabled.ToString();
		}

		// ---------------------------------------------------------------------
		public static string DebugFastPlayer(params string[] args)
		{
			// Fixes the run speed at 15; this command offers no way to set it back.
			PlayerProxy.motor.properties.movement.runSpeed = 15F;
			return "Player set to fast";
		}

		/// <summary>
		/// Read by every hover and click gate, so _animatorLock must be assigned.
		/// </summary>
		public bool animatorLocked { get { return _animatorLock.isLocked; } }
	}

}
