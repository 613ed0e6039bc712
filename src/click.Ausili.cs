/*
 * Helpers of the viewer's main script, all working on the fields of click: VR switching,
 * immediate-mode GUI for loading and the tutorial, touch scrolling with inertia, mesh cleanup,
 * project materials from JSON arrays, downloads of textures and sounds, teleport pairs, skirting
 * boards, a binary model reader, screenshots, the cache and saved settings. Many helpers read
 * shared state set elsewhere (navmode, resizeRatio, scrw, scrh, nocache, audiolist, ModTextures),
 * so that state must be ready before they are called. The IEnumerator methods do nothing unless
 * run with StartCoroutine. The GUI helpers only draw inside OnGUI, and each puts GUI.color back to
 * cgui after tinting.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using Vectrosity;

public partial class click : MonoBehaviour
{
	//	================================== Schermo e VR ===================================	//

	// Diagonale dello schermo in pollici
	public float DeviceDiagonalSizeInInches()
	{
		// Pixels divided by dots per inch give inches, e.g. 1080x1920 at 440 dpi: 2.45 by 4.36,
		// diagonal about 5.0; with dpi 0 the float division gives infinity.
		float w = Screen.width / Screen.dpi;
		float h = Screen.height / Screen.dpi;
		return Mathf.Sqrt(w * w + h * h);
	}

	// Visione stereo e tracciamento della testa (che in navmode 2 resta acceso anche fuori dal VR)
	public void SetVRMode(bool setting)
	{
		GvrViewer.Instance.VRModeEnabled = setting;
		// Head tracking stays on in navmode 2 even with VR off, so navmode must already hold its
		// new value when this runs.
		player.GetComponentInChildren<GvrHead>().enabled = setting || navmode == 2;
	}

	public void DisableVRMode()
	{
		// The flag goes first: Joystick reads vrmode each frame to decide whether drags turn the
		// view.
		vrmode = false;
		SetVRMode(false);
	}

	// Cardboard con un pulsante
	public void StartVR()
	{
		vrmode = true;
		SetVRMode(true);
		// Done after stereo is on, so VR starts looking straight ahead whatever the head was doing
		// before.
		ResetCam();
	}

	// Cardboard senza pulsanti (lo sguardo): il chiamante ha già messo nobuttonmode e l'icona
	public void StartVR2()
	{
		StartVR();
	}

	// La camera torna a guardare dritto
	public void ResetCam()
	{
		MainCam.transform.localRotation = Quaternion.identity;
	}

	//	================================== GUI ===================================	//

	// Evidenzia per il tutorial un punto dello schermo (y dal basso, come WorldToScreenPoint)
	public void ShowEvid(Vector3 screenpoint, float w, float h, Color? tint = null)
	{
		// Screen points have y up and GUI rects have y down, and both are divided by resizeRatio:
		// height 1000, point y 800, ratio 1 gives GUI y 200; the rect is then centred on that
		// point.
		float x = screenpoint.x / resizeRatio.x;
		float y = (Screen.height - screenpoint.y) / resizeRatio.y;
		GUI.color = tint ?? evidcolor;
		GUI.DrawTexture(new Rect(x - w / 2f, y - h / 2f, w, h), tutspot);
		// Restores the normal GUI tint so the GUI drawn after this is not coloured by the
		// highlight.
		GUI.color = cgui;
	}

	// Messaggio di caricamento al centro
	public void DisplayLogMessage()
	{
		if (string.IsNullOrEmpty(logmessage))
		{
			return;
		}
		// At least 300 wide, wider when the text plus a margin on each side needs it; the 40-high
		// box is centred, from scrh/2-20 to scrh/2+20.
		float lw = Mathf.Max(300f, StileLog.CalcSize(new GUIContent(logmessage)).x + margin * 2);
		Rect r = new Rect((scrw - lw) / 2f, scrh / 2f - 20f, lw, 40f);
		GUI.Box(r, string.Empty);
		GUI.Label(r, logmessage, StileLog);
	}

	// Ingranaggio del passo di caricamento, sopra il messaggio
	public void DisplayStepGear()
	{
		if (loadstep <= 0)
		{
			return;
		}
		// loadstep counts from 1, so step 1 draws loadsteptex[0]; the gear sits one margin above
		// the top of the message box.
		GUI.DrawTexture(new Rect(scrw / 2f - nbsize / 2f, scrh / 2f - 20f - margin - nbsize, nbsize, nbsize), loadsteptex[loadstep - 1]);
	}

	// Barra di avanzamento sotto il messaggio
	public void DisplayProgress()
	{
		if (progress <= 0f)
		{
			return;
		}
		// Same width rule as DisplayLogMessage, so the bar lines up with the message box, one
		// margin below its bottom edge.
		float lw = Mathf.Max(300f, StileLog.CalcSize(new GUIContent(logmessage)).x + margin * 2);
		Rect r = new Rect((scrw - lw) / 2f, scrh / 2f + 20f + margin, lw, 8f);
		GUI.Box(r, string.Empty);
		GUI.color = maincol;
		// The fill is the box width times progress clamped to 0..1, e.g. 300 wide at 0.25 fills
		// 75.
		GUI.DrawTexture(new Rect(r.x, r.y, r.width * Mathf.Clamp(progress, 0f, 1f), r.height), boxbianco);
		GUI.color = cgui;
	}

	// Scorrimento verticale col dito, con inerzia (come CheckHorizScroll in orizzontale)
	public void CheckVertScroll(ref Vector2 pos)
	{
		if (Input.touchCount > 0)
		{
			// Only the first finger scrolls.
			touch = Input.touches[0];
			if (touch.phase == TouchPhase.Moved)
			{
				// The new speed is the mean of the old speed and this frame's speed: dy 10 over
				// 0.02 s from a speed of 0 gives 250; the larger of the two delta times keeps the
				// division off zero.
				float dy = touch.deltaPosition.y / resizeRatio.y;
				pos.y += dy;
				scrollVelocity = (scrollVelocity + dy / Mathf.Max(touch.deltaTime, Time.deltaTime)) / 2f;
				hasscrolled = true;
			}
			if (touch.phase == TouchPhase.Stationary)
			{
				scrollVelocity = 0;
				hasscrolled = false;
			}
			// Set on every frame a finger is down, so the inertia timer counts from the last frame
			// of contact.
			timeTouchPhaseEnded = Time.time;
		}
		else if (scrollVelocity != 0)
		{
			// t is the share of inertiaDuration since release; the speed falls linearly, so with
			// 0.5 s of inertia, 0.25 s after release it moves at half speed, and at t 1 it stops
			// and resets.
			float t = (Time.time - timeTouchPhaseEnded) / inertiaDuration;
			pos.y += Mathf.Lerp(scrollVelocity, 0, t) * Time.deltaTime;
			if (t >= 1f)
			{
				scrollVelocity = 0;
				hasscrolled = false;
			}
		}
	}

	// Linee degli impianti: visibili se mostrate e se il loro tipo è visibile
	public void SetPlantsVisible(bool setting)
	{
		// A line shows only when lines are shown at all and its plant type is visible too.
		for (int i = 0; i < maximpianti; i++)
		{
			foreach (VectorLine linea in lineeimpianti[i])
			{
				linea.active = setting && impiantivisibility[i];
			}
		}
	}

	//	================================== Mesh e materiali ===================================	//

	// Submesh che contiene il triangolo (contato di seguito su tutte le submesh)
	public int SubMeshFromTri(data d, int triangleIndex)
	{
		// The index counts triangles across all submeshes in turn: with submeshes of 10 and 5
		// triangles, index 12 passes the first 10 and lands at 2 in submesh 1; an index past the
		// end gives 0.
		Mesh m = d.GetComponent<MeshFilter>().sharedMesh;
		for (int i = 0; i < m.subMeshCount; i++)
		{
			int n = m.GetTriangles(i).Length / 3;
			if (triangleIndex < n)
			{
				return i;
			}
			triangleIndex -= n;
		}
		return 0;
	}

	// Toglie da ogni submesh i triangoli azzerati da CreaWDWall (0,0,0) e rifà le normali
	public Mesh RimappaMesh(Mesh m)
	{
		for (int s = 0; s < m.subMeshCount; s++)
		{
			int[] t = m.GetTriangles(s);
			List<int> tenuti = new List<int>();
			// Only triangles whose three indices are all 0 are dropped; the others keep their
			// order, and a trailing incomplete group is ignored.
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				if (t[i] != 0 || t[i + 1] != 0 || t[i + 2] != 0)
				{
					tenuti.Add(t[i]);
					tenuti.Add(t[i + 1]);
					tenuti.Add(t[i + 2]);
				}
			}
			m.SetTriangles(tenuti.ToArray(), s);
		}
		// Normals are rebuilt after the dropped triangles no longer count.
		m.RecalculateNormals();
		return m;
	}

	// Materiali del progetto (colore r,g,b 0-255 e texture) ai materiali dell'oggetto, in ordine
	public void materialize(GameObject obj, JSONArray materiali)
	{
		// k runs over every material of every child renderer, in the order returned, against one
		// flat JSON list; when the list runs out the rest are left as they are.
		int k = 0;
		foreach (Renderer r in obj.GetComponentsInChildren<Renderer>())
		{
			foreach (Material mat in r.materials)
			{
				if (k >= materiali.Count)
				{
					return;
				}
				JSONNode voce = materiali[k++];
				// Colour channels go from 0-255 to 0-1; the material keeps its own alpha.
				mat.color = new Color(voce["r"].AsFloat / 255f, voce["g"].AsFloat / 255f, voce["b"].AsFloat / 255f, mat.color.a);
				// An empty tex leaves the current texture in place, unlike ApplyArredoVariant,
				// which clears it.
				if (voce["tex"].Value != string.Empty)
				{
					mat.mainTexture = FindTexture(voce["tex"].Value);
				}
			}
		}
	}

	// Variante k di un arredo: come materialize, texture dei modelli
	public void ApplyArredoVariant(GameObject obj, JSONArray variants, int k)
	{
		JSONArray materiali = variants[k]["data"].AsArray;
		int i = 0;
		foreach (Renderer r in obj.GetComponentsInChildren<Renderer>())
		{
			foreach (Material mat in r.materials)
			{
				if (i < materiali.Count)
				{
					JSONNode voce = materiali[i++];
					mat.color = new Color(voce["r"].AsFloat / 255f, voce["g"].AsFloat / 255f, voce["b"].AsFloat / 255f, mat.color.a);
					// Extra materials beyond the JSON entries keep their looks; the loop goes on
					// over them without changes.
					mat.mainTexture = voce["tex"].Value != string.Empty ? FindInModTextureOrLoad(voce["tex"].Value) : null;	// senza tex, tinta unita
				}
			}
		}
		if (obj.GetComponent<data>())
		{
			// The chosen variant is kept on the object's data, when it has one.
			obj.GetComponent<data>().variantnumb = k;
		}
	}

	// Variante k di un infisso: il numero va sui dati della sua parete
	public void ApplyWDVariant(GameObject infisso, JSONArray variants, int k)
	{
		ApplyArredoVariant(infisso, variants, k);
		// The window or door's parent must carry a data component: its wall stores the same
		// variant number.
		infisso.transform.parent.GetComponent<data>().variantnumb = k;
	}

	//	================================== Capitolato e varianti ===================================	//

	// Colore della finitura, con reflect in alpha (lucentezza)
	public Color getcapcolor(JSONArray caps, int k)
	{
		// reflect goes into alpha on the same 0-255 scale, e.g. 128 gives about 0.5.
		return new Color(caps[k]["r"].AsFloat / 255f, caps[k]["g"].AsFloat / 255f, caps[k]["b"].AsFloat / 255f, caps[k]["reflect"].AsFloat / 255f);
	}

	public Color getcapcolorforGUI(JSONArray caps, int k)
	{
		Color c = getcapcolor(caps, k);
		// A GUI swatch is always fully opaque, whatever the reflect value.
		c.a = 1f;
		return c;
	}

	public int getcaprotation(JSONArray caps, int k)
	{
		return caps[k]["rotation"].AsInt;
	}

	// Misure della texture in cm; se mancano, quelle del catalogo
	public Vector2 getcapsize(JSONArray caps, int k)
	{
		Vector2 dim = new Vector2(caps[k]["width"].AsFloat, caps[k]["height"].AsFloat);
		// Either size 0 or below means the sizes are missing, and the catalogue size for that
		// texture is used.
		return dim.x > 0f && dim.y > 0f ? dim : FindSizeTexture(caps[k]["tex"].Value);
	}

	public string getcapshader(JSONArray caps, int k)
	{
		string shader = caps[k]["shader"].Value;
		// An empty value or the text "null" both fall back to Diffuse.
		return shader == string.Empty || shader == "null" ? "Diffuse" : shader;
	}

	public Texture2D getcaptex(JSONArray caps, int k)
	{
		return FindInExtTextureOrLoad(caps[k]["tex"].Value);
	}

	// Texture della prima voce della variante (bianco se non ne ha)
	public Texture2D getvartex(JSONArray variants, int k)
	{
		// Only the variant's first data entry stands for it in the GUI.
		string tex = variants[k]["data"][0]["tex"].Value;
		return tex == string.Empty ? boxbianco : FindInModTextureOrLoad(tex);
	}

	public Color getvarcolorforGUI(JSONArray variants, int k)
	{
		JSONNode voce = variants[k]["data"][0];
		return new Color(voce["r"].AsFloat / 255f, voce["g"].AsFloat / 255f, voce["b"].AsFloat / 255f, 1f);
	}

	//	================================== Texture e suoni ===================================	//

	public Texture2D findmodtex(string name)
	{
		foreach (Texture2D tex in ModTextures)
		{
			if (tex.name == name)
			{
				return tex;
			}
		}
		return null;
	}

	// Scarica path + name dentro tex; fatal come per DisplayWWWError
	public IEnumerator loadtex(string name, Texture2D tex, string path, bool fatal)
	{
		// With nocache a random query value is appended so each request gets a fresh copy; tex is
		// filled in place, so the caller keeps the reference it passed.
		WWW www = new WWW(path + name + (nocache ? "?rnd=" + UnityEngine.Random.value : string.Empty));
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			tex.LoadImage(www.bytes);
			tex.name = name;
		}
		else
		{
			DisplayWWWError(www.error, fatal);
		}
		// Disposed on both the success and error paths.
		www.Dispose();
	}

	public AudioClip FindAudio(string name)
	{
		foreach (AudioClip clip in audiolist)
		{
			if (clip.name == name)
			{
				return clip;
			}
		}
		return null;
	}

	// Scarica il suono, lo tiene in audiolist e lo dà all'AudioSource dell'oggetto
	public IEnumerator LoadAudio(GameObject obj, string name)
	{
		WWW www = new WWW(blobpath + "sounds/" + name + (nocache ? "?rnd=" + UnityEngine.Random.value : string.Empty));
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			AudioClip clip = www.GetAudioClip(false);
			clip.name = name;
			// Kept in audiolist under its name, which is what FindAudio matches on.
			audiolist.Add(clip);
			// The object may have been destroyed while the download ran; then the clip is only
			// kept in the list.
			if (obj)
			{
				obj.GetComponent<AudioSource>().clip = clip;
			}
		}
		else
		{
			DisplayWWWError(www.error);
		}
		www.Dispose();
	}

	//	================================== Teletrasporti ===================================	//

	public bool isteleport(GameObject obj)
	{
		data d = obj.GetComponent<data>();
		return d != null && d.tipo == "TELEPORT";
	}

	// Ogni teletrasporto: collider trigger acceso o spento e un componente teleport
	public void TeleportActive(bool setting)
	{
		// Only ARREDO-tagged objects whose data type is TELEPORT; a missing collider becomes a
		// BoxCollider, and the teleport component is added once, so repeated calls add nothing
		// new.
		foreach (GameObject tp in GameObject.FindGameObjectsWithTag("ARREDO"))
		{
			if (!isteleport(tp))
			{
				continue;
			}
			Collider coll = tp.GetComponent<Collider>();
			if (coll == null)
			{
				coll = tp.AddComponent<BoxCollider>();
			}
			coll.isTrigger = true;
			coll.enabled = setting;
			if (!tp.GetComponent<teleport>())
			{
				tp.AddComponent<teleport>();
			}
		}
	}

	// L'altro teletrasporto dello stesso colore (la coppia ha un colore); se non c'è, sé stesso
	public GameObject GiveMeLinkedTeleport(GameObject tp)
	{
		// Pairs are found by equal material colour; the first other teleport with that colour
		// wins, and with none the teleport points to itself.
		Color colore = tp.GetComponent<Renderer>().material.color;
		foreach (GameObject altro in GameObject.FindGameObjectsWithTag("ARREDO"))
		{
			if (altro != tp && isteleport(altro) && altro.GetComponent<Renderer>().material.color == colore)
			{
				return altro;
			}
		}
		return tp;
	}

	public IEnumerator TeleportMe(Vector3 pos, float yrot)
	{
		CharacterController cc = player.GetComponent<CharacterController>();
		// The controller is off while the transform is set directly and comes back on the next
		// frame.
		cc.enabled = false;
		player.transform.position = pos;
		player.transform.eulerAngles = new Vector3(0, yrot, 0);
		yield return null;
		cc.enabled = true;
	}

	//	================================== Zoccolini ===================================	//

	// Zoccolino dal modello della libreria, figlio della sua parete
	public void MakeZocc(string model, int id, float xsize, float daterra, Vector3 pos, float yrot, Color32 colour, int parentwall, bool left, bool right)
	{
		// Both an unknown model and a missing library entry end up with the default skirting
		// board.
		GameObject modello = model == defzoccid ? defzoccGO : findinlibrary(model);
		if (modello == null)
		{
			modello = defzoccGO;
		}
		GameObject zocc = Instantiate<GameObject>(modello);
		// The copy is activated whatever the state of the model it was made from.
		zocc.SetActive(true);
		zocc.tag = "ZOCCOLINO";
		zocc.name = "Zoccolino_" + id;

		GameObject muro = GameObject.Find("Muro_" + parentwall);
		// The parent wall is found by the name Muro_ plus its id; without it pos and yrot are
		// applied in world space.
		zocc.transform.parent = muro ? muro.transform : null;
		zocc.transform.localPosition = pos;
		zocc.transform.localEulerAngles = new Vector3(0, yrot, 0);
		// xsize in cm scales x against a 1 m model: 250 gives 2.5; y and z keep the model's scale.
		zocc.transform.localScale = new Vector3(xsize / 100f, zocc.transform.localScale.y, zocc.transform.localScale.z);

		foreach (Renderer r in zocc.GetComponentsInChildren<Renderer>())
		{
			foreach (Material mat in r.materials)
			{
				mat.color = colour;
			}
		}

		// The collider is fitted to the bounds of the board's renderers from CalcBounds.
		BoxCollider coll = zocc.AddComponent<BoxCollider>();
		Bounds b = CalcBounds(zocc);
		coll.center = b.center;
		coll.size = b.size;

		data d = zocc.AddComponent<data>();
		d.tipo = "ZOCCOLINO";
		d.id = id;
		d.obj_resource = model;
		d.xsize = xsize;
		// daterra is stored rounded to a whole number.
		d.daterra = Mathf.RoundToInt(daterra);
		d.zocleft = left;
		d.zocright = right;
	}

	public void ZoccoliniCollider(bool setting)
	{
		foreach (GameObject zocc in GameObject.FindGameObjectsWithTag("ZOCCOLINO"))
		{
			foreach (Collider coll in zocc.GetComponentsInChildren<Collider>())
			{
				coll.enabled = setting;
			}
		}
	}

	//	================================== Modelli .h3d ===================================	//

	// Legge un modello .h3d v1 già decompresso: nodi con trasformazioni, mesh e materiali; torna la radice
	public GameObject ReadMeshV1(byte[] bytes)
	{
		BinaryReader buf = new BinaryReader(new MemoryStream(bytes));
		// Order read: version, node count, then per node its name, parent index, position,
		// rotation, scale and vertex count; a parent index of -1 or less means no parent, and any
		// other must point to an earlier node, since later ones do not exist yet.
		buf.ReadInt32();	// versione (1)
		GameObject[] nodi = new GameObject[buf.ReadInt32()];
		for (int i = 0; i < nodi.Length; i++)
		{
			nodi[i] = new GameObject(buf.ReadString());
			int padre = buf.ReadInt32();
			if (padre >= 0)
			{
				nodi[i].transform.parent = nodi[padre].transform;
			}
			nodi[i].transform.localPosition = new Vector3(buf.ReadSingle(), buf.ReadSingle(), buf.ReadSingle());
			nodi[i].transform.localEulerAngles = new Vector3(buf.ReadSingle(), buf.ReadSingle(), buf.ReadSingle());
			nodi[i].transform.localScale = new Vector3(buf.ReadSingle(), buf.ReadSingle(), buf.ReadSingle());

			int nvert = buf.ReadInt32();
			// A node with no vertices is an empty transform and nothing more is read for it.
			if (nvert == 0)
			{
				continue;
			}
			Vector3[] vertici = new Vector3[nvert];
			Vector3[] normali = new Vector3[nvert];
			Vector2[] uv = new Vector2[nvert];
			ReadVector3Array16bit(vertici, buf);
			ReadVector3Array16bit(normali, buf);
			for (int v = 0; v < nvert; v++)
			{
				uv[v] = new Vector2(buf.ReadSingle(), buf.ReadSingle());
			}

			Mesh mesh = new Mesh();
			mesh.name = nodi[i].name;
			mesh.vertices = vertici;
			mesh.normals = normali;
			mesh.uv = uv;
			// Per submesh: index count, indices, material name, RGBA bytes and texture name.
			mesh.subMeshCount = buf.ReadInt32();
			Material[] mats = new Material[mesh.subMeshCount];
			for (int s = 0; s < mats.Length; s++)
			{
				int[] indici = new int[buf.ReadInt32()];
				for (int t = 0; t < indici.Length; t++)
				{
					indici[t] = buf.ReadInt32();
				}
				mesh.SetTriangles(indici, s);

				// Each submesh gets its own copy of WallMat, so changing one material leaves the
				// others and WallMat alone.
				mats[s] = Instantiate(WallMat);
				mats[s].name = buf.ReadString();
				Color32 colore = new Color32(buf.ReadByte(), buf.ReadByte(), buf.ReadByte(), buf.ReadByte());
				mats[s].color = colore;
				// Any alpha below 255 switches to the transparent shader.
				mats[s].shader = Shader.Find(colore.a < 255 ? "Transparent/Diffuse" : "Diffuse");
				string tex = buf.ReadString();
				mats[s].mainTexture = tex == string.Empty ? null : FindInModTextureOrLoad(tex);
			}
			mesh.RecalculateBounds();
			nodi[i].AddComponent<MeshFilter>().sharedMesh = mesh;
			nodi[i].AddComponent<MeshRenderer>().sharedMaterials = mats;
		}
		// The first node is the root of the model.
		return nodi[0];
	}

	//	================================== Condivisione ===================================	//

	// Foto dello schermo in persistentDataPath, col nome dalla data
	public IEnumerator MakePic()
	{
		// The name comes from the local date and time; one frame passes before the capture and
		// another before the HUD shows the name.
		string nome = "Home3D_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png";
		yield return null;
		// sui telefoni CaptureScreenshot mette già il nome in persistentDataPath
		Application.CaptureScreenshot(Application.isMobilePlatform ? nome : Path.Combine(Application.persistentDataPath, nome));
		yield return null;
		SetHUD(nome, 3, 0, 0, "photo");
	}

	public IEnumerator ShareLink()
	{
		// Opens the project's public page, azurepath followed by fileid.
		Application.OpenURL(azurepath + fileid);
		yield break;
	}

	//	================================== Cache e preferenze ===================================	//

	public void CacheClean()
	{
		// Deletes every file in the temporary cache and its subfolders; the folders themselves
		// stay.
		string cartella = Application.temporaryCachePath;
		if (Directory.Exists(cartella))
		{
			foreach (string file in Directory.GetFiles(cartella, "*", SearchOption.AllDirectories))
			{
				File.Delete(file);
			}
		}
	}

	// Scrive le impostazioni con le chiavi e i tipi che legge CheckForLoggedinAndSetQuality
	public void WriteDefPrefs()
	{
		// Booleans are saved as strings from ToString, i.e. True or False, except nocache,
		// clearcache, clearall and debugmode, which are ints 1 or 0, so each key must be read back
		// with the same type.
		PlayerPrefs.SetFloat("prefsver", prefsver);
		PlayerPrefs.SetString("avatarlight", avatarlight.ToString());
		PlayerPrefs.SetString("sunshadow", sunshadow.ToString());
		PlayerPrefs.SetString("enhanced", enhanced.ToString());
		PlayerPrefs.SetString("SSAO", SSAO.ToString());
		PlayerPrefs.SetString("FXAA", FXAA.ToString());
		PlayerPrefs.SetString("SMAA", SMAA.ToString());
		PlayerPrefs.SetInt("HWAA", HWAA);
		PlayerPrefs.SetString("movingsky", movingsky.ToString());
		PlayerPrefs.SetString("candela", candela.ToString());
		PlayerPrefs.SetString("FPS", FPS.ToString());
		PlayerPrefs.SetString("aniso", aniso.ToString());
		PlayerPrefs.SetInt("PLN", PLN);
		PlayerPrefs.SetString("fpslimit", fpslimit.ToString());
		PlayerPrefs.SetString("inverthand", inverthand.ToString());
		PlayerPrefs.SetString("navchoiceenabled", navchoiceenabled.ToString());
		PlayerPrefs.SetInt("navmode", navmode);
		PlayerPrefs.SetInt("microtutlevel", microtutlevel);
		PlayerPrefs.SetInt("nocache", nocache ? 1 : 0);
		PlayerPrefs.SetInt("clearcache", clearcache ? 1 : 0);
		PlayerPrefs.SetInt("clearall", clearall ? 1 : 0);
		PlayerPrefs.SetString("showtut", showtut.ToString());
		PlayerPrefs.SetString("tut1viewed", tut1viewed.ToString());
		PlayerPrefs.SetString("tut2viewed", tut2viewed.ToString());
		PlayerPrefs.SetString("tut3viewed", tut3viewed.ToString());
		PlayerPrefs.SetInt("debugmode", debugmode ? 1 : 0);
		PlayerPrefs.SetString("rated", rated.ToString());
		PlayerPrefs.SetInt("joyhaxis", joyhaxis);
		PlayerPrefs.SetInt("joyvaxis", joyvaxis);
		PlayerPrefs.SetString("lang", lang);
		PlayerPrefs.Save();
	}

	// Utente: le chiavi che logout toglie
	public void WriteUserPrefs()
	{
		// loggedin is the string true; userdata is saved as its JSON text, or empty when there is
		// none.
		PlayerPrefs.SetString("loggedin", "true");
		PlayerPrefs.SetString("user", username);
		PlayerPrefs.SetString("pass", password);
		PlayerPrefs.SetString("usertoken", utente);
		PlayerPrefs.SetString("userdata", userdata == null ? string.Empty : userdata.ToString());
		PlayerPrefs.Save();
	}
}
