/*
 * Builds the game on Awake and then, each frame, feeds it the mouse, updates it and draws it.
 * Awake loads the launcher settings and creates the audio, a render layer with the atlas material,
 * a camera, the UI and gameplay managers and fixed-size arrays. Only then does it call
 * InitializeGlobals and Initialize. Update runs mouse input, game update, achievement popups and
 * draw, in that order.
 */
using UnityEngine;

namespace Crossfire
{
	// The MonoBehaviour that Unity starts: it builds the game and its parts, then updates and draws it each frame.
	public partial class GameManager : MonoBehaviour
	{
		public CrossfireGame game;
		public AudioLayer audio_layer_script;
		public BloomEffect bloom;
		public RenderLayer render_layer;

		void Awake()
		{
			// Loaded first because the ParticleManager constructor below indexes
			// PARTICLE_FRACTIONS with PreGame.particles.
			PreGame.Load();

			game = new CrossfireGame();
			game.game_manager = this;
			bloom = new BloomEffect();
			audio_layer_script = gameObject.AddComponent<AudioLayer>();
			audio_layer_script.game = game;
			game.audio = audio_layer_script;

			GameObject layer_object = new GameObject("RenderLayer");
			render_layer = layer_object.AddComponent<RenderLayer>();
			render_layer.material = (Material)Resources.Load("atlas", typeof(Material));
			render_layer.InitRenderLayer(3000);
			game.render_layer = render_layer;
			GameObject camera_object = new GameObject("Main Camera");
			// The tag lets Camera.main find this camera, which GameCamera.Update moves each frame.
			camera_object.tag = "MainCamera";
			camera_object.AddComponent<Camera>();

			game.ui_manager = new UIManager[3];
			for (int i = 0; i < 3; i++)
			{
				game.ui_manager[i] = new UIManager(game);
			}
			game.player_manager = new PlayerManager(game);
			game.enemy_manager = new EnemyManager(game);
			game.item_manager = new ItemManager(game);
			game.projectile_manager = new ProjectileManager(game);
			game.particle_manager = new ParticleManager(game);
			game.spawn_manager = new SpawnManager(game);
			game.row_manager = new RowManager(game);
			game.camera = new GameCamera(game);

			game.menu_ui = new int[32];
			game.menu_rect = new Rect[32];
			game.grid_select = new int[64];
			game.profile_names = new string[5];
			for (int i = 0; i < 5; i++)
			{
				game.profile_names[i] = string.Empty;
			}
			game.star_pos = new Vector2[512];
			game.star_speed = new float[512];

			CrossfireGame.SCREEN_CENTER = new Vector2(640.0f, 360.0f);
			CrossfireGame.ARENA_CENTER = new Vector2(640.0f, 360.0f);

			game.InitializeGlobals();
			game.Initialize();
		}

		void Update()
		{
			Vector3 mouse = Input.mousePosition;
			// Maps the mouse into a 1280x720 space with y down; on a 1920x1080 screen, Unity's
			// (960, 270) becomes (640, 540).
			game.mouse_position = new Vector2(mouse.x * 1280.0f / Screen.width, (Screen.height - mouse.y) * 720.0f / Screen.height);
			game.Update();
			game.achievements.ShowPopups();
			game.Draw();
		}
	}
}
