// The scenes the game loads, laid out in code the way the scene files would hold them: the boot
// scene "Menu", and "Systems", "Environment" and "Audio" that GameManager loads additively.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using FMODUnity;
using AM.Audio;
using AM.Bespoke;
using AM.DaySystem;
using AM.GameManagement;
using AM.GameManagement.InputManagement;
using AM.GameManagement.Menues;
using AM.UI;
using AM.Utilities;
using EVVENEX;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Day classes in story order, with their dayIDs.</summary>
        public static readonly (string id, Type type)[] Days =
        {
            ("1.1", typeof(DayA1D1)), ("1.2", typeof(DayA1D2)),
            ("2.1", typeof(DayA2D1)), ("2.2", typeof(DayA2D2)), ("2.3", typeof(DayA2D3)), ("2.4", typeof(DayA2D4)),
            ("3.1", typeof(DayA3D1)), ("3.2", typeof(DayA3D2)), ("3.3", typeof(DayA3D3)), ("3.4", typeof(DayA3D4)), ("3.5", typeof(DayA3D5)),
            ("4.1", typeof(DayA4D1)), ("4.2", typeof(DayA4D2)), ("4.3", typeof(DayA4D3)),
            ("5.1", typeof(DayA5D1)), ("5.2", typeof(DayA5D2)), ("7.1", typeof(DayA7D1)),
        };

        /// <summary>A new program start: fresh engine and game statics, scenes registered, boot scene built.</summary>
        public static void Boot()
        {
            // Order matters here: the engine and the game's statics are reset first, then the four
            // build methods are registered under the names GameManager is given in
            // BuildGameManager, and only then does the engine start and load "Menu" by that
            // registered name.
            Engine.Reset();
            ResetGameStatics();
            SceneManager.Register("Menu", BuildMenu);
            SceneManager.Register("Systems", BuildSystems);
            SceneManager.Register("Environment", BuildEnvironment);
            SceneManager.Register("Audio", BuildAudio);
            Engine.Start();
            Engine.LoadScene("Menu");
        }

        /// <summary>
        /// Stays null until the first Boot. After that it holds one entry per writable static field
        /// of the game's assembly, with a deep copy of the value that field had at that first
        /// start.
        /// </summary>
        static List<(FieldInfo field, object value)> s_initialStatics;

        /// <summary>The game keeps static state; a new start gets it as a fresh process would.</summary>
        static void ResetGameStatics()
        {
            // The first call only records the snapshot and returns. Every later call writes a
            // fresh copy of each recorded value back. Copying again on restore means the game's
            // changes to a restored object never reach the snapshot, so a third start still
            // matches the first.
            if (s_initialStatics == null)
            {
                // The assembly is the one that declares Day. Open generic type definitions are
                // skipped because their static fields cannot be read without type arguments.
                // DeclaredOnly lists each field once, under the type that declares it. Constants
                // and readonly statics are left out, so neither is ever written back.
                s_initialStatics = typeof(Day).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
                    .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly)
                    .Select(f => (f, Copy(f.GetValue(null), 0))).ToList();
                return;
            }
            foreach ((FieldInfo field, object value) in s_initialStatics)
                field.SetValue(null, Copy(value, 0));
        }

        /// <summary>
        /// Builds a deep copy. Strings, delegates, Type objects and value types come back as they
        /// are. Past a depth of 8 the reference itself is returned and shared. A reference cycle
        /// therefore stops at that depth and does not recurse forever.
        /// </summary>
        static object Copy(object value, int depth)
        {
            if (value == null || value is string || value is Delegate || value is Type || value.GetType().IsValueType || depth > 8)
                return value;
            // Array.Clone gives an array of the same length and element type. Each slot is then
            // replaced by its own copy one level deeper. For value-type elements Copy returns the
            // boxed value, and SetValue writes it back unchanged.
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Copy(array.GetValue(i), depth + 1), i);
                return copy;
            }
            // MemberwiseClone is protected, so it is reached through reflection. The loop walks
            // every base type as well as the object's own type, because DeclaredOnly on the
            // derived type does not return a base class's private fields. Example: a static
            // List<T> is cloned shallowly, then each of its private fields, including its backing
            // array, is copied, so the restored list shares no storage with the snapshot.
            object clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
            for (Type t = value.GetType(); t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(clone, Copy(f.GetValue(value), depth + 1));
            return clone;
        }

        /// <summary>
        /// With a parent, SetParent with worldPositionStays false puts the new object at the
        /// parent's local origin, not at the world origin. The active flag is applied last, so
        /// callers can build hidden objects in a single call.
        /// </summary>
        static GameObject Make(string name, Transform parent = null, bool active = true)
        {
            GameObject g = new GameObject(name);
            if (parent != null)
                g.transform.SetParent(parent, false);
            g.SetActive(active);
            return g;
        }

        /// <summary>
        /// The component is added after the object's active state is set, so a component made with
        /// active false sits on a hidden object from the start.
        /// </summary>
        static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            return Make(name, parent, active).AddComponent<T>();
        }

        static TextMeshProUGUI Label(string name, Transform parent, string text)
        {
            TextMeshProUGUI t = Make<TextMeshProUGUI>(name, parent);
            t.text = text;
            return t;
        }

        /// <summary>
        /// Each call appends a new entry, even for a type the trigger already has. Two calls with
        /// PointerClick therefore run both actions on one click.
        /// </summary>
        static void On(EventTrigger trigger, EventTriggerType type, Action<BaseEventData> action)
        {
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(d => action(d));
            trigger.triggers.Add(entry);
        }

        /// <summary>
        /// Runs after a build method has made all its objects, so the fill sees them all. Several
        /// build methods then replace or clear what the fill made, so each override has to come
        /// after this call.
        /// </summary>
        static void FillScene()
        {
            Wiring.Fill(SceneManager.GetActiveScene().GetRootGameObjects());
        }

        // ---------------------------------------------------------------- Menu (boot scene)
        static void BuildMenu()
        {
            // The EventSystem and the PointerInput share one object.
            Make<EventSystem>("EventSystem").gameObject.AddComponent<PointerInput>();
            GameObject input = Make("Input");
            input.AddComponent<GlobalInput>();
            input.AddComponent<KeybindManager>();
            input.AddComponent<SettingManager>();
            input.AddComponent<ResolutionManager>();
            GameObject dialogue = Make("Dialogue Manager");
            dialogue.AddComponent<PixelCrushers.DialogueSystem.DialogueSystemController>();
            dialogue.AddComponent<PixelCrushers.SaveSystem>();

            // The game manager, menu screens and HUD are all made first, and the fill runs last
            // over every root object they created.
            BuildGameManager();
            BuildMenuScreens();
            BuildInterface();
            FillScene();
        }

        static void BuildGameManager()
        {
            GameManager gm = Make<GameManager>("GameManager");
            // These names must match the names registered in Boot, since GameManager loads the
            // other scenes by them.
            gm._systemsScene = "Systems";
            gm._worldScene = "Environment";
            gm._audioScene = "Audio";
            gm._sceneNames = new[] { "Systems", "Environment", "Audio" };
            // The public names are read from the manager's own fields at this moment, so the array
            // holds whatever those fields contain when the component is created.
            gm._sceneNamesPublic = new[] { gm._systemPublicName, gm._worldPublicName, gm._audioPublicName };

            // The loading canvas, titlecard and white fade all start hidden under the manager.
            Transform canvas = Make("Loading", gm.transform, false).transform;
            gm._loadingCanvas = canvas.gameObject;
            gm._loadingDialA = Make<Image>("Dial A", canvas);
            gm._loadingDialB = Make<Image>("Dial B", canvas);
            gm._loadingText = Make<TextMeshProUGUI>("Loading Text", canvas);

            gm._titlecardDisplay = Make<TitlecardDisplay>("Titlecard", gm.transform, false);
            gm._whiteFade = Make<CanvasGroup>("White Fade", gm.transform, false);
            gm._shaderVariantPacks = new[] { new ShaderVariantCollection(), new ShaderVariantCollection() };
            // The player prefab is built once per menu scene and handed to the manager to hold.
            gm._playerHolder = BuildPlayer();
        }

        /// <summary>Menu with its screens; the animator's clips switch the screens.</summary>
        static void BuildMenuScreens()
        {
            Menu menu = Make<Menu>("Menu");
            menu._studioListener = menu.gameObject.AddComponent<StudioListener>();
            menu._splashAnimator = Make<Animator>("Splash", menu.transform);
            // The screens hang under this animator's object, which starts hidden. A state switch
            // on it decides which screen shows, through the Clips component added at the end of
            // this method.
            menu._animator = Make<Animator>("Menu Animator", menu.transform, false);
            // UnscaledTime keeps both animators running when Time.timeScale is zero, as it can be
            // while the game is paused.
            menu._splashAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
            menu._animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            menu._partnerCard1 = Make<Image>("Partner Card 1", menu.transform, false);
            menu._partnerCard2 = Make<Image>("Partner Card 2", menu.transform, false);
            menu._titleAudioProxy = Make<MenuAudioProxy>("Title Audio", menu.transform);
            menu._ingameAudioProxy = Make<MenuAudioProxy>("Ingame Audio", menu.transform);
            // Every public field of MenuAudioProxy must accept a StudioEventEmitter. Each field
            // gets an emitter named after it, with a path built from the field name minus its
            // leading underscores. For example, a field _Hover would get "event:/Menu/Hover".
            foreach (MenuAudioProxy proxy in new[] { menu._titleAudioProxy, menu._ingameAudioProxy })
                foreach (FieldInfo f in typeof(MenuAudioProxy).GetFields())
                    f.SetValue(proxy, Emitter(f.Name, proxy.transform, "event:/Menu/" + f.Name.TrimStart('_')));
            menu._buttonDefault = Color.white;
            menu._buttonHighlight = new Color(1, 1, 0);
            menu._buttonClick = Color.red;

            Transform screens = menu._animator.transform;
            // Only the main screen starts shown; the other four start hidden until a Clips state
            // shows them.
            Transform main = Make("Main Screen", screens).transform;
            Transform system = Make("System Screen", screens, false).transform;
            Transform controls = Make("Controls Screen", screens, false).transform;
            Transform keybinds = Make("Keybinds Screen", screens, false).transform;
            Transform exit = Make("Exit Screen", screens, false).transform;
            menu._allScreens = new[] { main.gameObject, system.gameObject, controls.gameObject, keybinds.gameObject, exit.gameObject };
            foreach (GameObject screen in menu._allScreens)
                screen.AddComponent<MenuScreen>();

            // The strings passed to the Function calls are animator state names. Clips maps
            // "Continue", "PlayGame" and "GoToReturn" back to the main screen, and the "GoTo…"
            // states to their own screens.
            menu._continueButton = Button(menu, main, "Continue", _ => menu.FunctionContinue("Continue"));
            menu._newGameButton = Button(menu, main, "New Game", _ => menu.FunctionPlay("PlayGame"));
            menu._returnButton = Button(menu, main, "Return", _ => menu.FunctionReturnToGame("GoToReturn"));
            Button(menu, main, "System", _ => menu.FunctionSetScreen("GoToSystem"));
            Button(menu, main, "Controls", _ => menu.FunctionSetScreen("GoToControls"));
            Button(menu, main, "Keybinds", _ => menu.FunctionSetScreen("GoToKeybinds"));
            menu._exitToMenuButton = Button(menu, main, "Exit to Menu", _ => menu.FunctionReturnToMenu());
            menu._saveAndQuitButton = Button(menu, main, "Save and Quit", _ => menu.FunctionExit());
            menu._quitButton = Button(menu, main, "Quit", _ => menu.FunctionSetScreen("GoToExit"));

            // The show callback writes the option's current value into the row's value label each
            // time the row gets UpdateSelected.
            Option(menu, system, "Windowed", menu.SetWindowed, _ => menu.FunctionChangeWindowed());
            Option(menu, system, "Resolution", menu.SetResolution, menu.FunctionChangeResolution);
            Option(menu, system, "Volume", menu.SetVolume, menu.FunctionVolume);
            // The aura label is the row's own text, reached through the MenuOptionPair that Option
            // attached to it.
            menu._auraLabel = Option(menu, system, "Volumetric Light", menu.SetAura, _ => menu.FunctionAura()).GetComponent<MenuOptionPair>()._label;
            Button(menu, system, "Back", _ => menu.FunctionSetScreen("ReturnFromSystem"));

            Option(menu, controls, "Invert Mouse", menu.SetInvert, _ => menu.FunctionInvertMouse());
            Option(menu, controls, "Mouse Sensitivity", menu.SetSensitivity, menu.FunctionMouseSensitivity);
            Option(menu, controls, "Field of View", menu.SetFov, menu.FunctionFOV);
            Option(menu, controls, "Toggle Run", menu.SetRunToggle, _ => menu.FunctionToggleRun());
            Option(menu, controls, "Toggle Crouch", menu.SetCrouchToggle, _ => menu.FunctionToggleCrouch());
            Button(menu, controls, "Back", _ => menu.FunctionSetScreen("ReturnFromControls"));

            // One row per ActionKey value. The button variable is declared inside the loop, so
            // each click lambda captures its own row's button. The lambda reads that variable only
            // when clicked, after AddComponent has filled it in.
            foreach (ActionKey key in Enum.GetValues(typeof(ActionKey)))
            {
                KeybindButton button = null;
                // No show callback is passed, so Option adds no value updater. The row's text is
                // refreshed instead by the KeybindButton's UpdateText on UpdateSelected.
                GameObject row = Option(menu, keybinds, key.ToString(), null, _ => menu.FunctionSetKeybind(button));
                row.name = "Keybind " + key;
                button = row.AddComponent<KeybindButton>();
                button.actionKey = key;
                button._menuOptionPair = row.GetComponent<MenuOptionPair>();
                On(row.GetComponent<EventTrigger>(), EventTriggerType.UpdateSelected, _ => button.UpdateText());
            }
            Button(menu, keybinds, "Back", _ => menu.FunctionSetScreen("ReturnFromKeybinds"));

            Label("Exit Question", exit, "Quit the game?");
            Button(menu, exit, "Yes", _ => menu.FunctionExit());
            Button(menu, exit, "No", _ => menu.FunctionSetScreen("ReturnFromExit"));

            // Every state name registered here has to match a name passed to FunctionSetScreen,
            // FunctionPlay, FunctionContinue or FunctionReturnToGame above. A state with no entry
            // switches no screen.
            Clips clips = menu._animator.gameObject.AddComponent<Clips>();
            clips.animator = menu._animator;
            clips.Screen("GoToSystem", menu._allScreens, system);
            clips.Screen("GoToControls", menu._allScreens, controls);
            clips.Screen("GoToKeybinds", menu._allScreens, keybinds);
            clips.Screen("GoToExit", menu._allScreens, exit);
            foreach (string back in new[] { "ReturnFromSystem", "ReturnFromControls", "ReturnFromKeybinds", "ReturnFromExit", "Continue", "PlayGame", "GoToReturn", "GoToReturnSilent" })
                clips.Screen(back, menu._allScreens, main);
        }

        static StudioEventEmitter Emitter(string name, Transform parent, string path)
        {
            StudioEventEmitter e = Make<StudioEventEmitter>(name, parent);
            e.Event = path;
            return e;
        }

        /// <summary>A menu button: its text, hover and click wired to Menu as the scene's EventTrigger does.</summary>
        static GameObject Button(Menu menu, Transform screen, string label, Action<BaseEventData> click)
        {
            // The label's object carries the text, the EventTrigger and the MenuSelectible
            // together. The object is what gets returned, so Option can add more components to the
            // same row.
            TextMeshProUGUI text = Label(label, screen, label);
            EventTrigger trigger = text.gameObject.AddComponent<EventTrigger>();
            // On hover, AssignText runs before FunctionButtonEnter, in the same handler.
            On(trigger, EventTriggerType.PointerEnter, _ => { menu.AssignText(text); menu.FunctionButtonEnter(text); });
            On(trigger, EventTriggerType.PointerExit, _ => menu.FunctionButtonExit(text));
            On(trigger, EventTriggerType.PointerClick, click);
            MenuSelectible selectible = text.gameObject.AddComponent<MenuSelectible>();
            selectible._eventTrigger = trigger;
            return text.gameObject;
        }

        /// <summary>An option row: a label, a value that the menu writes, and its click.</summary>
        static GameObject Option(Menu menu, Transform screen, string label, Action<TextMeshProUGUI> show, Action<BaseEventData> click)
        {
            // An option row is a button row with a MenuOptionPair added. Its label is the row's
            // own text, and its value is a child label that starts empty until the show callback
            // fills it.
            GameObject row = Button(menu, screen, label, click);
            MenuOptionPair pair = row.AddComponent<MenuOptionPair>();
            pair._label = row.GetComponent<TextMeshProUGUI>();
            pair._value = Label(label + " Value", row.transform, string.Empty);
            if (show != null)
                On(row.GetComponent<EventTrigger>(), EventTriggerType.UpdateSelected, _ => show(pair._value));
            return row;
        }

        /// <summary>The UI singletons the game calls statically.</summary>
        static void BuildInterface()
        {
            Transform hud = Make("HUD").transform;
            InteractionPanel panel = Make<InteractionPanel>("Interaction Panel", hud);
            panel._display = Make("Interaction Display", panel.transform, false);
            panel._title = Make<TextMeshProUGUI>("Interaction Title", panel._display.transform);
            panel._exitPrompt = Make("Exit Prompt", panel._display.transform);
            // Range(1, 4) yields 1 through 4, giving four rows named "Option 1" to "Option 4",
            // each with a text child named after the row.
            panel._rows = Enumerable.Range(1, 4).Select(i => Make<Button>("Option " + i, panel._display.transform)).ToArray();
            foreach (Button row in panel._rows)
                Make<TextMeshProUGUI>(row.name + " Text", row.transform);
            MessagePanel message = Make<MessagePanel>("Message Panel", hud);
            // Each HUD panel keeps its visible part in a child that starts hidden, while the panel
            // component itself sits on a shown object.
            message._display = Make("Message Display", message.transform, false);
            message._text = Make<TextMeshProUGUI>("Message Text", message._display.transform);
            MixingArrows arrows = Make<MixingArrows>("Mixing Arrows", hud);
            arrows._holder = Make("Arrows", arrows.transform, false);
            arrows._up = Make("Arrow Up", arrows._holder.transform);
            arrows._down = Make("Arrow Down", arrows._holder.transform);
            arrows._left = Make("Arrow Left", arrows._holder.transform);
            arrows._right = Make("Arrow Right", arrows._holder.transform);
            GameTitle title = Make<GameTitle>("Game Title", hud);
            title._title = Make("Title", title.transform, false);
            DialogueCharacterAvatar avatar = Make<DialogueCharacterAvatar>("Character Avatar", hud);
            avatar._avatar = Make("Avatar", avatar.transform, false);
            avatar._canvasGroup = avatar._avatar.AddComponent<CanvasGroup>();
            Credits credits = Make<Credits>("Credits", hud);
            credits._creditsHolder = Make("Credits Holder", credits.transform, false);
            credits._creditsText = Make<RectTransform>("Credits Text", credits._creditsHolder.transform);
        }

        // ---------------------------------------------------------------- Player prefab
        /// <summary>The player prefab: controller, J23Control and its camera, kept out of every scene.</summary>
        public static GameObject BuildPlayer()
        {
            // The controller is 2 tall with radius 0.5, and the camera sits 0.8 above the player
            // object's origin.
            GameObject player = new GameObject("Player").MakePrefab();
            CharacterController controller = player.AddComponent<CharacterController>();
            controller.height = 2f;
            controller.radius = 0.5f;
            controller.skinWidth = 0.08f;
            controller.slopeLimit = 45f;
            controller.stepOffset = 0.3f;
            J23Control motor = player.AddComponent<J23Control>();
            GameObject camera = Make("Camera", player.transform);
            camera.tag = "MainCamera";
            camera.transform.localPosition = new Vector3(0, 0.8f, 0);
            camera.AddComponent<Camera>();
            camera.AddComponent<StudioListener>();
            camera.AddComponent<cakeslice.OutlineEffect>();
            motor.cameraProxy = camera.AddComponent<CameraProxy>();
            // The shudder emitter sits under the camera, next to the audio listener.
            motor.cameraProxy._shudderEmitter = Emitter("Shudder", camera.transform, "event:/Player/Shudder");
            // The crosshair is the player's own, so each new player starts with a plain one and the title menu has none.
            Crosshair crosshair = Make<Crosshair>("Crosshair", camera.transform);
            crosshair._crosshair = Make("Crosshair Dot", crosshair.transform, false);
            crosshair._selected = Make("Crosshair Selected", crosshair.transform, false);
            motor.properties.character.controller = controller;
            // The player is on its own layer 8, outside what its casts test, so they never hit its own capsule.
            player.layer = camera.layer = 8;
            // ~(1 << 8) clears only bit 8: 256 becomes 0xFFFFFEFF, that is -257. Every other layer
            // stays in the mask.
            motor.properties.character.collisionLayers = ~(1 << 8);
            EVVENEX.Internal.Properties p = motor.properties;
            // Both keys hold 1, so the slope multiplier is 1 for every input from -90 to 90. The
            // jump kick curve is likewise flat at 0, and the view tilt falls linearly from 1 to
            // 0.2.
            p.slopes._SpeedCurve = new AnimationCurve(new Keyframe(-90, 1), new Keyframe(90, 1));
            p.fovKick._Curve = AnimationCurve.Linear(0, 0, 1, 1);
            p.jumpKick._Curve = AnimationCurve.Linear(0, 0, 1, 0);
            p.viewTilt._Curve = AnimationCurve.Linear(0, 1, 1, 0.2f);
            p.landingbob._Curve = AnimationCurve.Linear(0, 0, 1, 1);
            p.crouch._ShiftCurve = AnimationCurve.Linear(0, 0, 1, 1);
            // A step cycle (phase 0..2, 0.5 at rest) bobs twice and sways once.
            p.headbob._XCurve = new AnimationCurve(new Keyframe(0, -1), new Keyframe(0.5f, 0), new Keyframe(1, 1), new Keyframe(1.5f, 0), new Keyframe(2, -1));
            // Y runs 1, 0, 1, 0, 1, two full periods per cycle, while X runs -1, 0, 1, 0, -1, one
            // period.
            p.headbob._YCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0), new Keyframe(1, 1), new Keyframe(1.5f, 0), new Keyframe(2, 1));
            // AnimationCurve is a class, so swing and X share one curve object. A change to either
            // curve changes both.
            p.headbob._SwingCurve = p.headbob._XCurve;
            p.footsteps._surfaceAudio = new[]
            {
                new EVVENEX.Internal.Footsteps.SurfaceAudio
                {
                    // This tag matches the floor's tag in BuildEnvironment, which gives walking
                    // there these three emitters.
                    m_tag = "Concrete",
                    jumpEmitter = Emitter("Jump Concrete", player.transform, "event:/Player/JumpConcrete"),
                    landingEmitter = Emitter("Landing Concrete", player.transform, "event:/Player/LandingConcrete"),
                    footstepEmitter = Emitter("Footstep Concrete", player.transform, "event:/Player/FootstepConcrete"),
                },
            };
            // The camera effects: swelling shudder and comedown curves, rising A2D1 curves, the
            // wake-up animation off until played.
            CameraProxy effects = motor.cameraProxy;
            AnimationCurve swell = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
            // One shared curve instance, rising from 0 at time 0 to 1 at 0.5 and back to 0 at 1,
            // is assigned to all five fields. The five "rise" fields likewise share a single
            // linear curve.
            effects._genericBrightness = effects._genericChrome = effects._genericLens = effects._genericColours = effects._comedownCurve = swell;
            AnimationCurve rise = AnimationCurve.Linear(0, 0, 1, 1);
            effects._a1d1Brightness = effects._a1d1Chrome = effects._a1d1Lens = effects._a1d1Colours = effects._a1d1Growth = rise;
            effects._wakeupAnimator = Make<Animator>("Wakeup", camera.transform, false);
            effects._shudderEmitter = Emitter("Shudder", camera.transform, "event:/Player/Shudder");
            // The player is not in any scene, so the scene fill would not reach it; it is filled
            // on its own here.
            Wiring.Fill(new[] { player });
            return player;
        }

        // ---------------------------------------------------------------- Systems
        static void BuildSystems()
        {
            DayManager manager = Make<DayManager>("DayManager");
            // What the fill makes for the days stands under the manager, away from every place the player is taken to.
            manager.transform.position = new Vector3(-50, 0, 50);
            Day previous = null;
            // The days are added in the order of Days. Each day is linked from the one before it
            // through that day's next-day field. For example, 1.1's field gets 1.2 and 3.5's gets
            // 4.1. The last day, 7.1, is linked to none.
            foreach ((string id, Type type) in Days)
            {
                // Each day's spawn is a separate root object, made at the world origin.
                Day day = (Day)manager.gameObject.AddComponent(type);
                day.dayID = id;
                day._playerSpawn = Make("Spawn " + id).transform;
                if (previous != null)
                    NextDayField(previous).SetValue(previous, day);
                previous = day;
            }
            // Single requires exactly one day with id "4.3"; Days lists each id once.
            manager.GetComponent<DayA4D1>()._partyDay = manager.GetComponents<Day>().Single(d => d.dayID == "4.3");
            // Each public Transform field of DayManager gets a new object named after the field
            // without its underscore. For example, _lobbyLocation becomes "lobbyLocation".
            foreach (FieldInfo f in typeof(DayManager).GetFields().Where(f => f.FieldType == typeof(Transform)))
                f.SetValue(manager, Make(f.Name.TrimStart('_')).transform);
            // Each place the player can be moved to stands somewhere of its own.
            int place = 0;
            foreach (FieldInfo f in typeof(DayManager).GetFields().Where(f => f.FieldType == typeof(Transform)))
                ((Transform)f.GetValue(manager)).position = new Vector3(20 * ++place, 0, 10 * place);

            StingManager stings = Make<StingManager>("StingManager");
            // One sting entry per Sting value, each with a single emitter at
            // "event:/Stings/<name>". The second loop then marks each emitter pausable.
            stings._audioStings = Enum.GetValues(typeof(Sting)).Cast<Sting>().Select(s => new StingManager.AudioSting
            {
                sting = s,
                eventEmitters = new[] { Emitter(s.ToString(), stings.transform, "event:/Stings/" + s) },
            }).ToArray();
            foreach (StingManager.AudioSting sting in stings._audioStings)
                sting.eventEmitters[0].pausable = true;

            BankPreloader banks = Make<BankPreloader>("BankPreloader");
            // One bank loader per entry of Days, loading the bank "Day <id>", for example "Day
            // 3.5".
            banks._preloadBanks = Days.Select(d =>
            {
                StudioBankLoader loader = Make<StudioBankLoader>("Bank " + d.id, banks.transform);
                loader.Banks = new List<string> { "Day " + d.id };
                return new BankPreloader.BankPreloadItem { dayID = d.id, bank = loader };
            }).ToArray();

            DefaultEffectsContainer effects = Make<DefaultEffectsContainer>("DefaultEffects");
            effects._fogColor = new Color(0.6f, 0.7f, 0.8f);
            effects._fogStart = 20;
            effects._fogEnd = 300;
            effects._ambientColor = new Color(0.5f, 0.5f, 0.5f);
            effects._auraDensity = 0.1f;
            effects._auraColor = Color.white;
            effects._auraAmbientStrength = 1;
            ConciergeLights concierge = Make<ConciergeLights>("ConciergeLights");
            concierge._dynamicLight = Lamp("Concierge Lamps", concierge.transform);
            // The pool truss is a light of its own, with its own lamp; the bar bottle slides with a sound.
            DynamicLight truss = Make<DynamicLight>("Truss Light");
            truss._lights = new[] { Make<Light>("Truss Lamp", truss.transform) };
            manager.GetComponent<DayA3D2>()._trussLight = truss;
            manager.GetComponent<DayA3D4>()._bottleSlideEmitter = Emitter("Bottle Slide", manager.transform, "event:/Setpieces/BottleSlide");

            AM.Interactives.InteractiveDescriptions descriptions = Make<AM.Interactives.InteractiveDescriptions>("InteractiveDescriptions");
            // Every InteractiveItem value gets a description entry whose name is the enum name.
            foreach (AM.Interactives.InteractiveItem item in Enum.GetValues(typeof(AM.Interactives.InteractiveItem)))
                descriptions._descriptions.Add(new AM.Interactives.InteractiveDescriptions.InteractiveProperties { item = item, name = item.ToString(), description = "The " + item + " up close." });
            // The interactives are placed before the fill so the fill sees their objects. The
            // returned action holds the steps that must run after it, and is called at the very
            // end of this method.
            Action joinInteractives = BuildInteractives(manager);
            FillScene();
            // Each guest holds its own collider (a trigger: every spot starts at the origin), dialogue trigger, animator and
            // head-look on its own object, in place of the trigger object the fill made for it.
            foreach (DayItemNPC npc in Resources.FindObjectsOfTypeAll<DayItemNPC>())
                if (npc != null && npc._dialogueTrigger != null)
                    UnityEngine.Object.DestroyImmediate(npc._dialogueTrigger.gameObject);
            foreach (DayItemNPC npc in Resources.FindObjectsOfTypeAll<DayItemNPC>())
            {
                npc.gameObject.AddComponent<CapsuleCollider>().isTrigger = true;
                npc._dialogueTrigger = npc.gameObject.AddComponent<InteractiveDialogueTrigger>();
                npc._dialogueTrigger._dayItemNPC = npc;
                npc._animator = npc.gameObject.AddComponent<Animator>();
                npc._headLook = npc.gameObject.AddComponent<AM.Character.HeadlookControl>();
                npc._headLook._animator = npc._animator;
                // The fill runs on the guest's object after its own components are added, so it
                // can fill their fields too.
                Wiring.Fill(new[] { npc.gameObject });
                // The guest stands on the ground; the view turns to its own head along a straight curve.
                npc.GetComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
                npc._defaultConversationFocus = Make("Focus", npc.transform).transform;
                npc._defaultConversationFocus.localPosition = new Vector3(0, 1.6f, 0);
                npc._dialogueTrigger._lookCurve = AnimationCurve.Linear(0, 0, 1, 1);
            }
            DayA2D1 day21 = manager.GetComponent<DayA2D1>();
            UnityEngine.Object.DestroyImmediate(day21._bettyInteractive.gameObject);
            UnityEngine.Object.DestroyImmediate(day21._haroldInteractive.gameObject);
            // Day 2.1's two interactives become the guests' own dialogue triggers, so this must
            // come after the guest loop above has made them.
            day21._bettyInteractive = day21._betty._dialogueTrigger;
            day21._haroldInteractive = day21._harold._dialogueTrigger;
            day21._elevatorEmitter.Event = "event:/A2D1/Elevator";
            // Day 1.1's keycard: the pickup sits on the keycard item, and its completion calls the day.
            DayA1D1 day11 = manager.GetComponent<DayA1D1>();
            UnityEngine.Object.DestroyImmediate(day11._keycardInteractive.gameObject);
            // The pickup is added to the keycard item's own object and filled there. The item key
            // and the completion listener are set after this fill.
            day11._keycardInteractive = day11._keycard.gameObject.AddComponent<AM.Interactives.Interactive_RSPickup>();
            Wiring.Fill(new[] { day11._keycard.gameObject });
            day11._keycardInteractive._interactiveItem = AM.Interactives.InteractiveItem.Keycard;
            day11._keycardInteractive._completeEvent.AddListener(day11.PickupKeycard);
            // Any dialogue trigger left without a collider gets a box trigger on its own object.
            foreach (InteractiveDialogueTrigger talk in Resources.FindObjectsOfTypeAll<InteractiveDialogueTrigger>())
                if (talk.GetComponent<Collider>() == null)
                    talk.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            // An interactive's collider is on its own object (the fill makes none: Collider is abstract).
            foreach (AM.Interactives.Interactive_OneState one in Resources.FindObjectsOfTypeAll<AM.Interactives.Interactive_OneState>())
                if (one._collider == null || !one._collider.transform.IsChildOf(one.transform))
                {
                    one._collider = one.gameObject.AddComponent<BoxCollider>();
                    one._collider.isTrigger = true;
                }
            // Day 2.1's tentacle set piece waits hidden; its clip raises the flags that end it.
            AM.RS.SetpieceA2D1Tentacles tentacles = day21._tentacleSetpiece;
            tentacles.gameObject.SetActive(false);
            // With these keys, from showing to 1 s both flags are false. At 1 s _flareSky turns
            // true, at 2 s _reposition turns true, and at 4 s _endShudder turns true. Keys for the
            // same field are added in time order, and FlagClip relies on that order.
            tentacles.gameObject.AddComponent<FlagClip>().Key(tentacles, 0, "_reposition", false).Key(tentacles, 0, "_endShudder", false)
                .Key(tentacles, 1, "_flareSky", true).Key(tentacles, 2, "_reposition", true).Key(tentacles, 4, "_endShudder", true);
            foreach (DayItem item in Resources.FindObjectsOfTypeAll<DayItem>())
                item.gameObject.SetActive(item._defaultActive);
            foreach (ConciergeLights lights in Resources.FindObjectsOfTypeAll<ConciergeLights>())
                lights.gameObject.SetActive(true);
            DayA4D1 day41 = manager.GetComponent<DayA4D1>();
            // Reparenting with worldPositionStays false puts the flit set piece at its new
            // parent's local origin. The three set piece animators are moved the same way.
            day41._flitSetpiece.transform.SetParent(day41._flits.transform, false);
            // Days 4.1 to 7.1: the animators a day switches on and the post-processing passthroughs (one per flit) start
            // off, with the flit clips 2 s long; setpiece animators sit on their setpiece; the standoff spawn lies between its two
            // thresholds; the carpark fade and the seat are set.
            DayA4D2 day42 = manager.GetComponent<DayA4D2>();
            DayA4D3 day43 = manager.GetComponent<DayA4D3>();
            DayA5D1 day51 = manager.GetComponent<DayA5D1>();
            DayA5D2 day52 = manager.GetComponent<DayA5D2>();
            DayA7D1 day71 = manager.GetComponent<DayA7D1>();
            foreach (Animator a in new[] { day41._governorAnimator, day42._animator1, day42._animator2, day42._animator3, day42._animator4,
                day42._approachAnimator, day42._entryAnimator, day43._sitdownAnimator, day51._pyreAnimator, day52._lightFlickerAnimator })
                a.enabled = false;
            // Four passthroughs are made under day 4.2, each holding a volume on a child. Together
            // with day 4.1's governor passthrough, all five start with both the component and its
            // volume off.
            PostProcessingPassthrough[] posts = Enumerable.Range(1, 4).Select(i => Make<PostProcessingPassthrough>("Flit Post " + i, day42.transform)).ToArray();
            foreach (PostProcessingPassthrough p in posts)
                p._volume = Make<UnityEngine.Rendering.PostProcessing.PostProcessVolume>("Volume", p.transform);
            (day42._post1, day42._post2, day42._post3, day42._post4) = (posts[0], posts[1], posts[2], posts[3]);
            foreach (PostProcessingPassthrough p in new[] { day41._governorPostFXPassthrough, day42._post1, day42._post2, day42._post3, day42._post4 })
                p.enabled = p._volume.enabled = false;
            foreach (Animator a in new[] { day42._animator1, day42._animator2, day42._animator3, day42._animator4 })
                a.SetStateLength("", 2f);
            day43._gunSetpieceAnimator.transform.SetParent(day43._gunSetpiece.transform, false);
            day43._drowningAnimator.transform.SetParent(day43._drowningSetpiece.transform, false);
            day51._doomAnimator.transform.SetParent(day51._doomSetpiece.transform, false);
            // Every other place of a day stands somewhere of its own, in a row of the day's.
            Day[] days = manager.GetComponents<Day>();
            // Only Transform fields declared by the day's own class are moved, so the inherited
            // _playerSpawn keeps its origin spot. Field number n of day row r goes to (-100 +
            // 1.5n, 0, -50 - 4r). For example, the third field of the third day goes to (-95.5, 0,
            // -58).
            for (int row = 0; row < days.Length; row++)
            {
                Day d = days[row];
                int spot = 0;
                foreach (FieldInfo f in d.GetType().GetFields().Where(f => f.DeclaringType == d.GetType() && f.FieldType == typeof(Transform)))
                    ((Transform)f.GetValue(d)).position = new Vector3(-100 + 1.5f * ++spot, 0, -50 - 4 * row);
                // The guests a day places at its start stand a few steps from the player's spawn, each in its own direction and
                // facing it, as on day 1's beach: the couple to the left, Bunk to the right, Sylvia and Kara behind; the couple's
                // focus between them.
                foreach ((string guest, Vector3 beside) in new[] { ("harold", new Vector3(-2, 0, 2)), ("betty", new Vector3(-3, 0, 2)),
                    ("bunk", new Vector3(2, 0, 2.5f)), ("sylvia", new Vector3(3, 0, -1.5f)), ("kara", new Vector3(-2.5f, 0, -2.5f)) })
                    if (d.GetType().GetField("_" + guest + "Spawn")?.GetValue(d) is Transform guestSpawn)
                    {
                        // LookRotation of -beside turns the guest back toward the spawn. Harold,
                        // for example, at (-2, 0, 2) faces along (2, 0, -2).
                        guestSpawn.position = d._playerSpawn.position + beside;
                        guestSpawn.rotation = Quaternion.LookRotation(-beside);
                    }
                if (d.GetType().GetField("_coupleFocus")?.GetValue(d) is Transform focus)
                    focus.position = d._playerSpawn.position + new Vector3(-2.5f, 1.6f, 2);
            }
            day42._playerStandoffSpawn.position = new Vector3(3.6f, 0, 0);
            manager.GetComponent<DayA5D2>()._enterFadeTime = 1f;
            manager.GetComponent<DayA7D1>()._sitdownCameraMount.position = new Vector3(0, 1.2f, 3);

            // The pool flits: targets ahead of where the player wakes, the sequence's flit, and the ritual's throbbing light.
            A4D1Flits flits = day41._flitSetpiece;
            flits._distanceLimit = 12;
            // The time range is (6, 8) as a Vector3, with z left at 0.
            flits._flitTimeRange = new Vector3(6, 8);
            flits._sequenceGap = 0.25f;
            flits._flitHolder.transform.position = day41._wakeupMount.position;
            // Three flit targets are made under the holder, at local positions 6 ahead and 8 ahead
            // to either side. The first sequenced flit is placed 5 ahead of the wake-up mount.
            foreach (Vector3 p in new[] { new Vector3(0, 0, 6), new Vector3(3, 0, 8), new Vector3(-3, 0, 8) })
                Make("Flit Target", flits._flitHolder.transform).transform.localPosition = p;
            flits._sequencedFlits[0].position = day41._wakeupMount.position + new Vector3(0, 0, 5);
            RitualThrob throb = day41._ritual.gameObject.AddComponent<RitualThrob>();
            throb._lights = new[] { Make<Light>("Ritual Light", day41._ritual.transform) };
            throb._lights[0].intensity = 3;
            // The curve runs 0.2, 1, 0.2 over its unit time, and the throb's time is 2.
            throb._animCurve = new AnimationCurve(new Keyframe(0, 0.2f), new Keyframe(0.5f, 1), new Keyframe(1, 0.2f));
            throb._animTime = 2;
            // This runs last. Its hiding steps come after the DayItem visibility pass above, and
            // its map steps destroy objects the fill made, so both depend on this order.
            joinInteractives();
        }

        /// <summary>A DynamicLight: a light and a lamp whose second material slot is the glowing one.</summary>
        static DynamicLight Lamp(string name, Transform parent)
        {
            // The lamp's renderer carries two materials, and _materialIndex 1 points at the second
            // one, "Glass".
            DynamicLight lamp = Make<DynamicLight>(name, parent);
            lamp._lights = new[] { Make<Light>("Light", lamp.transform) };
            MeshRenderer shade = Make<MeshRenderer>("Shade", lamp.transform);
            shade.sharedMaterials = new[] { new Material(Shader.Find("Standard")) { name = "Brass" }, new Material(Shader.Find("Standard")) { name = "Glass" } };
            lamp._lightRenderers = new Renderer[] { shade };
            lamp._materialIndex = 1;
            return lamp;
        }

        static FieldInfo NextDayField(Day day)
        {
            // Single throws unless the day class has exactly one field named _nextDay, _day2 or
            // _day3. It is called only for days that have a successor.
            return day.GetType().GetFields().Single(f => f.Name == "_nextDay" || f.Name == "_day2" || f.Name == "_day3");
        }

        // ---------------------------------------------------------------- Environment, Audio
        static void BuildEnvironment()
        {
            // A 400 by 1 by 400 box centered at y -0.5 puts its top face at y 0.
            BoxCollider floor = Make<BoxCollider>("Floor");
            floor.size = new Vector3(400, 1, 400);
            floor.transform.position = new Vector3(0, -0.5f, 0);
            floor.tag = "Concrete";
            // The zones along the walk ahead of the spawn (+z), each a trigger the player walks through.
            LocalEffectsTrigger fogA = Zone<LocalEffectsTrigger>("Fog A", 3, 4);
            LocalEffectsTrigger fogB = Zone<LocalEffectsTrigger>("Fog B", 6, 4);
            foreach ((LocalEffectsTrigger fog, Color color) in new[] { (fogA, Color.red), (fogB, Color.blue) })
            {
                fog._postProcessVolume = fog.gameObject.AddComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>();
                fog._fogColor = fog._auraColor = fog._ambientColor = color;
                // Fog A fades in from 2 to 30 with density 0.5; Fog B from 4 to 40 with density
                // 0.8. Each fog zone uses a single color for fog, aura and ambient.
                fog._fogStart = fog == fogA ? 2 : 4;
                fog._fogEnd = fog == fogA ? 30 : 40;
                fog._auraDensity = fog == fogA ? 0.5f : 0.8f;
                fog._showTime = fog._hideTime = 1;
            }
            LightControlTrigger lights = Zone<LightControlTrigger>("Lights", 11, 1);
            lights._lights = new[] { Make<Light>("Lantern", lights.transform) };
            lights._lights[0].intensity = 2;
            lights._showTime = lights._hideTime = 1;
            Zone<SunControlTrigger>("Sun", 13, 1)._hideTime = 1;
            EventPlayManager ambience = Make<EventPlayManager>("Pool Ambience");
            ambience._eventPlayer = Emitter("Pool Ambience Emitter", ambience.transform, "event:/Ambience/Pool");
            ambience._stopDelay = 1;
            // The two proxies cover z 15 to 16.5 and 16 to 17.5. They overlap and share one
            // manager, which stops its event after a 1 s delay.
            Zone<EventPlayProxy>("Pool Ambience 1", 15, 1.5f)._eventPlayManager = ambience;
            Zone<EventPlayProxy>("Pool Ambience 2", 16, 1.5f)._eventPlayManager = ambience;
            // The indoors zone covers z 19 to 19.5 and the outdoors zone z 21 to 21.5, each with
            // its own snapshot emitter.
            ExclusiveSnapshotTrigger indoors = Zone<ExclusiveSnapshotTrigger>("Indoors", 19, 0.5f);
            indoors._eventEmitter = Emitter("Indoors Snapshot", indoors.transform, "snapshot:/Indoors");
            ExclusiveSnapshotTrigger outdoors = Zone<ExclusiveSnapshotTrigger>("Outdoors", 21, 0.5f);
            outdoors._eventEmitter = Emitter("Outdoors Snapshot", outdoors.transform, "snapshot:/Outdoors");

            // A doorway: a lamp switched by its enter and exit events, an exit-only event (a bell),
            // the door's motif, the occlusion portal and the rooms' level of detail.
            AM.Triggers.Trigger_Event doorway = Zone<AM.Triggers.Trigger_Event>("Doorway", 23, 0.5f);
            GameObject lamp = Make("Doorway Lamp", doorway.transform, false);
            GameObject bell = Make("Doorway Bell", doorway.transform, false);
            doorway._enterEvent = new UnityEngine.Events.UnityEvent();
            doorway._enterEvent.AddListener(() => lamp.SetActive(true));
            doorway._exitEvent = new UnityEngine.Events.UnityEvent();
            doorway._exitEvent.AddListener(() => lamp.SetActive(false));
            // A second Trigger_Event on the same object. Its exit shows the bell, and nothing here
            // hides it again.
            AM.Triggers.Trigger_Event exitOnly = doorway.gameObject.AddComponent<AM.Triggers.Trigger_Event>();
            exitOnly._exitEvent = new UnityEngine.Events.UnityEvent();
            exitOnly._exitEvent.AddListener(() => bell.SetActive(true));
            Trigger_Motif motif = doorway.gameObject.AddComponent<Trigger_Motif>();
            motif._sting = Sting.A3D2MSpaceMotif;
            motif._recurMode = Trigger_Motif.RecurMode.EnterStartStop;
            doorway.gameObject.AddComponent<TriggerOcclusionPortal>()._occlusionPortal = Make<OcclusionPortal>("Portal", doorway.transform);
            LODTrigger lod = doorway.gameObject.AddComponent<LODTrigger>();
            lod._activeObjects = new[] { Make("Room Detail", doorway.transform, false) };
            lod._inactiveObjects = new[] { Make("Room Impostor", doorway.transform) };

            // Two jumps: the first, taken only from its approach, ends in a remote interaction at
            // its target; the second is plain. Then the concierge jump.
            JumpTrigger jump = Zone<JumpTrigger>("Jump", 26, 0.5f);
            // The approach covers z 25 to 27, around the jump at 26 to 26.5. The target is moved
            // in world space after parenting, to z 40, and its interactive then sits at local (2,
            // 1, 0) from it.
            jump._trackingTrigger = Zone<TrackingTrigger>("Jump Approach", 25, 2);
            jump._target = Make("Jump Target", jump.transform).transform;
            jump._target.position = new Vector3(0, 0, 40);
            jump._targetInteraction = Make<BoxCollider>("Jump Target Interactive", jump._target).gameObject.AddComponent<AM.Interactives.Interactive_OneState>();
            jump._targetInteraction.transform.localPosition = new Vector3(2, 1, 0);
            // The second jump covers z 42 to 42.5 and lands at z 60 with _setRotation on. The
            // concierge jump covers z 62 to 62.5 and moves the player to z 80.
            JumpTrigger secondJump = Zone<JumpTrigger>("Second Jump", 42, 0.5f);
            secondJump._target = Make("Second Jump Target", secondJump.transform).transform;
            secondJump._target.position = new Vector3(0, 0, 60);
            secondJump._setRotation = true;
            AM.DaySystem.TriggerConciergeJump concierge = Zone<AM.DaySystem.TriggerConciergeJump>("Concierge Jump", 62, 0.5f);
            concierge._relocationTarget = Make("Concierge", concierge.transform).transform;
            concierge._relocationTarget.position = new Vector3(0, 0, 80);

            // The nulls come after the fill, so the fields stay empty whatever the fill assigned.
            FillScene();
            // What the scene leaves empty: the bell's enter event, the plain jump's extras.
            exitOnly._enterEvent = null;
            secondJump._targetInteraction = null;
            secondJump._secondJump = null;
            secondJump._trackingTrigger = null;
        }

        /// <summary>A trigger zone across the walk (x -3..3), from z over the given depth.</summary>
        static T Zone<T>(string name, float z, float depth) where T : Component
        {
            BoxCollider box = Make<BoxCollider>(name);
            box.isTrigger = true;
            // The center sits at z + depth / 2, so the box spans z to z + depth, and at y 1.5 with
            // height 3 it spans y 0 to 3. For example, Fog A (z 3, depth 4) has its center at 5
            // and covers 3 to 7.
            box.transform.position = new Vector3(0, 1.5f, z + depth / 2);
            box.size = new Vector3(6, 3, depth);
            return box.gameObject.AddComponent<T>();
        }

        static void BuildAudio()
        {
            Make<Stings>("Stings");
            FillScene();
        }
    }

    /// <summary>Plays the part of an animation clip that keys a component's bool fields, from the time its object is shown.</summary>
    public class FlagClip : MonoBehaviour
    {
        /// <summary>
        /// Keys are kept in the order they were added, and that order decides which value wins when
        /// two keys on one field have both passed.
        /// </summary>
        readonly List<(float time, Component target, FieldInfo field, bool value)> m_keys = new List<(float, Component, FieldInfo, bool)>();
        float m_time;

        public FlagClip Key(Component target, float time, string field, bool value)
        {
            // The field is looked up on the target's runtime type with public binding. The method
            // returns this so keys can be chained.
            m_keys.Add((time, target, target.GetType().GetField(field), value));
            return this;
        }

        void OnEnable()
        {
            // Each time the object is shown, the clip restarts from 0.
            m_time = 0;
        }

        void LateUpdate()
        {
            // Every key whose time has passed is written again on every frame, not just once. When
            // two keys on one field have both passed, the later-added one is written last and
            // wins. Time advances only after the writes, so the first frame applies just the keys
            // at 0.
            foreach ((float time, Component target, FieldInfo field, bool value) in m_keys)
                if (time <= m_time)
                    field.SetValue(target, value);
            m_time += Time.deltaTime;
        }
    }

    /// <summary>Plays the part of the menu's animation clips: a state switches which screen shows.</summary>
    public class Clips : MonoBehaviour
    {
        public Animator animator;
        /// <summary>
        /// One action per state name. Registering a state again replaces its action.
        /// </summary>
        readonly Dictionary<string, Action> m_clips = new Dictionary<string, Action>();
        string m_current;

        public void Screen(string state, GameObject[] screens, Transform shown)
        {
            // Shows only the given screen and hides every other screen in the array.
            m_clips[state] = () =>
            {
                foreach (GameObject s in screens)
                    s.SetActive(s == shown.gameObject);
            };
        }

        void LateUpdate()
        {
            foreach (KeyValuePair<string, Action> clip in m_clips)
            {
                // Each frame, the registered states are checked against the animator's layer 0
                // state. An action runs only when its state differs from the last one handled, so
                // it runs once per entry into that state. Returning to the same state after
                // another state runs it again.
                if (clip.Key != m_current && animator.GetCurrentAnimatorStateInfo(0).IsName(clip.Key))
                {
                    m_current = clip.Key;
                    clip.Value();
                }
            }
        }
    }
}
