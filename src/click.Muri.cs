/*
 * Cuts an opening into a wall and builds the wall's box mesh. CreaMuro builds or rebuilds a
 * six-faced box on one mesh: four separate vertices per face, one submesh and one material per
 * face. Optional skews raise the top edge at the +x and -z sides, and the collider type follows
 * from them. CreaFinestra fits an opening rectangle inside the wall and instantiates a fixture
 * model for it. A "WALL" object is replaced by a new "WDWALL" object; any other object keeps
 * itself and only swaps its fixture. Both paths store sizes in centimetres on the `data`
 * component, call CreaWDWall, and expect the fixture to be child index 4.
 */
using UnityEngine;
using System;
using SimpleJSON;
using UnityEngine.EventSystems;


public partial class click : MonoBehaviour
{

	/// <summary>
	/// l, h and s are the extents along x, y and z. fxskew and fzskew are divided by 100 and added
	/// to the top corners. A null wall creates a new object. A passed wall must already carry a
	/// MeshFilter and a MeshRenderer, because both are read without checks.
	/// </summary>
	public GameObject CreaMuro(GameObject wall, float l, float h, float s, mymat[] themat=null, float fxskew = 0, float fzskew = 0) {

		
		// Materials come from the wall's own `data` record if it has one, otherwise from six
		// defaults. Six entries are needed because faces 0 to 5 index this array directly.
		if (themat == null) {
			if (wall && wall.GetComponent<data> ()) {
				themat = wall.GetComponent<data> ().mat;
			} else {
				themat = new mymat[] {new mymat(), new mymat(), new mymat(), new mymat(), new mymat(), new mymat()};
			}
		}

		//rotazione delle coordinate texture
		float rotsin0 = Mathf.Sin (-Mathf.PI * themat [0].texrot / 180f);
		// Each face's texrot (degrees) is negated and turned into a sin/cos pair for rotating its
		// UVs. For example, texrot 90 gives sin -1 and cos 0, so a UV (x, y) becomes (y, -x)
		// before scaling.
		float rotcos0 = Mathf.Cos (-Mathf.PI * themat [0].texrot / 180f);
		float rotsin1 = Mathf.Sin (-Mathf.PI * themat [1].texrot / 180f);
		float rotcos1 = Mathf.Cos (-Mathf.PI * themat [1].texrot / 180f);
		float rotsin2 = Mathf.Sin (-Mathf.PI * themat [2].texrot / 180f);
		float rotcos2 = Mathf.Cos (-Mathf.PI * themat [2].texrot / 180f);
		float rotsin3 = Mathf.Sin (-Mathf.PI * themat [3].texrot / 180f);
		float rotcos3 = Mathf.Cos (-Mathf.PI * themat [3].texrot / 180f);
		float rotsin4 = Mathf.Sin (-Mathf.PI * themat [4].texrot / 180f);
		float rotcos4 = Mathf.Cos (-Mathf.PI * themat [4].texrot / 180f);
		float rotsin5 = Mathf.Sin (-Mathf.PI * themat [5].texrot / 180f);
		float rotcos5 = Mathf.Cos (-Mathf.PI * themat [5].texrot / 180f);

		//"texture repetition"
		Vector2 texs0 = themat [0].texsize / 100f;
		// UVs are later divided by texsize/100, so a texsize of 200 repeats the texture half as
		// often as 100 over the same length.
		Vector2 texs1 = themat [1].texsize / 100f;
		Vector2 texs2 = themat [2].texsize / 100f;
		Vector2 texs3 = themat [3].texsize / 100f;
		Vector2 texs4 = themat [4].texsize / 100f;
		Vector2 texs5 = themat [5].texsize / 100f;

		Mesh quadMesh = null;
		MeshFilter quadMeshFilter = null;
		MeshRenderer quadMeshRenderer = null;
		BoxCollider quadBoxCollider = null;
		MeshCollider quadMeshCollider = null;

        //parametri calcolo bounds
        float xskew = fxskew / 100f, zskew = fzskew / 100f;
        // Unrotated UVs are face lengths times walltile. yd is the front-right corner height (both
        // skews), yu is front-left (zskew), yup is back-right (xskew), and back-left stays h.
        // xskewn and zskewn are the slanted top-edge lengths: with l=4 and xskew=3, xskewn is
        // 5·walltile.
        float xntex = l * walltile, yntex = h * walltile, zntex = s * walltile;
        float yd = (h + xskew + zskew) * walltile, yu = (h + zskew) * walltile, yup = (h + xskew) * walltile;
        float xskewn = Mathf.Sqrt(l * l + xskew * xskew) * walltile, zskewn = Mathf.Sqrt(s * s + zskew * zskew) * walltile;

        //struttura contenitore
        if (wall == null) {
			// A new wall gets a fresh mesh named "WALL" and a collider chosen by skew. It then
			// falls through to the same reload path as an existing wall.
			wall = new GameObject ();
			quadMeshFilter = wall.AddComponent<MeshFilter> ();
			quadMesh = new Mesh ();
			quadMeshFilter.sharedMesh = quadMesh;
			quadMeshFilter.sharedMesh.name = "WALL";
			quadMeshRenderer = wall.AddComponent<MeshRenderer> ();
            if (fxskew == 0f && fzskew == 0f)
            {
                quadBoxCollider = wall.AddComponent<BoxCollider>();
            }
            else {
                quadMeshCollider = wall.AddComponent<MeshCollider>();
            }
        }

        //caricamento struttura contenitore
        quadMeshFilter = wall.GetComponent<MeshFilter>();
        // Editing the sharedMesh changes every object that shares this mesh.
        quadMesh = quadMeshFilter.sharedMesh;
        //OTTIMIZZAZIONE
        quadMeshRenderer = wall.GetComponent<MeshRenderer>();
		quadMeshRenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
		quadMeshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
		quadMeshRenderer.motionVectors = false;
        //Destroy components
        quadBoxCollider = wall.GetComponent<BoxCollider>();
        quadMeshCollider = wall.GetComponent<MeshCollider>();
        // An unskewed wall keeps a BoxCollider fitted to the bounds. A skewed top needs a
        // MeshCollider, so the other collider type is removed at once with DestroyImmediate rather
        // than at frame end.
        if (fxskew == 0f && fzskew == 0f)
        {
            DestroyImmediate(quadMeshCollider);
            if (quadBoxCollider == null)
            {
                quadBoxCollider = wall.AddComponent<BoxCollider>();
            }
        }
        else {
            DestroyImmediate(quadBoxCollider);
            if (quadMeshCollider == null)
            {
                quadMeshCollider = wall.AddComponent<MeshCollider>();
            }
        }
        // Colliders stay disabled while the mesh is rebuilt. They are re-enabled and refitted at
        // the end.
        if (quadBoxCollider) {
            quadBoxCollider.enabled = false;
        }
        if (quadMeshCollider) {
            quadMeshCollider.enabled = false;
        }

        //organizzazione puntamento ai valori della struttura
        Vector3[] vertices = new Vector3[24];
		// One six-index buffer (two triangles) is refilled for each face's submesh.
		int[] triangles = new int[6];
		Vector2[] NTex = new Vector2[24];
		Vector3[] normals = new Vector3[24];

		//assegnazione coordinate assolute per ogni vertice
		//FRONTALE
		vertices [0] = new Vector3 (-l / 2, 0f, -s / 2);
		// The box is centred on x and z with its base at y=0. The front face lies at z=-s/2, so
		// its right top corner takes both skews.
		vertices [1] = new Vector3 (l / 2, 0, -s / 2);
        vertices [2] = new Vector3 (l / 2, h + xskew + zskew, -s / 2);
        vertices [3] = new Vector3 (-l / 2, h + zskew, -s / 2);

        //assegnazione coordinate texture per ogni vertice, fatta col rewind
        NTex[0] = new Vector2 (0f, 0f);
		// Vertex 3 uses yu and vertex 2 uses yd, so the texture follows the raised top instead of
		// stretching.
		NTex [1] = new Vector2 (xntex, 0f);
		NTex [2] = new Vector2 (xntex, yd);
		NTex [3] = new Vector2 (0, yu);

		//rotazione e relativo aggiustamento per dimensione della coordinata texture (originariamente in coordinate uv)
		for (int a=0; a<4; a++) {
			// Each UV is rotated by face 0's angle, then divided per axis by its texsize, in that
			// order.
			NTex [a] = new Vector2 ((NTex [a].x * rotcos0 - NTex [a].y * rotsin0) / texs0.x, (NTex [a].x * rotsin0 + NTex [a].y * rotcos0) / texs0.y);
		}
		//posteriore
		vertices [4] = new Vector3 (l / 2, 0f, s / 2);
		// Back-face corners run from +x to -x, so its UVs read left to right when seen from
		// behind.
		vertices [5] = new Vector3 (-l / 2, 0, s / 2);
        vertices [6] = new Vector3 (-l / 2, h, s / 2);
        vertices [7] = new Vector3 (l / 2, h + xskew, s / 2);
        NTex [4] = new Vector2 (xntex, 0f);
		NTex [5] = new Vector2 (0f, 0f);
		NTex [6] = new Vector2 (0, yntex);
        NTex [7] = new Vector2(xntex, yup);
        for (int a=4; a<8; a++) {
			NTex [a] = new Vector2 ((NTex [a].x * rotcos1 - NTex [a].y * rotsin1) / texs1.x, (NTex [a].x * rotsin1 + NTex [a].y * rotcos1) / texs1.y);
		}
		//laterale sx
		vertices [8] = new Vector3 (-l / 2, 0f, s / 2);
		// The left side at -x carries only zskew, at its front top corner.
		vertices [9] = new Vector3 (-l / 2, 0, -s / 2);
        vertices [10] = new Vector3 (-l / 2, h + zskew, -s / 2);
		vertices [11] = new Vector3 (-l / 2, h, s / 2);
		NTex [8] = new Vector2 (zntex, 0f);
		NTex [9] = new Vector2 (0f, 0f);
		NTex [10] = new Vector2 (0, yu);
		NTex [11] = new Vector2 (zntex, yntex);
		for (int a=8; a<12; a++) {
			NTex [a] = new Vector2 ((NTex [a].x * rotcos2 - NTex [a].y * rotsin2) / texs2.x, (NTex [a].x * rotsin2 + NTex [a].y * rotcos2) / texs2.y);
		}
		//laterale dx
		vertices [12] = new Vector3 (l / 2, 0f, -s / 2);
		// The right side at +x carries xskew on both top corners, plus zskew at the front.
		vertices [13] = new Vector3 (l / 2, 0, s / 2);
        vertices [14] = new Vector3 (l / 2, h + xskew, s / 2);
        vertices [15] = new Vector3 (l / 2, h + xskew + zskew, -s / 2);
		NTex [12] = new Vector2 (0, 0);
		NTex [13] = new Vector2 (zntex, 0f);
		NTex [14] = new Vector2 (zntex, yup);
		NTex [15] = new Vector2 (0, yd);
		for (int a=12; a<16; a++) {
			NTex [a] = new Vector2 ((NTex [a].x * rotcos3 - NTex [a].y * rotsin3) / texs3.x, (NTex [a].x * rotsin3 + NTex [a].y * rotcos3) / texs3.y);
		}
		//inclinato alto
		vertices [16] = new Vector3 (-l / 2, h + zskew, -s / 2);
		// The top face reuses the side faces' top corners. Its UVs use the slanted lengths, so a
		// sloped top keeps its texture scale.
		vertices [17] = new Vector3 (l / 2, h + xskew + zskew, -s / 2);
        vertices [18] = new Vector3 (l / 2, h + xskew, s / 2);
        vertices [19] = new Vector3 (-l / 2, h, s / 2);
        NTex [16] = new Vector2 (0, 0);
		NTex [17] = new Vector2 (xskewn, 0);
		NTex [18] = new Vector2 (xskewn, zskewn);
		NTex [19] = new Vector2 (0, zskewn);
		for (int a=16; a<20; a++) {
			NTex [a] = new Vector2 ((NTex [a].x * rotcos4 - NTex [a].y * rotsin4) / texs4.x, (NTex [a].x * rotsin4 + NTex [a].y * rotcos4) / texs4.y);
		}
		//inclinato basso
		vertices [20] = new Vector3 (-l / 2, 0, -s / 2);
		// The bottom face lies flat at y=0 with the full l by s footprint.
		vertices [21] = new Vector3 (l / 2, 0, -s / 2);
		vertices [22] = new Vector3 (l / 2, 0, s / 2);
		vertices [23] = new Vector3 (-l / 2, 0, s / 2);
		NTex [20] = new Vector2 (0, 0);
		NTex [21] = new Vector2 (xntex, 0);
		NTex [22] = new Vector2 (xntex, zntex);
		NTex [23] = new Vector2 (0, zntex);
		for (int a=20; a<24; a++) {
			NTex [a] = new Vector2 ((NTex [a].x * rotcos5 - NTex [a].y * rotsin5) / texs5.x, (NTex [a].x * rotsin5 + NTex [a].y * rotcos5) / texs5.y);
		}
			
		//applicazione all'effettivo della mesh e dei vertici agendo sulla struttura
		quadMesh.Clear ();
		// Clear runs before new vertices are assigned, so old triangles and UVs no longer index
		// into the new vertex array.
		quadMesh.vertices = vertices;

        //Confronto fra normale della faccia e direzione dello shader (UV)
        normals [0] = Vector3.back;
		// Each face gets one flat normal. This is why corners are duplicated into 24 vertices
		// instead of 8 shared ones.
		normals [1] = Vector3.back;
		normals [2] = Vector3.back;
		normals [3] = Vector3.back;
		normals [4] = Vector3.forward;
		normals [5] = Vector3.forward;
		normals [6] = Vector3.forward;
		normals [7] = Vector3.forward;
		normals [8] = Vector3.left;
		normals [9] = Vector3.left;
		normals [10] = Vector3.left;
		normals [11] = Vector3.left;
		normals [12] = Vector3.right;
		normals [13] = Vector3.right;
		normals [14] = Vector3.right;
		normals [15] = Vector3.right;
		normals [16] = Vector3.up;
		normals [17] = Vector3.up;
		normals [18] = Vector3.up;
		normals [19] = Vector3.up;
		normals [20] = Vector3.down;
		normals [21] = Vector3.down;
		normals [22] = Vector3.down;
		normals [23] = Vector3.down;
		// Submesh index matches face index and themat index: front, back, left, right, top,
		// bottom.
		quadMesh.subMeshCount = 6;
		//front
		triangles [0] = 0;
		// Seen from outside (-z), 0→2→1 runs bottom-left, top-right, bottom-right, which is
		// clockwise. Unity treats clockwise triangles as front-facing, so reversing the order
		// would hide the face.
		triangles [1] = 2;
		triangles [2] = 1;
		triangles [3] = 0;
		triangles [4] = 3;
		triangles [5] = 2;
		quadMesh.SetTriangles (triangles, 0);
		//back
		triangles [0] = 7;
		triangles [1] = 6;
		triangles [2] = 5;
		triangles [3] = 4;
		triangles [4] = 7;
		triangles [5] = 5;
		quadMesh.SetTriangles (triangles, 1);
		//left
		triangles [0] = 8;
		triangles [1] = 11;
		triangles [2] = 10;
		triangles [3] = 10;
		triangles [4] = 9;
		triangles [5] = 8;
		quadMesh.SetTriangles (triangles, 2);
		//right
		triangles [0] = 15;
		triangles [1] = 14;
		triangles [2] = 13;
		triangles [3] = 15;
		triangles [4] = 13;
		triangles [5] = 12;
		quadMesh.SetTriangles (triangles, 3);
		//top
		triangles [0] = 19;
		triangles [1] = 18;
		triangles [2] = 16;
		triangles [3] = 18;
		triangles [4] = 17;
		triangles [5] = 16;
		quadMesh.SetTriangles (triangles, 4);
		//bottom
		triangles [0] = 21;
		triangles [1] = 22;
		triangles [2] = 20;
		triangles [3] = 20;
		triangles [4] = 22;
		triangles [5] = 23;
		quadMesh.SetTriangles (triangles, 5);

		//associazione normali
		quadMesh.normals = normals;

		//SETTAGGIO DEI MATERIALI UTILIZZANDO IL FILE MYMAT
		if (wall && wall.GetComponent<data> ()) {
			data d = wall.GetComponent<data> ();
			for (int a = 0; a < 6; a++) {
				quadMeshRenderer.sharedMaterials [a].mainTexture = FindTexture (d.mat [a].tex_diff);
				quadMeshRenderer.sharedMaterials [a].color = d.mat [a].colore;
				if (d.mat [a].colore.a / 255f == 0f) quadMeshRenderer.sharedMaterials [a].shader = Shader.Find ("Diffuse");
				else {
					quadMeshRenderer.sharedMaterials [a].shader = Shader.Find ("Specular");
					quadMeshRenderer.sharedMaterials [a].SetFloat ("_Shininess", d.mat [a].colore.a / 255f);
				}
			}
		} else {
			// A new wall gets six separate copies of WallMat so each face can be changed alone.
			// Here only the shader is chosen from themat; texture and colour are not set in this
			// branch.
			Material[] matone = new Material[] {
				Instantiate(WallMat),
				Instantiate(WallMat),
				Instantiate(WallMat),
				Instantiate(WallMat),
				Instantiate(WallMat),
				Instantiate(WallMat)
			};
			for (int a = 0; a < 6; a++) {
				if (themat [a].colore.a / 255f == 0f) matone [a].shader = Shader.Find ("Diffuse");
				else {
					matone [a].shader = Shader.Find ("Specular");
					matone [a].SetFloat ("_Shininess", themat [a].colore.a / 255f);
				}
			}
			matone [0].name = "FRONTE";
			matone [1].name = "RETRO";
			matone [2].name = "SX";
			matone [3].name = "DX";
			matone [4].name = "TOP";
			matone [5].name = "BOT";
			quadMeshRenderer.sharedMaterials = matone;
		}

		//applicazione effettiva delle texture uv modificate
		quadMesh.uv = NTex;

		// Bounds are recomputed only after all vertices are in, because the box collider below
		// copies them. Tangents come after UVs and normals are set.
		quadMesh.RecalculateBounds();
		CalculateMeshTangents(quadMesh);
		quadMeshFilter.sharedMesh = quadMesh;
		
		// The box collider takes the mesh bounds. The mesh collider is handed the rebuilt mesh so
		// it matches a skewed top.
		if (quadBoxCollider) {
			quadBoxCollider.enabled = true;
			quadBoxCollider.size = quadMesh.bounds.size;
			quadBoxCollider.center = quadMesh.bounds.center;
		}
		if (quadMeshCollider) {
			quadMeshCollider.enabled = true;
			quadMeshCollider.sharedMesh = quadMeshFilter.sharedMesh;
		}
						
		wall.layer = 10;
		return wall;
	}

