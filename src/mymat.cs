/*
 * Serializable material settings whose defaults come from texture lookups on the shared click
 * instance when it is assigned, and otherwise from fixed fallbacks.
 */
using UnityEngine;

[System.Serializable]
public class mymat{
	public static click myclick;	// lo consegna click.Awake: niente ricerche nella scena dal costruttore
	private const string def = "2";
	public string tex_diff = def;
	public string tex_bump = string.Empty;
	/// <summary>
	/// Field initializers read myclick each time an instance is built, so instances built before it
	/// is set get the fallbacks.
	/// </summary>
	public Color32 colore = new Color32(255,255,255,(byte)(myclick ? myclick.FindReflectTexture(def) : 0));
	public Vector2 texsize = myclick ? myclick.FindSizeTexture(def) : Vector2.one * 100f;
	public int texrot = myclick ? myclick.FindRotationTexture(def) : 0;
	public string shadername = "Diffuse";
}
