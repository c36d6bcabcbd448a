/*
 * Named GUI.depth values for the interface layers; a lower value draws in front, so DEBUG at -200
 * covers everything else and MENU_BG, left at 0, sits behind the rest.
 */
using UnityEngine;

public class GuiLayerManager {
	
	/************************ MENU ************************/   		

	public static int MENU_BG;
    public static int MENU_MIDDLE = -5;
    public static int MENU_BUTTONS = -10;
	
	/************************ HUD ************************/	
	
	public static int HEALTH_LAYER = -12;
	public static int TUTORIAL_LAYER = -14;
    public static int HUD_BG = -15;
    public static int HUD = -20;
	public static int MOUSE_POINTER = -30;
	
	/************************ HIGH ^_^ ************************/

	public static int FADE = -50;
	
	public static int CALIBRATION = -100;
	
	
	/************************ DEBUG ************************/

	public static int DEBUG = -200;
	
}
