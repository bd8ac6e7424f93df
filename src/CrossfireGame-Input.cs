/*
 * Maps the control options to bindings and reads Unity's Input API for menus and play. Each
 * Set*Controls method copies one scheme's row from a static table into the binding fields. The
 * play queries read those fields every time they are called, so a scheme change takes effect on
 * the next query. Menu queries use fixed keys, and confirm also accepts a left click through
 * ClickedSelection. Methods named Pressed mean the input went down this frame; methods named
 * Pressing mean it is held.
 */
using UnityEngine;

namespace Crossfire
{
    // Menu and play input, through the bindings that the Controls screen picks.
    public partial class CrossfireGame
    {
        public const int MAX_KEYBOARD_CONTROLS = 3;
        public const int MAX_GAMEPAD_CONTROLS = 3;

        // Options (field values are the defaults LoadStats falls back on)
        public int mouse_tilt = 2;
        public int mouse_sensitivity = 2;
        /// <summary>
        /// Indexed by mouse_sensitivity 0..4, so the default of 2 reads MEDIUM.
        /// </summary>
        public string[] mouse_sens_names = { "LOWEST", "LOW", "MEDIUM", "HIGH", "HIGHEST" };
        public bool auto_fire;
        public bool auto_upgrade;
        public bool option_sfx = true;
        public bool option_music = true;
        public bool option_vsync = true;

        public int mouse_control_type;
        public int keyboard_control_type;
        public int gamepad_control_type;

        // Bindings: mouse buttons by index (-1 = none), keys and gamepad buttons by KeyCode
        public int input_mouse_fire;
        public int input_mouse_super;
        public int input_mouse_warp;
        public KeyCode input_kb_fire;
        public KeyCode input_kb_fire_alt;
        public KeyCode input_kb_super;
        public KeyCode input_kb_super_alt;
        public KeyCode input_kb_warp;
        public KeyCode input_kb_warp_alt;
        public KeyCode input_gp_fire;
        public KeyCode input_gp_fire_alt;
        public KeyCode input_gp_super;
        public KeyCode input_gp_super_alt;
        public KeyCode input_gp_warp;
        public KeyCode input_gp_warp_alt;

        // Per scheme: fire, super, warp. Types 4 and 5 auto-fire, so they bind no fire button.
        static int[] mouse_schemes = { 0, 2, 1,  0, 1, 2,  1, 2, 0,  1, 0, 2,  -1, 0, 1,  -1, 1, 0 };
        // Per scheme: fire, fire alt, super, super alt, warp, warp alt.
        static KeyCode[] keyboard_schemes = {
            KeyCode.Space, KeyCode.Z, KeyCode.LeftShift, KeyCode.X, KeyCode.UpArrow, KeyCode.C,
            KeyCode.Z, KeyCode.J, KeyCode.X, KeyCode.K, KeyCode.C, KeyCode.L,
            KeyCode.Space, KeyCode.J, KeyCode.DownArrow, KeyCode.K, KeyCode.UpArrow, KeyCode.L };
        /// <summary>
        /// Three schemes of six entries each, in the same order as keyboard_schemes. The values are
        /// joystick buttons, which JoystickButtonName labels by their offset from JoystickButton0.
        /// </summary>
        static KeyCode[] gamepad_schemes = {
            KeyCode.JoystickButton0, KeyCode.JoystickButton5, KeyCode.JoystickButton2, KeyCode.JoystickButton4, KeyCode.JoystickButton3, KeyCode.JoystickButton8,
            KeyCode.JoystickButton5, KeyCode.JoystickButton0, KeyCode.JoystickButton4, KeyCode.JoystickButton3, KeyCode.JoystickButton2, KeyCode.JoystickButton9,
            KeyCode.JoystickButton2, KeyCode.JoystickButton5, KeyCode.JoystickButton3, KeyCode.JoystickButton4, KeyCode.JoystickButton0, KeyCode.JoystickButton8 };
        /// <summary>
        /// Indexed by a button's offset from JoystickButton0, for ten buttons.
        /// </summary>
        static string[] joystick_names = { "A", "B", "X", "Y", "LB", "RB", "BACK", "START", "LS", "RS" };

        public void SetMouseControls(int type)
        {
            // Reads row type × 3 of an 18-entry table, so types run 0..5. Type 1 reads entries
            // 3..5: fire 0 (left), super 1 (right), warp 2 (middle). Type 4 reads -1, 0, 1: no
            // fire button, super on left, warp on right.
            input_mouse_fire = mouse_schemes[type * 3];
            input_mouse_super = mouse_schemes[type * 3 + 1];
            input_mouse_warp = mouse_schemes[type * 3 + 2];
        }

        public void SetKeyboardControls(int type)
        {
            // Six keys per scheme and three schemes, so types run 0..2. Type 1 starts at entry 6:
            // Z, J, X, K, C, L.
            int o = type * 6;
            input_kb_fire = keyboard_schemes[o];
            input_kb_fire_alt = keyboard_schemes[o + 1];
            input_kb_super = keyboard_schemes[o + 2];
            input_kb_super_alt = keyboard_schemes[o + 3];
            input_kb_warp = keyboard_schemes[o + 4];
            input_kb_warp_alt = keyboard_schemes[o + 5];
        }

        public void SetGamepadControls(int type)
        {
            // Same layout as the keyboard table. Type 2 starts at entry 12, so fire is
            // JoystickButton2 (X).
            int o = type * 6;
            input_gp_fire = gamepad_schemes[o];
            input_gp_fire_alt = gamepad_schemes[o + 1];
            input_gp_super = gamepad_schemes[o + 2];
            input_gp_super_alt = gamepad_schemes[o + 3];
            input_gp_warp = gamepad_schemes[o + 4];
            input_gp_warp_alt = gamepad_schemes[o + 5];
        }

