using UnityEngine;
using System.Collections.Generic;

// Funzioni di costruzione: scale, inclinazione di pavimenti e soffitti
public static class func
{
	// Crea la scala dai suoi elementi: submesh 0 le pedate (themat[0]), 1 il resto (themat[1]).
	// L'origine è al centro del primo gradino, a terra; si sale lungo z.
	// Con old la nuova scala ne prende il posto e old viene distrutta; calcolasnap riscrive gli snappoints.
	public static GameObject CreaScala(GameObject old, string nome, int id, Stair scala, mymat[] themat, bool calcolasnap)
	{
		click myclick = GameObject.Find("MainObject").GetComponent<click>();
		Maglia maglia = new Maglia(themat);

		// alzata uguale per tutti i gradini: rampa e curva ne hanno NumGr, il pianerottolo uno
		int ngradini = 0;
		foreach (Stair.StairElem e in scala.elementi)
		{
			ngradini += e.tipoelem == 1 ? 1 : e.NumGr;
		}
		// The rise is the same for every step. For example, a height of 300 cm over 15 steps gives
		// 0.2 m. Max(1) avoids a division by zero when there are no elements.
		float alzata = scala.ysize / 100f / Mathf.Max(1, ngradini);
		float larga = scala.xsize / 100f;

		// p: centro del bordo d'attacco del prossimo gradino; avanti e sinistra: direzione di salita
		Vector3 p = Vector3.zero, avanti = Vector3.forward, sinistra = Vector3.left;
		int g = 0;
		if (calcolasnap)
		{
			scala.snappoints.Clear();
			scala.snappoints.Add(p);
		}
		foreach (Stair.StairElem e in scala.elementi)
		{
			if (e.tipoelem == 2)
			{
				// curva: NumGr gradini a ventaglio attorno all'angolo interno di un quadrato larga x larga
				Vector3 interno = e.ccw ? sinistra : -sinistra;
				Vector3 perno = p + interno * larga / 2f;
				for (int k = 0; k < e.NumGr; k++)
				{
					float a0 = 90f * k / e.NumGr, a1 = 90f * (k + 1) / e.NumGr;
					List<Vector3> pianta = new List<Vector3> { perno, Bordo(perno, -interno, avanti, larga, a0) };
					// The step that spans the 45° diagonal gets the square's outer corner too, so
					// the fan covers the whole square.
					if (a0 < 45f && a1 > 45f)
					{
						pianta.Add(perno + (avanti - interno) * larga);
					}
					pianta.Add(Bordo(perno, -interno, avanti, larga, a1));
					g++;
					// Filled steps reach the ground; otherwise each step is sptop cm thick under
					// its tread.
					maglia.Gradino(pianta, e.filled ? 0f : g * alzata - scala.sptop / 100f, g * alzata);
				}
				// Leaving the curve, p is at the middle of the exit edge and the climb has turned
				// 90° toward the inner side.
				p = perno + avanti * larga / 2f;
				sinistra = e.ccw ? -avanti : avanti;
				avanti = interno;
			}
			else
			{
				// rampa di NumGr pedate o pianerottolo di una pedata
				int n = e.tipoelem == 1 ? 1 : e.NumGr;
				Vector3 fondo = avanti * e.Pedata / 100f, lato = sinistra * larga / 2f;
				for (int k = 0; k < n; k++)
				{
					g++;
					maglia.Gradino(new List<Vector3> { p + lato, p - lato, p - lato + fondo, p + lato + fondo }, e.filled ? 0f : g * alzata - scala.sptop / 100f, g * alzata);
					p += fondo;
				}
			}
			if (calcolasnap)
			{
				scala.snappoints.Add(p);
			}
		}

		Mesh mesh = new Mesh();
		mesh.name = "STAIR";
		mesh.vertices = maglia.vert.ToArray();
		mesh.uv = maglia.uv.ToArray();
		mesh.subMeshCount = 2;
		mesh.SetTriangles(maglia.tri[0].ToArray(), 0);
		mesh.SetTriangles(maglia.tri[1].ToArray(), 1);
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		myclick.CalculateMeshTangents(mesh);

		GameObject nuova = new GameObject(nome + "_" + id);
		nuova.AddComponent<MeshFilter>().sharedMesh = mesh;
		Material[] mats = new Material[2];
		for (int i = 0; i < 2; i++)
		{
			// Each stair gets its own material copies, so colour and texture changes stay local.
			mats[i] = Object.Instantiate(myclick.WallMat);
			mats[i].color = themat[i].colore;
			mats[i].mainTexture = myclick.FindTexture(themat[i].tex_diff);
			if (themat[i].colore.a == 0)
			{
				mats[i].shader = Shader.Find("Diffuse");
			}
			else
			{
				mats[i].shader = Shader.Find("Specular");
				mats[i].SetFloat("_Shininess", themat[i].colore.a / 255f);
			}
		}
		mats[0].name = "PEDATE";
		mats[1].name = "STRUTTURA";
		nuova.AddComponent<MeshRenderer>().sharedMaterials = mats;
		nuova.AddComponent<MeshCollider>().sharedMesh = mesh;
		nuova.tag = "MURO";
		nuova.layer = 10;

		// prende il posto della vecchia
		if (old)
		{
			nuova.transform.parent = old.transform.parent;
			nuova.transform.position = old.transform.position;
			nuova.transform.rotation = old.transform.rotation;
			nuova.transform.localScale = old.transform.localScale;
			nuova.name = old.name;
			nuova.tag = old.tag;
			if (old.GetComponent<data>())
			{
				myclick.CopyData(old.GetComponent<data>(), nuova);
			}
			// Removed immediately so only the new object carries the name.
			Object.DestroyImmediate(old);
		}
		data d = nuova.GetComponent<data>();
		if (!d)
		{
			d = nuova.AddComponent<data>();
		}
		d.tipo = "STAIR";
		d.id = id;
		d.scala = scala;
		d.mat = themat;
		return nuova;
	}

