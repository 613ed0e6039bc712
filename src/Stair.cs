using UnityEngine;
using System;
using System.Collections.Generic;

// Una scala: misure in cm, elementi dal basso verso l'alto
[Serializable]
public class Stair
{
	public float xsize;		// larghezza
	public float ysize;		// alzata totale, divisa in parti uguali fra i gradini
	public float htop;
	public float sptop;		// spessore dei gradini non pieni

	public List<StairElem> elementi = new List<StairElem>();
	public List<Vector3> snappoints = new List<Vector3>();
	public List<GameObject> linkedwalls = new List<GameObject>();

	// Elemento: 0 rampa, 1 pianerottolo, 2 curva a 90° (a sinistra se ccw)
	[Serializable]
	public class StairElem
	{
		public int tipoelem;
		public bool filled;
		public bool ccw;
		public int NumGr;
		public float Pedata;
		public float SpazioGr;
		public string strNumGr;
		public string strPedata;
		public string strSpazioGr;
	}
}
