using UnityEngine;

/// <summary>
/// The game state of the earlier (Google Play) version, shared by its menus and match screens.
/// </summary>
public static class mt {
	public static int money = PlayerPrefs.GetInt("money");
	public static bool sound;
	public static bool music;
	public static bool offline;

	// The match being set up: against a friend, a found player, the bot, or in training.
	public static bool vsfriend;
	public static bool findgame;
	public static bool ai;
	public static bool workout;
	public static bool config_game;
	public static bool start_game;

	// The running match.
	public static bool isServer;
	public static bool isClient;
	public static bool select;
	public static int step;
	public static int score_blue;
	public static int score_red;

	// The scene an open_scene return button goes back to; null when none was left.
	public static string back_scene;

	public enum eCurrentPlayer {blue, red};
	public static eCurrentPlayer CurrentPlayer;
}