	// Inclina lungo x: i vertici salgono da 0 alla x minima a cm alla massima
	public static void SkewByX(GameObject oggetto, float cm)
	{
		Inclina(oggetto, cm, true);
	}

	// Inclina lungo z, come SkewByX
	public static void SkewByZ(GameObject oggetto, float cm)
	{
		Inclina(oggetto, cm, false);
	}

	// Torna piano: sopra a ysize, sotto a 0; azzeradati azzera anche xskew e zskew
	public static void ResetSkew(GameObject oggetto, bool azzeradati)
	{
		data d = oggetto.GetComponent<data>();
		Mesh mesh = oggetto.GetComponent<MeshFilter>().sharedMesh;
		Vector3[] v = mesh.vertices;
		int n = d.vertici.Length;
		for (int i = 0; i < v.Length; i++)
		{
			// CreaPavim: n sopra, n sotto, poi 2n del bordo sopra e 2n del bordo sotto
			bool sopra = i < n || (i >= 2 * n && i < 4 * n);
			v[i].y = sopra ? d.ysize / 100f : 0f;
		}
		Aggiorna(oggetto, mesh, v);
		if (azzeradati)
		{
			d.xskew = 0f;
			d.zskew = 0f;
		}
	}

	static void Inclina(GameObject oggetto, float cm, bool lungox)
	{
		Mesh mesh = oggetto.GetComponent<MeshFilter>().sharedMesh;
		Vector3[] v = mesh.vertices;
		float min = float.MaxValue, max = float.MinValue;
		foreach (Vector3 q in v)
		{
			min = Mathf.Min(min, lungox ? q.x : q.z);
			max = Mathf.Max(max, lungox ? q.x : q.z);
		}
		// A mesh with no extent along the axis is left untouched.
		if (max <= min)
		{
			return;
		}
		for (int i = 0; i < v.Length; i++)
		{
			// Adds to the current heights, so repeated calls accumulate. With x from -1 to 3 and
			// cm 50, a vertex at x = 1 rises 0.25 m.
			v[i].y += cm / 100f * ((lungox ? v[i].x : v[i].z) - min) / (max - min);
		}
		Aggiorna(oggetto, mesh, v);
	}

