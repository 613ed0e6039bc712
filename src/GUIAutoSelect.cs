using UnityEngine;

// Area di testo con nome il cui testo è tutto selezionato quando prende il focus:
// la prima modifica lo sostituisce
public static class GUIAutoSelect
{
	// ultimo campo che ha preso il focus e se il suo testo è ancora selezionato
	static string attivo;
	static bool selezionato;

	public static string TextArea(string name, Rect r, string text)
	{
		GUI.SetNextControlName(name);
		string nuovo = GUI.TextArea(r, text);

		if (GUI.GetNameOfFocusedControl() != name)
		{
			if (attivo == name)
			{
				attivo = null;
			}
			return nuovo;
		}
		if (attivo != name)
		{
			// ha appena preso il focus: seleziono tutto
			attivo = name;
			selezionato = text.Length > 0;
			return nuovo;
		}
		if (selezionato && nuovo != text)
		{
			// testo scritto: prende il posto della selezione; cancellato: via tutto
			selezionato = false;
			if (nuovo.StartsWith(text, System.StringComparison.Ordinal))
			{
				return nuovo.Substring(text.Length);
			}
			return nuovo.Length < text.Length ? string.Empty : nuovo;
		}
		return nuovo;
	}
}
