/*
 * Gives the game a reference to the GameManager component that hosts it.
 */
using UnityEngine;

namespace Crossfire
{
	public partial class CrossfireGame
	{
		public GameManager game_manager;
	}
}
