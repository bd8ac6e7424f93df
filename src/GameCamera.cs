using UnityEngine;

namespace Crossfire
{
    /// <summary>
    /// View of the arena: shake offset and the virtual mouse slider the ship follows.
    /// </summary>
    public class GameCamera
    {
        public const float MAX_SHAKE = 2.5f;        // cap on stacked shake strength
        public const float SHAKE_FADE = 4f;         // strength lost per second
        public const float SHAKE_PIXELS = 10f;      // offset in px at strength 1

        // mouse sensitivity option 0..4 (2 = MEDIUM follows the cursor): slider px per mouse px from the centre
        public static float[] MOUSE_SENS = { 0.85f, 0.92f, 1f, 1.15f, 1.3f };

        public CrossfireGame game;

        public Vector2 position;        // centre in use, shake included
        public Vector2 target;
        public Vector2 top_left;
        public Vector2 bottom_right;
        public Vector2 center;
        public float zoom;

        public float shake;             // current strength
        public Vector2 shake_offset;    // offset to add to everything drawn in the arena

        public float mouse_slider_x;    // virtual mouse x in screen pixels

        public GameCamera(CrossfireGame g)
        {
            game = g;
            zoom = 1f;
            // Until InitializeCamera runs, the slider starts at the middle of the screen.
            mouse_slider_x = Screen.width * 0.5f;
        }

        public void InitializeCamera(Vector2 pos, Vector2 tgt, Vector2 tl, Vector2 br, Vector2 ctr, float z)
        {
            position = pos;
            target = tgt;
            top_left = tl;
            bottom_right = br;
            center = ctr;
            zoom = z;
            shake = 0f;
            shake_offset = Vector2.zero;
        }

        public void Update()
        {
            // For example, centre 640, mouse 740 and option 4 (1.3) give 640 + 100 * 1.3 = 770.
            // That is clamped to the arena, then scaled from 1280-wide space to screen pixels: 770
            // becomes 1155 on a 1920 screen.
            float x = center.x + (game.mouse_position.x - center.x) * MOUSE_SENS[game.mouse_sensitivity];
            mouse_slider_x = Mathf.Clamp(x, top_left.x, bottom_right.x) * Screen.width / 1280f;

            // The fade is linear, so a full 2.5 strength is gone after 0.625 s.
            shake = Mathf.Max(0f, shake - SHAKE_FADE * CrossfireGame.FRAMETIME_ACTUAL);
            if (shake > 0f)
            {
                // Each frame picks a new random direction, with a length of half to full strength
                // * 10 px. At strength 1 that is 5 to 10 px.
                shake_offset = game.AngleToVector(Random.Range(0f, CrossfireGame.TWO_PI)) * (shake * SHAKE_PIXELS * Random.Range(0.5f, 1f));
            }
            else
            {
                shake_offset = Vector2.zero;
            }
            position = target + shake_offset;

            // The view follows: the mesh is drawn around SCREEN_CENTER, y up
            Transform view = Camera.main.transform;
            // Game y runs down and Unity's y runs up, so y is mirrored about the centre; camera z
            // is kept.
            view.position = new Vector3(position.x - CrossfireGame.SCREEN_CENTER.x, CrossfireGame.SCREEN_CENTER.y - position.y, view.position.z);
        }

        /// <summary>
        /// Starts a shake. add = true stacks it on the current one (explosions, missile fire);
        /// otherwise the stronger of the two is kept.
        /// </summary>
        public void PlayShake(CameraShakeType type, float strength, bool add = false)
        {
            float s = strength;
            switch (type)
            {
                case CameraShakeType.BIG_EXPLOSION: s *= 1.5f; break;
                case CameraShakeType.PLAYER_HIT: s *= 0.8f; break;
                case CameraShakeType.WARP_FAIL: s *= 1f; break;
                case CameraShakeType.LASER: s *= 0.5f; break;
                case CameraShakeType.ENEMY_DESTROY: s *= 0.4f; break;
            }
            if (add)
            {
                // For example, 2 plus 1 stacks to 3 and is capped at 2.5.
                shake = Mathf.Min(MAX_SHAKE, shake + s);
            }
            else
            {
                shake = Mathf.Min(MAX_SHAKE, Mathf.Max(shake, s));
            }
        }
    }
}
