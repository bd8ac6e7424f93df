namespace Crossfire {
	// GameplayUpdate drives sub_state with the literals 0..9; pause is the `paused` flag, so GSS_PAUSE lies outside them.
	public enum GameplaySubState {
		GSS_PAUSE = 10
	}
}
