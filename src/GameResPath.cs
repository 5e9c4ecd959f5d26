/*
 * Holds static resource paths for shared sound effects; the button and bench bar move-in and
 * move-out entries each point to one clip, and the class holds no instance state.
 */
using UnityEngine;

public class GameResPath : MonoBehaviour {
	public static string SFX_BUTTON_MOVE_IN = "CommonAudio/button_move";
	public static string SFX_BUTTON_MOVE_OUT = "CommonAudio/button_move";

	public static string SFX_ITEM_SELECT = "CommonAudio/item_select";

	public static string SFX_BENCHBAR_MOVE_IN = "CommonAudio/benchbar_move";
	public static string SFX_BENCHBAR_MOVE_OUT = "CommonAudio/benchbar_move";

	public static string SFX_POPUP_OPEN = "CommonAudio/popup_open";
	public static string SFX_POPUP_CLOSE = "CommonAudio/popup_close";

	public static string SFX_SHINY = "CommonAudio/shiny";
}
