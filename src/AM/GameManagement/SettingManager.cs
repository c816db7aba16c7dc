/*
 * Keeps player settings in static properties, reads and writes them to PlayerPrefs under prefixed
 * keys, and pushes them to input, the player camera and motor, FMOD volume, Aura lighting and the
 * screen. Apply and MenuApply both begin with Load, so values changed in the properties take
 * effect only once Save has stored them. Apply also writes to PlayerProxy's camera and motor,
 * while MenuApply sets only volume and resolution.
 */
using UnityEngine;
using FMODUnity;
using AuraAPI;
using AM.GameManagement.InputManagement;


namespace AM.GameManagement
{
    public class SettingManager : MonoBehaviour
    {
        public static bool invertMouse
        {
            get;
            set;
        }
        public static float mouseSensitivity
        {
            get;
            set;
        }
        public static int fov
        {
            get;
            set;
        }
        public static float volume
        {
            get;
            set;
        }
        public static bool runToggle
        {
            get;
            set;
        }
        public static bool crouchToggle
        {
            get;
            set;
        }
        /// <summary>
        /// Neither Load nor Save reads or writes this; while it is off, GlobalInput treats every
        /// gamepad reading as zero or false.
        /// </summary>
        public static bool useGamepad
        {
            get;
            set;
        }
        public static int gamepadPreset
        {
            get;
            set;
        }


        public static bool isWindowed
        {
            get;
            set;
        }
        public static bool isAura
        {
            get;
            set;
        }
        public static ResolutionManager.ShortRes resolution
        {
            get;
            set;
        }


        public static bool auraBeenEnabled = false;



        /// <summary>
        /// Missing keys fall back to defaults: no invert, sensitivity 1, fov 65, volume 1, run
        /// toggle off, crouch toggle on and Aura on.
        /// </summary>
        public static void Load()
        {
            invertMouse = (PlayerPrefs.GetInt("ZALBERIO_inv", 0) == 0) ? false : true;
            mouseSensitivity = PlayerPrefs.GetFloat("ZALBERIO_sens", 1f);

            fov = PlayerPrefs.GetInt("ZALBERIO_s_fov", 65);
            volume = PlayerPrefs.GetFloat("ZALBERIO_vol", 1f);
            runToggle = (PlayerPrefs.GetInt("ZALBERIO_runToggle", 0) == 0) ? false : true;
            crouchToggle = (PlayerPrefs.GetInt("ZALBERIO_crouchToggle", 1) == 0) ? false : true;


            // No default is passed, so a missing key reads as 0, which means fullscreen.
            isWindowed = (PlayerPrefs.GetInt("ZALBERIO_window") == 0) ? false : true;

            // Both dimensions must be stored; otherwise the native resolution is used.
            if (PlayerPrefs.HasKey("ZALBERIO_resWidth") && PlayerPrefs.HasKey("ZALBERIO_resHeight"))
            {
                resolution = new ResolutionManager.ShortRes(PlayerPrefs.GetInt("ZALBERIO_resWidth"), PlayerPrefs.GetInt("ZALBERIO_resHeight"));
            }
            else
            {
                resolution = ResolutionManager.defaultResolution;
            }


            isAura = (PlayerPrefs.GetInt("ZALBERIO_isAura", 1) == 0) ? false : true;

            // Only bindings with a stored key overwrite the current assignment; the rest keep
            // whatever KeybindManager holds.
            for (int i = 0; i < KeybindManager.keybinds.Length; i++)
            {
                KeyBind curKey = KeybindManager.keybinds[i];

                string keyKey = "ZALBERIO_kb_" + curKey.actionKey.ToString() + "_key";
                if (PlayerPrefs.HasKey(keyKey))
                {
                    curKey.assignedInput.key = (KeyCode)PlayerPrefs.GetInt(keyKey);
                }

                string keyMouse = "ZALBERIO_kb_" + curKey.actionKey.ToString() + "_isMouse";
                if (PlayerPrefs.HasKey(keyMouse))
                {
                    curKey.assignedInput.isMouse = PlayerPrefs.GetInt(keyMouse);
                }
            }

            // Runs after loading, so a stored resolution larger than the current native one in
            // either dimension falls back to native.
            if (!ResolutionManager.IsSupported(resolution))
            {
                resolution = ResolutionManager.defaultResolution;
            }
        }

