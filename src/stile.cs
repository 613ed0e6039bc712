using UnityEngine;

// Estensioni di GUIStyle usate da click e intro
public static class stile
{
	// Stesso colore del testo in ogni stato
	public static void BaseTextColor(this GUIStyle stile, Color colore)
	{
		stile.normal.textColor = colore;
		stile.hover.textColor = colore;
		stile.active.textColor = colore;
		stile.focused.textColor = colore;
	}

	public static void Padding(this GUIStyle stile, int left, int right, int top, int bottom)
	{
		stile.padding = new RectOffset(left, right, top, bottom);
	}

	public static void Border(this GUIStyle stile, int left, int right, int top, int bottom)
	{
		stile.border = new RectOffset(left, right, top, bottom);
	}
}