        public string MouseButtonName(int mb)
        {
            switch (mb)
            {
                // These match Unity's mouse button numbers. -1 and any other value give NONE.
                case 0: return "LEFT CLICK";
                case 1: return "RIGHT CLICK";
                case 2: return "MIDDLE CLICK";
            }
            return "NONE";
        }

        public string KeyboardButtonName(KeyCode kb)
        {
            switch (kb)
            {
                case KeyCode.LeftShift: return "L-SHIFT";
                case KeyCode.UpArrow: return "UP";
                case KeyCode.DownArrow: return "DOWN";
            }
            // Other keys use the enum name in upper case, for example KeyCode.Space gives SPACE.
            return kb.ToString().ToUpper();
        }

        public string JoystickButtonName(KeyCode gp)
        {
            // The offset from JoystickButton0: JoystickButton5 gives 5, shown as RB. Offsets past
            // the name table give labels such as "BUTTON 12".
            int i = gp - KeyCode.JoystickButton0;
            if (i >= 0 && i < joystick_names.Length)
            {
                return joystick_names[i];
            }
            return "BUTTON " + i;
        }

        // Menu keys: arrows, Return, Escape and gamepad A/B, never letters (the profile name is typed on the same screen).
        public bool PressedUp()
        {
            return Input.GetKeyDown(KeyCode.UpArrow);
        }

        public bool PressedDown()
        {
            return Input.GetKeyDown(KeyCode.DownArrow);
        }

        public bool PressedLeft()
        {
            return Input.GetKeyDown(KeyCode.LeftArrow);
        }

        public bool PressedRight()
        {
            return Input.GetKeyDown(KeyCode.RightArrow);
        }

        public bool PressingDown()
        {
            return Input.GetKey(KeyCode.DownArrow);
        }

        public bool PressingLeft()
        {
            return Input.GetKey(KeyCode.LeftArrow);
        }

        public bool PressingRight()
        {
            return Input.GetKey(KeyCode.RightArrow);
        }

        public bool PressedEnter()
        {
            // A click on the item under the mouse also counts as confirm, through
            // ClickedSelection.
            return Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)
                || Input.GetKeyDown(KeyCode.JoystickButton0) || ClickedSelection();
        }

        public bool PressingEnter()
        {
            // The held form has no mouse term.
            return Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter) || Input.GetKey(KeyCode.JoystickButton0);
        }

        public bool PressedBack()
        {
            return Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1);
        }

        public bool PressedAny()
        {
            // Unity counts mouse buttons here as well as keys.
            return Input.anyKeyDown;
        }

        // A left click confirms the item under the mouse: the one the menu hit-test found (mouse_selected),
        // or in the upgrade shop, which tests its own rects, a cell or button under the mouse.
        public bool ClickedSelection()
        {
            if (!Input.GetMouseButtonDown(0))
            {
                return false;
            }
            // In the upgrade shop the hit-test uses the MAX_UPGRADES × 5 upgrade cells and the
            // first three menu rects. A menu button counts only if its UI element is unlocked, so
            // clicks on locked buttons confirm nothing.
            if (game_state == GameState.GS_GAMEPLAY && pause_shop && pause_state == 1)
            {
                for (int i = 0; i < MAX_UPGRADES * 5; i++)
                {
                    if (upgrade_rect[i].Contains(mouse_position)) return true;
                }
                for (int i = 0; i < 3; i++)
                {
                    if (menu_rect[i].Contains(mouse_position) && ui_manager[2].ui_element[menu_ui[i]].unlocked) return true;
                }
                return false;
            }
            // On every other screen the answer is whatever mouse_selected holds.
            return mouse_selected;
        }

        public bool IGamepadFireDown()
        {
            return Input.GetKey(input_gp_fire) || Input.GetKey(input_gp_fire_alt);
        }

        public bool IGamepadSuperFire()
        {
            return Input.GetKey(input_gp_super) || Input.GetKey(input_gp_super_alt);
        }

        public bool PressingFire()
        {
            // auto_fire makes this true every frame whatever is pressed. A mouse fire binding of
            // -1, from schemes 4 and 5, skips the mouse check.
            return auto_fire || Input.GetKey(input_kb_fire) || Input.GetKey(input_kb_fire_alt) || IGamepadFireDown()
                || (input_mouse_fire > -1 && Input.GetMouseButton(input_mouse_fire));
        }

        public bool PressedSuperFire()
        {
            // Uses GetKeyDown, so super fire triggers once per press, while fire above is read as
            // held.
            return Input.GetKeyDown(input_kb_super) || Input.GetKeyDown(input_kb_super_alt)
                || Input.GetKeyDown(input_gp_super) || Input.GetKeyDown(input_gp_super_alt)
                || Input.GetMouseButtonDown(input_mouse_super);
        }

        public bool PressedWarp()
        {
            return Input.GetKeyDown(input_kb_warp) || Input.GetKeyDown(input_kb_warp_alt)
                || Input.GetKeyDown(input_gp_warp) || Input.GetKeyDown(input_gp_warp_alt)
                || Input.GetMouseButtonDown(input_mouse_warp);
        }

        public bool PressedPause()
        {
            // JoystickButton7 is the button named START in joystick_names.
            return Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.JoystickButton7);
        }
    }
}