        /// <summary>
        /// Booleans are stored through GetHashCode, which gives 1 for true and 0 for false,
        /// matching Load's test against 0.
        /// </summary>
        public static void Save()
        {
            PlayerPrefs.SetInt("ZALBERIO_inv", invertMouse.GetHashCode());
            PlayerPrefs.SetFloat("ZALBERIO_sens", mouseSensitivity);

            
            PlayerPrefs.SetInt("ZALBERIO_s_fov", fov);
            PlayerPrefs.SetFloat("ZALBERIO_vol", volume);
            PlayerPrefs.SetInt("ZALBERIO_runToggle", runToggle.GetHashCode());
            PlayerPrefs.SetInt("ZALBERIO_crouchToggle", crouchToggle.GetHashCode());

            PlayerPrefs.SetInt("ZALBERIO_window", isWindowed.GetHashCode());
            PlayerPrefs.SetInt("ZALBERIO_resWidth", resolution.width);
            PlayerPrefs.SetInt("ZALBERIO_resHeight", resolution.height);

            PlayerPrefs.SetInt("ZALBERIO_isAura", isAura.GetHashCode());

            // Keys are built from the action's enum name, so renaming an ActionKey member loses
            // its stored binding.
            for (int i = 0; i < KeybindManager.keybinds.Length; i++)
            {
                KeyBind curKey = KeybindManager.keybinds[i];

                string keyKey = "ZALBERIO_kb_" + curKey.actionKey.ToString() + "_key";
                PlayerPrefs.SetInt(keyKey, (int)curKey.assignedInput.key);

                string keyMouse = "ZALBERIO_kb_" + curKey.actionKey.ToString() + "_isMouse";
                PlayerPrefs.SetInt(keyMouse, curKey.assignedInput.isMouse);
            }
        }


        /// <summary>
        /// Includes the resolution change; Apply(false) skips it.
        /// </summary>
        public static void Apply()
        {
            Apply(true);
        }
        public static void Apply(bool doResolution)
        {
            // Reloads from PlayerPrefs, discarding any unsaved change to these properties.
            Load();


            GlobalInput.settingInvert = invertMouse;
            GlobalInput.settingMouseSensitivity = mouseSensitivity;


            // The FOV goes both to the motor's camera animation settings and to the camera itself.
            PlayerProxy.motor.properties.cameraAnim.FOV = fov;
            PlayerProxy.camera.fieldOfView = fov;
            RuntimeManager.GetVCA("vca:/SubMasterVCA").setVolume(volume);
            PlayerProxy.motor.properties.movement.runToggle = runToggle;
            PlayerProxy.motor.properties.crouch.crouchToggle = crouchToggle;

            if (PlayerProxy.cameraProxy._aura)
            {
                PlayerProxy.cameraProxy._aura.enabled = isAura;
            }
            // All Aura lights are turned off first, and turned back on only when the camera has an
            // Aura component and the setting is on.
            for (int i = 0; i < AuraLight.auraLights.Count; i++)
            {
                AuraLight.auraLights[i].enabled = false;
            }
            if (PlayerProxy.cameraProxy._aura && isAura)
            {
                for (int i = 0; i < AuraLight.auraLights.Count; i++)
                {
                    AuraLight.auraLights[i].enabled = true;
                }
            }


            if (doResolution)
            {
                SetResolution();
            }
        }
        /// <summary>
        /// Menu-only subset of Apply: volume and resolution, without the player or input settings.
        /// </summary>
        public static void MenuApply()
        {
            Load();


            RuntimeManager.GetVCA("vca:/SubMasterVCA").setVolume(SettingManager.volume);

            SetResolution();
        }


        /// <summary>
        /// Windowed mode uses the stored resolution; fullscreen always uses the native resolution,
        /// whatever is stored.
        /// </summary>
        private static void SetResolution()
        {
            if (isWindowed)
            {
                ResolutionManager.SetResolution(resolution.width, resolution.height, false);
            }
            else
            {
                ResolutionManager.SetResolution(ResolutionManager.defaultResolution, true);
            }
        }
    }
}
