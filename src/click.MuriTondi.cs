/*
 * Builds box-shaped wall meshes, one submesh and material per face, and can bend them into arcs.
 * It also computes tangents, loads a saved project text into savebuf and preloads the textures and
 * models that text names. It looks up textures and their catalog settings (size, rotation,
 * reflect) by id. Subdivide sets a fixed vertex layout that Raggia edits in place, so the two must
 * agree on the segment count q. PreLoadTexJSON and PreLoadModJSON both parse savebuf, so they only
 * see data once WaitForRequestLoad (or other code) has filled it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using Vectrosity;



public partial class click :  MonoBehaviour {

	#region funzionimuri
	/// <summary>
	/// Rebuilds the object's mesh as a wall l long, h high and ws thick, split into q slices along
	/// x so that Raggia can later bend it. themat must hold six entries in face order: front, back,
	/// left end, right end, top, bottom. These are the submesh indices 0,1,2,3,4,5 and the material
	/// names set below.
	/// </summary>
	public void Subdivide(GameObject oggetto, float raggiatura,float l, float h, float ws, mymat[] themat){
		// More bending and more length give more slices. Example: raggiatura 0 and l 2 give
		// round(1*5 + 1) = 6. Raggia repeats this formula to find the same vertex indices.
		int q = Mathf.RoundToInt((Mathf.Abs(raggiatura) + 1) * 5 + (l) / 2);
		// Each face's texture rotation in degrees becomes a sine and cosine of its negative in
		// radians, used to rotate that face's UVs below.
		float sinA = Mathf.Sin (-Mathf.PI * themat [0].texrot / 180f);
		float cosA = Mathf.Cos (-Mathf.PI * themat [0].texrot / 180f);
		float sinB = Mathf.Sin (-Mathf.PI * themat [1].texrot / 180f);
		float cosB = Mathf.Cos (-Mathf.PI * themat [1].texrot / 180f);
		float sinC = Mathf.Sin (-Mathf.PI * themat [2].texrot / 180f);
		float cosC = Mathf.Cos (-Mathf.PI * themat [2].texrot / 180f);
		float sinD = Mathf.Sin (-Mathf.PI * themat [3].texrot / 180f);
		float cosD = Mathf.Cos (-Mathf.PI * themat [3].texrot / 180f);
		float sinE = Mathf.Sin (-Mathf.PI * themat [4].texrot / 180f);
		float cosE = Mathf.Cos (-Mathf.PI * themat [4].texrot / 180f);
		float sinF = Mathf.Sin (-Mathf.PI * themat [5].texrot / 180f);
		float cosF = Mathf.Cos (-Mathf.PI * themat [5].texrot / 180f);
		// Texture sizes are divided by 100, so a size of 100 by 100 gives a scale of 1 and repeats
		// the texture once per walltile-scaled unit.
		Vector2 tsize1 = themat [0].texsize / 100;
		Vector2 tsize2 = themat [1].texsize / 100;
		Vector2 tsize3 = themat [2].texsize / 100;
		Vector2 tsize4 = themat [3].texsize / 100;
		Vector2 tsize5 = themat [4].texsize / 100;
		Vector2 tsize6 = themat [5].texsize / 100;

		MeshFilter filter = oggetto.GetComponent<MeshFilter>();
		MeshRenderer rende = oggetto.GetComponent<MeshRenderer>();
		MeshCollider col = oggetto.GetComponent<MeshCollider>();

		Mesh mesh = filter.mesh;

		// Clearing first drops the old triangles, so the new vertex array can have a different
		// length.
		mesh.Clear (); 
		mesh.subMeshCount = 6;

		// Lengths scaled by walltile, used only for UVs, so texture tiling follows real size
		// rather than vertex positions.
		float lu = (l) * walltile;
		float hu = h * walltile;
		float wu = ws * walltile;


		#region mesh e materiali
		// (q-1)*8+24 equals 8q+16: eight end-cap corners plus four strips of q+1 vertex pairs. For
		// q 6 that is 64 vertices.
		Vector3[] vertices = new Vector3[(q-1)*8+24];
		Vector2[] uvv = new Vector2[vertices.Length];


		// Corners 0 to 3 lie on the x=0 end and 4 to 7 on the x=l end; even indices are at z=0 and
		// odd ones at z=ws.
		vertices [0] = new Vector3 (0, 0, 0);
		vertices [1] = new Vector3 (0, 0, ws);
		vertices [2] = new Vector3 (0, h, 0); 
		vertices [3] = new Vector3 (0, h, ws); 
		vertices [4] = new Vector3 (l, 0, 0);
		vertices [5] = new Vector3 (l, 0, ws);
		vertices [6] = new Vector3 (l, h, 0);
		vertices [7] = new Vector3 (l, h, ws);


		uvv [0] = new Vector2 (0f, 0f);
		uvv [1] = new Vector2 (1f*wu, 0f);
		uvv [2] = new Vector2 (0f, 1f*hu);
		uvv [3] = new Vector2 (1f*wu, 1f*hu);
		uvv [4] = new Vector2 (0f, 0f);
		uvv [5] = new Vector2 (1f*wu, 0f);
		uvv [6] = new Vector2 (0f, 1f*hu);
		uvv [7] = new Vector2 (1f*wu, 1f*hu);


		// Each UV is rotated by the face's angle and then divided by its scaled texture size. The
		// left end uses entry 2 and the right end entry 3.
		for (int i = 0; i < 4; i++) {
			uvv [i] = new Vector2 ((uvv [i].x * cosC - uvv [i].y * sinC)/tsize3.x, (uvv [i].x * sinC + uvv [i].y * cosC)/tsize3.y);
		}
		for (int i = 4; i < 8; i++) {
			uvv [i] = new Vector2 ((uvv [i].x * cosD - uvv [i].y * sinD)/tsize4.x, (uvv [i].x * sinD + uvv [i].y * cosD)/tsize4.y);
		}




		// i steps through even values 0..2q, so slice k = i/2 runs 0..q. The four strips start at
		// 8, 2q+10, 4q+12 and 6q+14: bottom edge, top edge, top-face copy and bottom-face copy.
		// Each pair holds the z=0 vertex then the z=ws vertex. The copies repeat positions so the
		// top and bottom faces get their own UVs.
		for (int i = 0; i <= q*2; i+=2){
			vertices[i+8] = new Vector3(((l)/q)*i/2, 0, 0);
			vertices[i+10+q*2] = new Vector3(((l)/q)*i/2, h, 0);
			vertices[i+9] = new Vector3(((l)/q)*i/2, 0, ws);
			vertices[i+11+q*2] = new Vector3(((l)/q)*i/2, h, ws);
			vertices[i+12+q*4] = new Vector3(((l)/q)*i/2, h, 0);
			vertices[i+13+q*4] = new Vector3(((l)/q)*i/2, h, ws);
			vertices[i+14+q*6] = new Vector3(((l)/q)*i/2, 0, 0);
			vertices[i+15+q*6] = new Vector3(((l)/q)*i/2, 0, ws);



			// U runs along the length (k/q of lu). V is the height hu for the side strips and the
			// thickness wu for the top strip's z=ws side.
			uvv[i+8] = new Vector2((1/(float)q*i/2)*lu, 0);
			uvv[i+10+q*2] = new Vector2((1/(float)q*i/2)*lu, 1f*hu);
			uvv[i+9] = new Vector2((1/(float)q*i/2)*lu, 0);
			uvv[i+11+q*2] = new Vector2((1/(float)q*i/2)*lu, 1f*hu);
			uvv[i+12+q*4] = new Vector2((1/(float)q*i/2)*lu, 0);
			uvv[i+13+q*4] = new Vector2((1/(float)q*i/2)*lu, 1f*wu);
			uvv[i+14+q*6] = new Vector2((1/(float)q*i/2)*lu, 0);
			uvv[i+15+q*6] = new Vector2((1/(float)q*i/2)*lu, 1f*wu);

			// Even strip entries (z=0) use the front rotation and size, and odd ones (z=ws) the
			// back ones. The copy strips use the top and bottom settings.
			uvv[i+8] = new Vector2((uvv[i+8].x * cosA - uvv[i+8].y * sinA)/tsize1.x, (uvv[i+8].x * sinA + uvv[i+8].y * cosA)/tsize1.y);
			uvv[i+10+q*2] = new Vector2((uvv[i+10+q*2].x * cosA - uvv[i+10+q*2].y * sinA)/tsize1.x, (uvv[i+10+q*2].x * sinA + uvv[i+10+q*2].y * cosA)/tsize1.y);
			uvv[i+9] = new Vector2((uvv[i+9].x * cosB - uvv[i+9].y * sinB)/tsize2.x, (uvv[i+9].x * sinB + uvv[i+9].y * cosB)/tsize2.y);
			uvv[i+11+q*2] = new Vector2((uvv[i+11+q*2].x * cosB - uvv[i+11+q*2].y * sinB)/tsize2.x, (uvv[i+11+q*2].x * sinB + uvv[i+11+q*2].y * cosB)/tsize2.y);
			uvv[i+12+q*4] = new Vector2((uvv[i+12+q*4].x * cosE - uvv[i+12+q*4].y * sinE)/tsize5.x, (uvv[i+12+q*4].x * sinE + uvv[i+12+q*4].y * cosE)/tsize5.y);
			uvv[i+13+q*4] = new Vector2((uvv[i+13+q*4].x * cosE - uvv[i+13+q*4].y * sinE)/tsize5.x, (uvv[i+13+q*4].x * sinE + uvv[i+13+q*4].y * cosE)/tsize5.y);
			uvv[i+14+q*6] = new Vector2((uvv[i+14+q*6].x * cosF - uvv[i+14+q*6].y * sinF)/tsize6.x, (uvv[i+14+q*6].x * sinF + uvv[i+14+q*6].y * cosF)/tsize6.y);
			uvv[i+15+q*6] = new Vector2((uvv[i+15+q*6].x * cosF - uvv[i+15+q*6].y * sinF)/tsize6.x, (uvv[i+15+q*6].x * sinF + uvv[i+15+q*6].y * cosF)/tsize6.y);
		}

		mesh.vertices = vertices;
		mesh.uv = uvv;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		// Left end cap (submesh 2) from corners 0 to 3, two triangles.
		int[] tri = new int[6]; 

		tri[0] = 0;
		tri[1] = 1;
		tri[2] = 2;
		tri[3] = 3;
		tri[4] = 2;
		tri[5] = 1;

		// assign triangles to the submesh
		mesh.SetTriangles(tri, 2);

		// Right end cap (submesh 3) from corners 4 to 7.
		tri = new int[6]; 

		tri[0] = 6;
		tri[1] = 5;
		tri[2] = 4;
		tri[3] = 5;
		tri[4] = 6;
		tri[5] = 7;

		// assign triangles to the submesh
		mesh.SetTriangles(tri, 3);

		// Each slice adds two triangles (six indices), so 6q fills the array exactly. The same
		// array is reused for the next three faces, and each loop overwrites every entry. Front
		// face (submesh 0) joins even bottom vertices to even top vertices of the next slice.
		tri = new int[q*2*3];
		for (int i = 0; i < q *2; i = i + 2) {
			tri [i * 3] = i + q*2+10;
			tri [i * 3 + 1] = i + 10;
			tri [i * 3 + 2] = i + 8;
			tri [i * 3 + 3] = i + 10;
			tri [i * 3 + 4] = i + q*2+10;
			tri [i * 3 + 5] = i + q*2+12;
		}
		mesh.SetTriangles(tri,0);


		// Back face (submesh 1) uses the odd, z=ws vertices of the same two strips.
		for (int i = 0; i < q *2; i = i + 2) {
			tri [i * 3] = i + q*2+13;
			tri [i * 3 + 1] = i + q*2+11;
			tri [i * 3 + 2] = i + 9;
			tri [i * 3 + 3] = i + 9;
			tri [i * 3 + 4] = i + 11;
			tri [i * 3 + 5] = i + q*2+13;
		}
		mesh.SetTriangles(tri,1);

		// Top face (submesh 4) spans the z=0 and z=ws vertices of the top copy strip.
		for (int i = 0; i < q *2; i = i + 2) {
			tri [i * 3] = i + q*4+12;
			tri [i * 3 + 1] = i + q*4+13;
			tri [i * 3 + 2] = i + q*4+14;
			tri [i * 3 + 3] = i + q*4+15;
			tri [i * 3 + 4] = i + q*4+14;
			tri [i * 3 + 5] = i + q*4+13;
		}

		mesh.SetTriangles(tri,4);

		// Bottom face (submesh 5) from the bottom copy strip.
		for (int i = 0; i < q *2; i = i + 2) {
			tri [i * 3] = i + q*6+14;
			tri [i * 3 + 1] = i + q*6+17;
			tri [i * 3 + 2] = i + q*6+15;
			tri [i * 3 + 3] = i + q*6+14;
			tri [i * 3 + 4] = i + q*6+16;
			tri [i * 3 + 5] = i + q*6+17;
		}
		mesh.SetTriangles(tri,5);

		mesh.RecalculateBounds();


		// Tangents are built from the final triangles, UVs and normals, for normal-mapped shading.
		CalculateMeshTangents(mesh);

		// The collider is switched off while its mesh is replaced, then switched back on.
		col.enabled = false;
		col.sharedMesh = mesh;
		col.enabled = true;


		Material[] matarr = new Material[6];


		// Each face gets its own instance of WallMat, so changing one face's colour or texture
		// leaves the others alone.
		for (int i = 0; i < 6; i++) {
			matarr [i] = Instantiate (WallMat);
			matarr [i].color = themat [i].colore;
			matarr [i].mainTexture = FindTexture (themat [i].tex_diff);
			// Zero alpha selects the plain diffuse shader. Any other alpha selects specular, with
			// shininess equal to the alpha divided by 255.
			if (themat [i].colore.a / 255f == 0f) {
				matarr [i].shader = Shader.Find ("Diffuse");
			} else {
				matarr [i].shader = Shader.Find ("Specular");
				matarr [i].SetFloat ("_Shininess", themat [i].colore.a / 255f);
			}
		}

		matarr [0].name = "FRONT";
		matarr [1].name = "BACK";
		matarr [2].name = "SX";
		matarr [3].name = "DX";
		matarr [4].name = "TOP";
		matarr [5].name = "BOT";

		// The renderer's previous materials are destroyed before the new six are assigned, so
		// repeated rebuilds do not leave them behind.
		foreach (Material vecchio in rende.sharedMaterials) {Destroy (vecchio);}
		rende.materials = matarr;
		rende.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
		rende.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
		rende.motionVectors = false;

		#endregion
	}



	/// <summary>
	/// Bends a wall built by Subdivide around the y axis by raggiatura radians, moving only x and
	/// z; y is kept. A value of 0 leaves the vertices as they are, but normals, tangents and the
	/// collider are still refreshed.
	/// </summary>
	public void Raggia(GameObject oggetto, float raggiatura){

		MeshFilter filter = oggetto.GetComponent<MeshFilter>();
		MeshCollider col = oggetto.GetComponent<MeshCollider>();



		// Length and thickness come from the current bounds. q matches Subdivide's count only when
		// the x size equals the length the wall was built with.
		float l = filter.mesh.bounds.size.x;
		float s = filter.mesh.bounds.size.z;

		Vector3[] vertices = filter.mesh.vertices;
		col.enabled = false;

		// Same formula as Subdivide, so the strip offsets below address the same vertices.
		int q = Mathf.RoundToInt((Mathf.Abs(raggiatura) + 1) * 5 + (l) / 2);


		if (raggiatura != 0) {

			 // Inner-edge radius, chosen so the arc keeps length l: radius times angle equals l.
			 // Example: l 2 and raggiatura 1 give radius 2. A negative raggiatura gives a negative
			 // radius and bends the other way.
			 float alpha = l / raggiatura; 

			// When meshtocoll is set, every child object is destroyed immediately and the flag is
			// cleared. This happens only on a non-zero bend.
			if (meshtocoll == true) {
				for (int c = oggetto.transform.childCount - 1; c >= 0; c--) {
					DestroyImmediate(oggetto.transform.GetChild(c).gameObject);
				}
				meshtocoll = false;
			}




			// Slice k sits at angle pi/2 - k*raggiatura/q, with the inner edge at radius alpha and
			// the outer edge at s+alpha, shifted by -alpha in z. At k 0 this gives (0,0) and
			// (0,s), matching the straight wall's start. Example: radius 2, angle 1 and k=q put
			// the inner point at x 1.683, z -0.919.
			for (int i = 0; i <= q*2; i = i +2) {
				vertices [i+8].x = alpha * Mathf.Cos (Mathf.PI / 2 - (raggiatura / q) * (i/2));
				vertices [i+8].z = alpha * Mathf.Sin (Mathf.PI / 2 - (raggiatura / q) * (i/2)) - alpha;
				vertices [i+9].x = (s + alpha) * Mathf.Cos (Mathf.PI / 2 - (raggiatura / q) * (i/2));
				vertices [i+9].z = (s + alpha) * Mathf.Sin (Mathf.PI / 2 - (raggiatura / q) * (i/2)) - alpha;
				//facciata2
				vertices [i+10+q*2].x = alpha * Mathf.Cos (Mathf.PI / 2 - (raggiatura / q) * (i/2));
				vertices [i+10+q*2].z = alpha * Mathf.Sin (Mathf.PI / 2 - (raggiatura / q) * (i/2)) - alpha;

				vertices [i+11+q*2].x = (s + alpha) * Mathf.Cos (Mathf.PI / 2 - (raggiatura / q) * (i/2));
				vertices [i+11+q*2].z = (s + alpha) * Mathf.Sin (Mathf.PI / 2 - (raggiatura / q) * (i/2)) - alpha;
				//facciate long
				vertices [i+12+q*4].x = alpha * Mathf.Cos (Mathf.PI / 2 - (raggiatura / q) * (i/2));
				vertices [i+12+q*4].z = alpha * Mathf.Sin (Mathf.PI / 2 - (raggiatura / q) * (i/2)) - alpha;

				vertices [i+13+q*4].x = (s + alpha) * Mathf.Cos (Mathf.PI / 2 - (raggiatura / q) * (i/2));
				vertices [i+13+q*4].z = (s + alpha) * Mathf.Sin (Mathf.PI / 2 - (raggiatura / q) * (i/2)) - alpha;
				//facciate2 long
				vertices [i+14+q*6].x = vertices [i+12+q*4].x;
				vertices [i+14+q*6].z = vertices [i+12+q*4].z;

				vertices [i+15+q*6].x = vertices [i+13+q*4].x;
				vertices [i+15+q*6].z = vertices [i+13+q*4].z;
			}

			// The far end cap is moved to the last slice's angle, pi/2 - raggiatura. Corners 0 to
			// 3 stay at the start, which the bend does not move.
			vertices [4].x = alpha * Mathf.Cos (Mathf.PI / 2 - raggiatura);
			vertices [4].z = alpha * Mathf.Sin (Mathf.PI / 2 - raggiatura) - alpha;

			vertices [5].x = (s + alpha) * Mathf.Cos (Mathf.PI / 2 - raggiatura);
			vertices [5].z = (s + alpha) * Mathf.Sin (Mathf.PI / 2 - raggiatura) - alpha;

			vertices [6].x = alpha * Mathf.Cos (Mathf.PI / 2 - raggiatura);
			vertices [6].z = alpha * Mathf.Sin (Mathf.PI / 2 - raggiatura) - alpha;

			vertices [7].x = (s + alpha) * Mathf.Cos (Mathf.PI / 2 - raggiatura);
			vertices [7].z = (s + alpha) * Mathf.Sin (Mathf.PI / 2 - raggiatura) - alpha;
		}
		// The edited vertices are written back, then normals, bounds and tangents are rebuilt for
		// the new shape.
		filter.mesh.vertices = vertices;
		filter.mesh.RecalculateNormals();
		filter.mesh.RecalculateBounds();

		CalculateMeshTangents(filter.mesh);

		col.sharedMesh = filter.mesh;
		col.sharedMesh.RecalculateBounds();
		col.enabled = true;
	}

	/// <summary>
	/// Maps the ids "84" and "85" to fixed names; any other string comes back unchanged.
	/// </summary>
	public string ParsePrwName(string oggetto){

		if (oggetto == "84") {
			return "win_resize";
		} else if (oggetto == "85") {
			return "open_resize";
		} else {
			return oggetto;
		}
	}

	/// <summary>
	/// Computes per-vertex tangents from the mesh's triangles, UVs and normals. Each triangle's
	/// UV-space directions are added to its three vertices, then each vertex's sum is made
	/// perpendicular to its normal.
	/// </summary>
	public void CalculateMeshTangents(Mesh mesh){
		int[] triangles = mesh.triangles;
		Vector3[] vertices = mesh.vertices;
		Vector2[] uv = mesh.uv;
		// Without UVs a zero array is used. Every UV determinant is then 0, so every triangle adds
		// zero direction.
		if(uv.Length == 0){
			uv = new Vector2[vertices.Length];
		}
		Vector3[] normals = mesh.normals;

		int triangleCount = triangles.Length;
		int vertexCount = vertices.Length;

		Vector3[] tan1 = new Vector3[vertexCount];
		Vector3[] tan2 = new Vector3[vertexCount];

		Vector4[] tangents = new Vector4[vertexCount];

		// The loop steps three indices at a time, one triangle each, across the triangles of every
		// submesh.
		for (long a = 0; a < triangleCount; a += 3){
			long i1 = triangles[a+0];
			long i2 = triangles[a+1];
			long i3 = triangles[a+2];

			Vector3 v1 = vertices[i1];
			Vector3 v2 = vertices[i2];
			Vector3 v3 = vertices[i3];

			Vector2 w1 = uv[i1];
			Vector2 w2 = uv[i2];
			Vector2 w3 = uv[i3];

			float x1 = v2.x - v1.x;
			float x2 = v3.x - v1.x;
			float y1 = v2.y - v1.y;
			float y2 = v3.y - v1.y;
			float z1 = v2.z - v1.z;
			float z2 = v3.z - v1.z;

			float s1 = w2.x - w1.x;
			float s2 = w3.x - w1.x;
			float t1 = w2.y - w1.y;
			float t2 = w3.y - w1.y;

			float div = s1 * t2 - s2 * t1;
			// A triangle whose UVs are degenerate (determinant 0) gets factor 0, so it adds
			// nothing instead of dividing by zero.
			float r = div == 0.0f ? 0.0f : 1.0f / div;

			Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
			Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);

			tan1[i1] += sdir;
			tan1[i2] += sdir;
			tan1[i3] += sdir;

			tan2[i1] += tdir;
			tan2[i2] += tdir;
			tan2[i3] += tdir;

		}

		// w is set to -1 or 1 depending on whether the normal-tangent cross product points along
		// or against the summed bitangent, which marks mirrored UVs.
		for (long a = 0; a < vertexCount; ++a){
			Vector3 n = normals[a];
			Vector3 t = tan1[a];

			// Gram-Schmidt orthogonalize
			Vector3.OrthoNormalize(ref n, ref t);
			tangents[a].x = t.x;
			tangents[a].y = t.y;
			tangents[a].z = t.z;

			// Calculate handedness
			tangents[a].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0f) ? -1.0f : 1.0f;
		}

		mesh.tangents = tangents;
	}
	#endregion

	#region pre_LOAD_JSON
	/// <summary>
	/// Coroutine that waits for the web request and stores its text in savebuf. If the text is
	/// anything other than "{}" it runs CaricaJSON and waits for it. It marks the load as done and
	/// shows the microtutorial while microtutlevel is below 3.
	/// </summary>
	public IEnumerator WaitForRequestLoad(WWW www){
		

		logmessage = Loc["39"];

		yield return www;

		if ((string.IsNullOrEmpty(www.error)) && (www.text.Length > 0)){



			// Kept in savebuf, where the preload coroutines parse it later.
			savebuf = www.text;

			// The text "{}" counts as an empty project: the status message is cleared and no
			// parsing happens.
			if (savebuf == "{}") {
				logmessage = string.Empty;
			} else {
				yield return StartCoroutine (CaricaJSON());
			}
			haveloaded = true;

			if (microtutlevel <3) {
				SetSelector ("microtutorial");
			}

		}


		// A request error shows a warning, with the error text included only for superadmin. An
		// empty body with no error gets its own message. Both clear the status message.
		if (!string.IsNullOrEmpty(www.error)) {
			warnmessage = "LOADING ERROR " + (superadmin ? www.error : string.Empty);
			warntitle = Loc ["55"];
			SetSelector ("warn");
			logmessage = string.Empty;
		} else if (www.text.Length == 0){
			warnmessage = "BAD FILE OR CONNECTION ERROR";
			warntitle = Loc ["55"];
			SetSelector ("warn");
			logmessage = string.Empty;
		}

		www.Dispose ();
	}


	/// <summary>
	/// Gathers every texture id that the saved project in savebuf refers to, without duplicates. It
	/// loads the external ones and then the user ones, each coroutine finishing before the next
	/// starts. It then registers textures needed by furniture variants.
	/// </summary>
	public IEnumerator PreLoadTexJSON(){

		ArrayList TexList = new ArrayList();
		ArrayList VariantTexList = new ArrayList();

		JSONNode sections = JSON.Parse(savebuf);

		JSONNode loaddata = sections["Muri"];

		// Walls list six face textures (f, r, s, d, t, b), stairs two, floors and ceilings three
		// each. Furniture lists one, plus any non-empty per-material tex.
		for (int i = 0; i < loaddata.Count;i++){
			if (!TexList.Contains(loaddata[i]["texture"]["f"].Value)) { TexList.Add(loaddata[i]["texture"]["f"].Value); }
			if (!TexList.Contains(loaddata[i]["texture"]["r"].Value)) { TexList.Add(loaddata[i]["texture"]["r"].Value); }
			if (!TexList.Contains(loaddata[i]["texture"]["s"].Value)) { TexList.Add(loaddata[i]["texture"]["s"].Value); }
			if (!TexList.Contains(loaddata[i]["texture"]["d"].Value)) { TexList.Add(loaddata[i]["texture"]["d"].Value); }
			if (!TexList.Contains(loaddata[i]["texture"]["t"].Value)) { TexList.Add(loaddata[i]["texture"]["t"].Value); }
			if (!TexList.Contains(loaddata[i]["texture"]["b"].Value)) { TexList.Add(loaddata[i]["texture"]["b"].Value); }
		}

		loaddata = sections["Scale"];

		for (int i = 0; i < loaddata.Count;i++){
			if (!TexList.Contains(loaddata[i]["texture"]["t"].Value)) { TexList.Add(loaddata[i]["texture"]["t"].Value); }
			if (!TexList.Contains(loaddata[i]["texture"]["s"].Value)) { TexList.Add(loaddata[i]["texture"]["s"].Value); }
		}

		loaddata = sections["Pavimenti"];

		for (int i = 0; i < loaddata.Count;i++){
			if (!TexList.Contains(loaddata[i]["texture"]["f"].Value)) { TexList.Add(loaddata[i]["texture"]["f"].Value); }
			if (!TexList.Contains(loaddata[i]["texture"]["r"].Value)) { TexList.Add(loaddata[i]["texture"]["r"].Value); }
			if (!TexList.Contains(loaddata[i]["texture"]["s"].Value)) { TexList.Add(loaddata[i]["texture"]["s"].Value); }
		}

		loaddata = sections["Soffitti"];

		for (int i = 0; i < loaddata.Count;i++){
			if (!TexList.Contains(loaddata[i]["texture"]["f"].Value)) { TexList.Add(loaddata[i]["texture"]["f"].Value); }
			if (!TexList.Contains(loaddata[i]["texture"]["r"].Value)) { TexList.Add(loaddata[i]["texture"]["r"].Value); }
			if (!TexList.Contains(loaddata[i]["texture"]["s"].Value)) { TexList.Add(loaddata[i]["texture"]["s"].Value); }
		}

		loaddata = sections["Arredo"];

		for (int i = 0; i < loaddata.Count;i++){
			if (!TexList.Contains(loaddata[i]["texture"].Value)) { TexList.Add(loaddata[i]["texture"].Value); }
			for (int ii =0; ii < loaddata[i]["materiali"].AsArray.Count; ii++){
				string thetex = loaddata[i]["materiali"][ii]["tex"].Value;
				if (thetex != string.Empty) {
					if (!TexList.Contains(thetex)) {
						TexList.Add(thetex);
					}
				}
			}


			// For a furniture entry with a variant, the model's JSON is fetched by resource id.
			// Its "variants" value is a JSON string, parsed here and indexed by the variant
			// number, and the tex ids in its data array are collected. Ids already in ModTextures
			// are skipped; the rest may repeat.
			if (loaddata [i] ["variant"].Value != string.Empty) {
				JSONNode jsonm = GiveMeModelJson (loaddata [i] ["resource"].Value);
				if (jsonm != null) {
					JSONArray data = JSON.Parse (jsonm ["variants"].Value) [loaddata [i] ["variant"].AsInt] ["data"].AsArray;
					if (data != null && data.ToString () != string.Empty) {
						for (int ii = 0; ii < data.Count; ii++) {
							if (data [ii] ["tex"].Value != string.Empty && !findmodtex (data [ii] ["tex"].Value)) {
								VariantTexList.Add (data [ii] ["tex"].Value);
							}
						}
					}
				}



			}

		}

		string usertextoload = string.Empty;
		string textoload = string.Empty;
		string modtextoload = string.Empty;
		// Ids containing "u_" go to the user list. Others go to the external list, unless they are
		// internal or empty. Each list is comma-separated and ends with a comma.
		foreach (string name in TexList){
			if (IsInternal (name) != true & !name.Contains("u_") & name != string.Empty) {
				textoload += name + ",";
			}
			if (name.Contains("u_")) {
				usertextoload += name + ",";
			}
		}

		// A non-empty list ends with a comma, which is removed before the list is passed to the
		// loader.
		if (textoload.Length > 1) {
			textoload = textoload.Remove (textoload.Length - 1, 1);
			yield return StartCoroutine(LoadExtTextures (textoload));
		}

		if (usertextoload.Length > 1) {
			usertextoload = usertextoload.Remove (usertextoload.Length - 1, 1);
			yield return StartCoroutine (LoadUsrTextures (usertextoload));
		}


		// Variant ids are filtered on a "u_" prefix rather than on containing "u_".
		foreach (string name in VariantTexList){

			if (IsInternal (name) != true & !name.StartsWith ("u_", StringComparison.Ordinal) & name != string.Empty) {

				modtextoload += name + ",";
			}

		}

		if (modtextoload.Length > 1) {
			modtextoload = modtextoload.Remove (modtextoload.Length - 1, 1);
			foreach (string name in modtextoload.Split (',')){

				// A 4x4 placeholder named after the id is added to ModTextures at once, so
				// FindTexture can find it, and a repeated id in the list creates no second copy.
				// loadtex is started without waiting, so this coroutine may end before that
				// download does.
				Texture2D thetex = findmodtex (name);
				if (thetex == null ) {
					thetex = new Texture2D (4, 4);
					thetex.name = name;
					ModTextures.Add (thetex);
					StartCoroutine (loadtex (name, thetex, texturepath, false));
				}
			}
		}

		logmessage = string.Empty;
	}
		

	/// <summary>
	/// Collects distinct model ids from savebuf: wall window or door models (non-empty only), every
	/// furniture resource, and skirting resources other than defzoccid. It then loads them in one
	/// batch and waits.
	/// </summary>
	public IEnumerator PreLoadModJSON(){

		ArrayList ModList = new ArrayList();

		JSONNode sections = JSON.Parse(savebuf);

		JSONNode loaddata = sections["Muri"];

		for (int i = 0; i < loaddata.Count;i++){
			if (loaddata[i]["wd"]["model"].Value != string.Empty && !ModList.Contains(loaddata[i]["wd"]["model"].Value)) { ModList.Add(loaddata[i]["wd"]["model"].Value); }
		}

		loaddata = sections["Arredo"];

		for (int i = 0; i < loaddata.Count;i++){
			if (!ModList.Contains(loaddata[i]["resource"].Value)) { ModList.Add(loaddata[i]["resource"].Value); }
		}

		loaddata = sections["Zoccolini"];

		for (int i = 0; i < loaddata.Count;i++){
			if (!ModList.Contains(loaddata[i]["resource"].Value) & loaddata[i]["resource"].Value != defzoccid) { ModList.Add(loaddata[i]["resource"].Value); }
		}

		string modtoload = string.Empty;
		foreach (string name in ModList){
			modtoload += name + ",";
		}
		// Ids are joined with commas and the last comma is dropped. With no ids nothing is loaded.
		if (modtoload.Length > 1) {
			modtoload = modtoload.Remove (modtoload.Length - 1, 1);
			yield return StartCoroutine(LoadModelsAndInfissi (modtoload, true));
		}


		logmessage = string.Empty;
	}
	#endregion


	#region funzioni ausili
	/// <summary>
	/// True when a texture in IntTextures has exactly this name.
	/// </summary>
	public bool IsInternal(string nome){
		foreach (var texture in IntTextures.ToArray())
		{
			if (texture.name == nome) {
				return true;
			}
		}
		return false;
	}



	/// <summary>
	/// The three lookups below search the JSON catalogs by RecId in order: internal, external, then
	/// user. The first match wins. Reflect defaults to 0 when no entry matches.
	/// </summary>
	public int FindReflectTexture(string name){
		for (int i=0; i < JSONIntTextures.Count; i++){
			if (JSONIntTextures[i]["RecId"].Value == name){
				return JSONIntTextures[i]["reflect"].AsInt;
			}
		}
		for (int i=0; i < JSONExtTextures.Count; i++){
			if (JSONExtTextures[i]["RecId"].Value == name){
				return JSONExtTextures[i]["reflect"].AsInt;
			}
		}
		for (int i=0; i < JSONUserTextures.Count; i++){
			if (JSONUserTextures[i]["RecId"].Value == name){
				return JSONUserTextures[i]["reflect"].AsInt;
			}
		}
		return 0;
	}

	public Vector2 FindSizeTexture(string name){

		for (int i=0; i < JSONIntTextures.Count; i++){
			if (JSONIntTextures[i]["RecId"].Value == name){
				return new Vector2(JSONIntTextures[i]["width"].AsFloat,JSONIntTextures[i]["height"].AsFloat);
			}
		}
		for (int i=0; i < JSONExtTextures.Count; i++){
			if (JSONExtTextures[i]["RecId"].Value == name){
				return new Vector2(JSONExtTextures[i]["width"].AsFloat,JSONExtTextures[i]["height"].AsFloat);
			}
		}
		for (int i=0; i < JSONUserTextures.Count; i++){
			if (JSONUserTextures[i]["RecId"].Value == name){
				return new Vector2(JSONUserTextures[i]["width"].AsFloat,JSONUserTextures[i]["height"].AsFloat);
			}
		}
		// With no match the size is 100 by 100, which Subdivide's divide by 100 would turn into a
		// scale of 1.
		return Vector2.one * 100f;
	}

	public int FindRotationTexture(string name){
		for (int i=0; i < JSONIntTextures.Count; i++){
			if (JSONIntTextures[i]["RecId"].Value == name){
				return JSONIntTextures[i]["rotation"].AsInt;
			}
		}
		for (int i=0; i < JSONExtTextures.Count; i++){
			if (JSONExtTextures[i]["RecId"].Value == name){
				return JSONExtTextures[i]["rotation"].AsInt;
			}
		}
		for (int i=0; i < JSONUserTextures.Count; i++){
			if (JSONUserTextures[i]["RecId"].Value == name){
				return JSONUserTextures[i]["rotation"].AsInt;
			}
		}
		return 0;
	}

	/// <summary>
	/// Searches the internal, external, user and model texture lists by name, in that order,
	/// returning the first match.
	/// </summary>
	public Texture2D FindTexture(string name){
		foreach (var texture in IntTextures.ToArray())
		{
			if (texture.name == name) {
				return texture;
			}
		}
		foreach (var texture in ExtTextures.ToArray())
		{
			if (texture.name == name) {
				return texture;
			}
		}
		foreach (var texture in UsrTextures.ToArray()) {
			if (texture.name == name) {
				return texture;
			}
		}
		foreach (var texture in ModTextures.ToArray()) {
			if (texture.name == name) {
				return texture;
			}
		}

		// With no match, an empty, null or "0" name falls back to texture "2" and any other name
		// to texture "6".
		if (name == "0" | name == string.Empty | name == null) {
			return FindTexture ("2");
		} else {
			return FindTexture ("6");
		}
	}



	#endregion



}
