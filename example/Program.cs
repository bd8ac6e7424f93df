// The example host: plays Unity's part and no more. It starts GameManager on a GameObject, runs the stand-in frame
// loop, takes commands from standard input, one a line, and after each prints one line of what the screen shows.
using System;
using System.Text;
using Crossfire;
using UnityEngine;

public static class Program
{
	public static int Main()
	{
		GameObject host = new GameObject("GameManager");
		GameManager manager = host.AddComponent<GameManager>();
		FrameLoop.Run(2);
		Console.WriteLine(Describe(manager.game));
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			string command = words[0].ToLowerInvariant();
			if (command == "quit") break;
			int frames = 2;
			if (command == "wait")
			{
				frames = int.Parse(words[1]);
			}
			else if (command == "hold")
			{
				frames = int.Parse(words[2]);
				Input.HostHold(ParseKey(words[1]), frames);
			}
			else if (command == "type")
			{
				Input.HostType(line.Trim().Substring(4).Trim());
			}
			else if (command == "mouse")
			{
				Input.HostMouse(float.Parse(words[1]), Screen.height - float.Parse(words[2]));
				frames = 1;
			}
			else if (command == "click")
			{
				Input.HostClick(words.Length > 1 && words[1] == "right" ? 1 : 0);
			}
			else
			{
				Input.HostPress(ParseKey(words[0]));
			}
			bool running = FrameLoop.Run(frames);
			Console.WriteLine(Describe(manager.game));
			if (!running)
			{
				Console.WriteLine("the game quit");
				break;
			}
		}
		return 0;
	}

	static KeyCode ParseKey(string name)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	// One line: state, sub-state, wave, score, victory points, quads drawn, and the strings of the live UI
	// elements of each layer; * marks the highlighted one, ~ a locked one.
	static string Describe(CrossfireGame game)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(game.game_state).Append(" sub=").Append(game.sub_state);
		sb.Append(" wave=").Append(game.wave_num).Append(" score=").Append(game.score_total);
		sb.Append(" vp=").Append(game.victory_points).Append(" quads=").Append(game.last_quad_count);
		Vector3 view = Camera.main.transform.position;
		sb.Append(" view=").Append(view.x.ToString("F1")).Append(',').Append(view.y.ToString("F1"));
		// The leaderboard screen draws its page and rows itself, not as UI elements.
		if (game.game_state == GameState.GS_LEADERBOARDS)
		{
			sb.Append(" | PAGE ").Append(game.leaderboard_page + 1).Append(": ");
			sb.Append(game.leaderboard_rows.Length == 0 ? "NO SCORES" : string.Join(", ", game.leaderboard_rows));
		}
		for (int layer = 0; layer < 3; layer++)
		{
			sb.Append(" | L").Append(layer).Append(':');
			foreach (UIElement e in game.ui_manager[layer].ui_element)
			{
				if (!e.active) continue;
				string text = Join(e.display_string, e.display_string2, e.display_string3, e.display_string4);
				// These two draw the profile names themselves, not their strings.
				if (e.type == UIElementType.MENU_PROFILE) text = Join(game.profile_names[e.special2], text);
				if (e.type == UIElementType.PROFILE_NAME) text = Join(game.profile_name, text);
				if (text == "") continue;
				sb.Append(" [");
				if (e.flash) sb.Append('*');
				if (!e.unlocked) sb.Append('~');
				sb.Append(text).Append(']');
			}
		}
		return sb.ToString();
	}

	static string Join(params string[] parts)
	{
		StringBuilder sb = new StringBuilder();
		foreach (string p in parts)
		{
			if (string.IsNullOrEmpty(p)) continue;
			if (sb.Length > 0) sb.Append(" / ");
			sb.Append(p);
		}
		return sb.ToString();
	}
}