	/// <summary>
	/// `old` must have a `data` component. Sizes, dim, fleft and fbottom are in centimetres and are
	/// used in metres here. dim.x and dim.y are the opening's width and height. updateinfisso
	/// matters only when the wall is already a window wall.
	/// </summary>
	public GameObject CreaFinestra(GameObject old, string model, float lungo, float alto, float spesso, Vector3 dim, float fleft, float fbottom, bool updateinfisso, mymat[] themat=null) {
		GameObject finc, obj;
		float xsize, ysize, zsize, yfinsize, xfinsize, finsx, finbasso;	// in metri
		data d = old.GetComponent<data> ();
		if(themat==null) themat = d.mat;
		// Only the left offset is clamped at zero; fbottom is used as given.
		if (fleft < 0) {
			fleft = 0;
		}
		xsize = lungo / 100f;
		ysize = alto / 100f;
		zsize = spesso / 100f;
		yfinsize = dim.y / 100f;
		xfinsize = dim.x / 100f;
		finsx = fleft / 100f;
		finbasso = fbottom / 100f;
		//assunto uguale per ora
		if (yfinsize > ysize) {
			yfinsize = ysize - finbasso;
			finbasso = ysize - yfinsize;
		}
		if (xfinsize > xsize) {
			xfinsize = xsize - finsx;
			finsx = xsize - xfinsize;
		}
		// An opening that still overruns the wall keeps its size and slides its offset back. For
		// example, wall 3 m, width 1 m and offset 2.5 m give an offset of 2 m.
		if (yfinsize + finbasso > ysize) {
			finbasso = ysize - yfinsize;
			yfinsize = ysize - finbasso;
		}
		if (finsx + xfinsize > xsize) {
			finsx = xsize - xfinsize;
			xfinsize = xsize - finsx;

		}
		// A plain "WALL" is replaced by a new "WDWALL" object that inherits its name, tag,
		// position, id, lock state and materials. Any other type is treated as an existing window
		// wall and updated in place.
		if (d.tipo == "WALL") {
			finc = new GameObject ();
			finc.name = old.name;
			finc.tag = old.tag;
			finc.transform.position = old.transform.position;
			finc.transform.eulerAngles = d.rotazione;
			finc.transform.localScale = Vector3.one;
			data dnew = finc.AddComponent<data> ();
			dnew.tipo = "WDWALL";
			dnew.id = d.id;
			// The new record stores the clamped sizes converted back to centimetres.
			dnew.xsize = xsize * 100;
			dnew.ysize = ysize * 100;
			dnew.zsize = zsize * 100;
			dnew.posizione = d.posizione;
			dnew.rotazione = finc.transform.eulerAngles;
			dnew.bloccato = d.bloccato;
			dnew.yfinsize = yfinsize * 100;
			dnew.xfinsize = xfinsize * 100;
			dnew.finsx = finsx * 100;
			dnew.finbasso = finbasso * 100;
			dnew.finrot = d.finrot;
			dnew.finscale = d.finscale;
			dnew.wdmodel = model;
			dnew.mat = d.mat;
			//INSERIMENTO MESH
			MeshFilter meshfilter = finc.AddComponent<MeshFilter> ();
			meshfilter.mesh = old.GetComponent<MeshFilter> ().mesh;
			MeshRenderer meshrenderer = finc.AddComponent<MeshRenderer> ();
			meshrenderer.enabled = true;
			//INSERIMENTO COLLIDERS
			GameObject col1, col2, col3, col4;
			// Four child collider objects on layer 10 become children 0 to 3 before CreaWDWall
			// runs. They are not sized in this method.
			col1 = new GameObject ();
			col2 = new GameObject ();
			col3 = new GameObject ();
			col4 = new GameObject ();
			col1.transform.parent = finc.transform;
			col2.transform.parent = finc.transform;
			col3.transform.parent = finc.transform;
			col4.transform.parent = finc.transform;
			col1.name = "0Coll1";
			col2.name = "0Coll2";
			col3.name = "0Coll3";
			col4.name = "0Coll4";
			col1.tag = "COLLIDER";
			col2.tag = "COLLIDER";
			col3.tag = "COLLIDER";
			col4.tag = "COLLIDER";
			col1.layer = 10;
			col2.layer = 10;
			col3.layer = 10;
			col4.layer = 10;
			col1.AddComponent<BoxCollider> ();
			col2.AddComponent<BoxCollider> ();
			col3.AddComponent<BoxCollider> ();
			col4.AddComponent<BoxCollider> ();
			//CREAZIONE RETRO
			finc = CreaWDWall (finc, themat);
			//INSERIMENTO OGGETTO INFISSO
			if (ParsePrwName (model) != "open_resize") {
				obj = Instantiate(findinlibrary(model));
				obj.SetActive (true);
				obj.AddComponent<BoxCollider> ();
				Bounds b = CalcWDBounds (obj);
				obj.GetComponent<BoxCollider> ().center = b.center;
				obj.GetComponent<BoxCollider> ().size = b.size;
			} else {
				obj = Instantiate(Resources.Load<GameObject> ("open_resize"));
				obj.AddComponent<BoxCollider> ();
				obj.GetComponent<BoxCollider> ().center = new Vector3(0,0.5f,0);
				obj.GetComponent<BoxCollider> ().size = new Vector3(1,1,dnew.zsize/100);

			}
			obj.tag = "INFISSO";
			obj.name = model;
			// Layer 13 is set on the fixture and its direct children only.
			obj.transform.rotation = finc.transform.localRotation;
			obj.layer = 13;
			for (int z=0; z<obj.transform.childCount; z++) {
				obj.transform.GetChild (z).gameObject.layer = 13;
			}
			//DIMENSIONAMENTO INFISSO
			if (ParsePrwName (model).Contains ("resize")) {
				obj.transform.localScale = new Vector3 (xfinsize, yfinsize, 1);
			}
			obj.transform.parent = finc.transform;
			// x puts the fixture's centre at the opening's centre. For example, wall 3 m, offset
			// 0.5 m and width 1 m give -1.5+0.5+0.5 = -0.5. y is the sill height.
			obj.transform.localPosition = new Vector3 (-xsize / 2 + finsx + xfinsize / 2, finbasso, 0);
			// Child 4 is read as the fixture, coming after the four collider children.
			dnew.finrot = finc.transform.GetChild(4).gameObject.transform.localEulerAngles;
			dnew.finscale = finc.transform.GetChild(4).gameObject.transform.localScale;
			//ANIMAZIONE
			JSONNode noder = JSON.Parse (GiveMeModelJson(model)["animation"].Value);
			if (noder != null && noder ["anim"].Count != 0) {
				for (int i = 0; i < noder ["anim"].Count; i++) {
					for (int j = 0; j < obj.transform.childCount; j++) {
						if (obj.transform.GetChild (j).name == noder ["anim"] [i] ["obj"].Value) {
							Animator animal = obj.transform.GetChild (j).gameObject.AddComponent<Animator> ();
							animal.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController> (
								"animations/" + noder ["anim"] [i] ["animator"].Value
							);
							obj.transform.GetChild (j).gameObject.AddComponent<EventTrigger> ();
							obj.transform.GetChild (j).gameObject.AddComponent<listener> ();
						}
					}
				}
			}
			// The source wall is destroyed at once, and the caller must use the returned object
			// instead.
			DestroyImmediate (old);
			return finc;
		} else {
			//INSERIMENTO OGGETTO INFISSO
			if (ParsePrwName (model) != "open_resize") {
				obj = Instantiate(findinlibrary(model));
				obj.SetActive (true);
				obj.AddComponent<BoxCollider> ();
				Bounds b = CalcWDBounds (obj);
				obj.GetComponent<BoxCollider> ().center = b.center;
				obj.GetComponent<BoxCollider> ().size = b.size;
			} else {
				obj = Instantiate(Resources.Load<GameObject> ("open_resize"));
				obj.AddComponent<BoxCollider> ();
				obj.GetComponent<BoxCollider> ().center = new Vector3(0,0.5f,0);
				obj.GetComponent<BoxCollider> ().size = new Vector3(1,1,zsize);

			}
			obj.tag = "INFISSO";
			obj.name = model;
			// currinfiss is updated only on this path, and only when updateinfisso is set.
			if (updateinfisso) {
				currinfiss = obj;
			}
			obj.transform.rotation = old.transform.localRotation;
			// Children above index 4 are removed from the end backwards, so the indices still to
			// visit do not shift.
			for (int a = old.transform.childCount - 1; a > 4; a--) {
				DestroyImmediate (old.transform.GetChild (a).gameObject);
			}
			obj.layer = 13;
			for (int z=0; z<obj.transform.childCount; z++) {
				obj.transform.GetChild (z).gameObject.layer = 13;
			}
			//DIMENSIONAMENTO INFISSO
			if (ParsePrwName (model).Contains ("resize")) {
				obj.transform.localScale = new Vector3 (xfinsize, yfinsize, 1);
			} else {
				// Non-resizable fixtures copy the x-scale sign of the fixture they replace, for
				// example -1 for a mirrored one. The collider's x size gets the same sign.
				float sign = Mathf.Sign(old.transform.GetChild (4).gameObject.transform.localScale.x);
				obj.transform.localScale = new Vector3 (obj.transform.localScale.x*sign, obj.transform.localScale.y, obj.transform.localScale.z);
				Vector3 sizebox = obj.GetComponent<BoxCollider>().size;
				obj.GetComponent<BoxCollider> ().size = new Vector3 (sizebox.x*sign, sizebox.y, sizebox.z);
			}
			// The new fixture is appended after the old one at index 4. It takes the old fixture's
			// rotation before that fixture is destroyed.
			obj.transform.parent = old.transform;
			obj.transform.localPosition = new Vector3 (-xsize / 2 + finsx + xfinsize / 2, finbasso, 0);
			obj.transform.localEulerAngles = old.transform.GetChild(4).gameObject.transform.localEulerAngles;
			//ANIMAZIONE
			JSONNode noder = JSON.Parse (GiveMeModelJson(model)["animation"].Value);
			if (noder != null && noder ["anim"].Count != 0) {
				for (int i = 0; i < noder ["anim"].Count; i++) {
					for (int j = 0; j < obj.transform.childCount; j++) {
						if (obj.transform.GetChild (j).name == noder ["anim"] [i] ["obj"].Value) {
							Animator animal = obj.transform.GetChild (j).gameObject.AddComponent<Animator> ();
							animal.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController> (
								"animations/" + noder ["anim"] [i] ["animator"].Value
							);
							obj.transform.GetChild (j).gameObject.AddComponent<EventTrigger> ();
							obj.transform.GetChild (j).gameObject.AddComponent<listener> ();
						}
					}
				}
			}
			// Destroying the old fixture moves the new one down to index 4, which keeps the layout
			// that later calls read.
			DestroyImmediate (old.transform.GetChild (4).gameObject);
			// The record is rewritten in centimetres, including the fixture's final rotation and
			// scale.
			d.wdmodel = model;
			d.yfinsize = yfinsize * 100;
			d.xfinsize = xfinsize * 100;
			d.finsx = finsx * 100;
			d.finbasso = finbasso * 100;
			d.finrot = obj.transform.localEulerAngles;
			d.finscale = obj.transform.localScale;
			//CAMBIAMENTO MUNITA
			d.xsize = xsize * 100;
			d.ysize = ysize * 100;
			d.zsize = zsize * 100;
			MeshRenderer finmeshrender = old.GetComponent<MeshRenderer> ();
			finmeshrender.enabled = true;
			// The wall is rebuilt on the same object with the updated record. CreaWDWall's return
			// value is unused here, and `old` is returned.
			CreaWDWall (old, themat);
			return old;
		}
	}
}
