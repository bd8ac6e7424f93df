/*
 * Checks that a first boot on an empty folder asks for a profile name and stores the typed "ace"
 * as "ACE", and that a later boot on that folder goes straight to the main menu with the name.
 */
using UnityEngine;
using Xunit;

namespace Crossfire.Tests
{
	public class StartTests
	{
		[Fact]
		public void FirstStartAsksForANameThatTheNextStartRemembers()
		{
			string data = GameHost.NewDataFolder();
			CrossfireGame game = GameHost.Boot(data);
			Assert.Equal(GameState.GS_PROFILE, game.game_state);

			GameHost.Frames(40);
			GameHost.Type("ace");
			GameHost.Press(KeyCode.Return);
			Assert.Equal(GameState.GS_MAIN_MENU, game.game_state);
			Assert.Equal("ACE", game.profile_name);

			CrossfireGame again = GameHost.Boot(data);
			Assert.Equal(GameState.GS_MAIN_MENU, again.game_state);
			Assert.Equal("ACE", again.profile_name);
		}
	}
}