	// Nuovi vertici alla mesh, normali, bounds e collider (la stessa mesh riassegnata non rifà il collider: prima null)
	static void Aggiorna(GameObject oggetto, Mesh mesh, Vector3[] v)
	{
		mesh.vertices = v;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		GameObject.Find("MainObject").GetComponent<click>().CalculateMeshTangents(mesh);
		MeshCollider coll = oggetto.GetComponent<MeshCollider>();
		if (coll)
		{
			coll.sharedMesh = null;
			coll.sharedMesh = mesh;
		}
	}

	// Punto del bordo esterno del quadrato della curva nella direzione "angolo" (0 = lungo u, 90 = lungo v)
	static Vector3 Bordo(Vector3 perno, Vector3 u, Vector3 v, float larga, float angolo)
	{
		float c = Mathf.Cos(angolo * Mathf.Deg2Rad), s = Mathf.Sin(angolo * Mathf.Deg2Rad);
		// Dividing by the larger of cos and sin puts the point on the square's edge. At 0° it lies
		// larga along u; at 45° it reaches the corner (larga, larga).
		return perno + (u * c + v * s) * (larga / Mathf.Max(c, s));
	}

	// Vertici, uv e triangoli delle due submesh della scala
	class Maglia
	{
		public List<Vector3> vert = new List<Vector3>();
		public List<Vector2> uv = new List<Vector2>();
		public List<int>[] tri = { new List<int>(), new List<int>() };
		mymat[] mat;

		public Maglia(mymat[] themat)
		{
			mat = themat;
		}

		// Gradino: prisma sulla pianta (convessa, y = 0) fra le quote y0 e y1
		public void Gradino(List<Vector3> pianta, float y0, float y1)
		{
			// The underside never goes below the ground, and a bottom face is built only when it
			// is raised.
			y0 = Mathf.Max(0f, y0);
			Vector3 su = Vector3.up * y1, giu = Vector3.up * y0, centro = Vector3.zero;
			foreach (Vector3 q in pianta)
			{
				centro += q / pianta.Count;
			}
			// Fan triangulation from the first corner, valid only for convex plans.
			for (int i = 1; i < pianta.Count - 1; i++)
			{
				Tri(0, pianta[0] + su, pianta[i] + su, pianta[i + 1] + su, Vector3.up, Vector3.right, Vector3.forward);
				if (y0 > 0f)
				{
					Tri(1, pianta[0] + giu, pianta[i] + giu, pianta[i + 1] + giu, Vector3.down, Vector3.right, Vector3.forward);
				}
			}
			for (int i = 0; i < pianta.Count; i++)
			{
				Vector3 a = pianta[i], b = pianta[(i + 1) % pianta.Count];
				Vector3 fuori = (a + b) / 2f - centro, lungo = (b - a).normalized;
				Tri(1, a + giu, b + giu, b + su, fuori, lungo, Vector3.up);
				Tri(1, a + giu, b + su, a + su, fuori, lungo, Vector3.up);
			}
		}

		// Triangolo con la faccia verso "fuori"; uv in metri sugli assi u e v, ruotate e scalate come il materiale
		void Tri(int sub, Vector3 a, Vector3 b, Vector3 c, Vector3 fuori, Vector3 asseu, Vector3 assev)
		{
			// Swaps the winding so the face points toward "fuori".
			if (Vector3.Dot(Vector3.Cross(b - a, c - a), fuori) < 0f)
			{
				Vector3 t = b;
				b = c;
				c = t;
			}
			float rs = Mathf.Sin(-mat[sub].texrot * Mathf.Deg2Rad), rc = Mathf.Cos(-mat[sub].texrot * Mathf.Deg2Rad);
			Vector2 dim = mat[sub].texsize / 100f;
			foreach (Vector3 q in new Vector3[] { a, b, c })
			{
				float u = Vector3.Dot(q, asseu), v = Vector3.Dot(q, assev);
				tri[sub].Add(vert.Count);
				vert.Add(q);
				// UVs in metres along the two axes, rotated by -texrot and divided by the texture
				// size in metres.
				uv.Add(new Vector2((u * rc - v * rs) / dim.x, (u * rs + v * rc) / dim.y));
			}
		}
	}
}
