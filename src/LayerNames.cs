/// <summary>
/// The layers of the two HUD cameras and their masks.
/// </summary>
public static class LayerNames {
	public const int ORTHO_HUD_LAYER_NUM = 8;
	public const int PERSP_HUD_LAYER_NUM = 9;
	public const int ORTHO_HUD_LAYER_MASK = 1 << ORTHO_HUD_LAYER_NUM;
	public const int PERSP_HUD_LAYER_MASK = 1 << PERSP_HUD_LAYER_NUM;
}
