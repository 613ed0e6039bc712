using UnityEngine;

[System.Serializable]
public class mymat{
	private static click myclick = GameObject.Find("MainObject").GetComponent<click>();
	private const string def = "2";
	public string tex_diff = def;
	public string tex_bump = string.Empty;
	public Color32 colore = new Color32(255,255,255,(byte)myclick.FindReflectTexture(def));
	public Vector2 texsize = myclick.FindSizeTexture(def);
	public int texrot = myclick.FindRotationTexture(def);
	public string shadername = "Diffuse";
}
