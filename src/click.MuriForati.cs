/*
 * Builds the mesh, materials and colliders of a straight wall with one rectangular hole through
 * it, and rebuilds a wall as a round wall. CreaWDWall reads its sizes from the data component on
 * the object, fills a 64-vertex mesh split into six submeshes (front, back, left, right, top,
 * bottom), and gives each submesh its own instanced material. It then sizes four child box
 * colliders around the hole. CreaRoundWall either replaces a "WALL" object with a new "ROUNDWALL"
 * object or reuses an existing round wall, then calls Subdivide and, for a nonzero arc, Raggia on
 * it.
 */
using UnityEngine;

using Vectrosity;

public partial class click : MonoBehaviour {

	//wall functions
	
	public GameObject CreaWDWall(GameObject  wdwall , mymat[] themat = null){
		
		//costruisce una wall dato il gameobject che contiene il componente data
		
		//creaWD ricrea la wall da 0 con la mesh e i materiali indicati nel suo component data
		//il gameobject di base è wdwall
		
		data myd = wdwall.GetComponent<data>();
		
		// With no materials passed in, the wall's own data.mat is used; either array must hold at
		// least six entries, because indices 0 to 5 are read below.
		if(themat == null){
			
			themat = myd.mat;
			
		}
		
		
		// Each angle is negated and turned into radians once per material, then reused by the UV
		// loops. For example, a texrot of 90 gives sin -1 and cos 0, so a UV (x, y) becomes (y,
		// -x).
		float rotsin0 = Mathf.Sin((-themat[0].texrot) * Mathf.Deg2Rad);
		float rotcos0 = Mathf.Cos((-themat[0].texrot) * Mathf.Deg2Rad);
		
		float rotsin1 = Mathf.Sin((-themat[1].texrot) * Mathf.Deg2Rad);
		float rotcos1 = Mathf.Cos((-themat[1].texrot) * Mathf.Deg2Rad);
		
		float rotsin2 = Mathf.Sin((-themat[2].texrot) * Mathf.Deg2Rad);
		float rotcos2 = Mathf.Cos((-themat[2].texrot) * Mathf.Deg2Rad);
		
		float rotsin3 = Mathf.Sin((-themat[3].texrot) * Mathf.Deg2Rad);
		float rotcos3 = Mathf.Cos((-themat[3].texrot) * Mathf.Deg2Rad);
		
		float rotsin4 = Mathf.Sin((-themat[4].texrot) * Mathf.Deg2Rad);
		float rotcos4 = Mathf.Cos((-themat[4].texrot) * Mathf.Deg2Rad);
		
		float rotsin5 = Mathf.Sin((-themat[5].texrot) * Mathf.Deg2Rad);
		float rotcos5 = Mathf.Cos((-themat[5].texrot) * Mathf.Deg2Rad);
		
		
		// UVs are divided by these values, so a texsize of (200, 200) gives (2, 2) and the texture
		// covers twice the area before it repeats.
		Vector2 txsize0 = themat[0].texsize / 100; //[texture_width_scale , texture_height_scale]
		Vector2 txsize1 = themat[1].texsize / 100;
		Vector2 txsize2 = themat[2].texsize / 100;
		Vector2 txsize3 = themat[3].texsize / 100;
		Vector2 txsize4 = themat[4].texsize / 100;
		Vector2 txsize5 = themat[5].texsize / 100;
		
		
		
		
		MeshFilter filter = wdwall.GetComponent<MeshFilter>();
		MeshRenderer rend = wdwall.GetComponent<MeshRenderer>();
		
		
		// Data sizes are stored in hundredths, so an xsize of 400 gives sx = 4. sxfin and basso
		// are the hole's offsets from the left and bottom edges, and finsx and finsy are its width
		// and height.
		float sx = myd.xsize / 100;
		float sy = myd.ysize / 100;
		float sz = myd.zsize / 100;
		float finsy = myd.yfinsize / 100;
		float finsx = myd.xfinsize / 100;
		float sxfin = myd.finsx / 100; //posizione dell'inizio del buco in x
		float basso = myd.finbasso / 100; //posizione dell'inizio del buco in y
		// These sizes in texture units set how far UVs run across each face.
		float sxtx = sx * walltile;
		float sytx = sy * walltile;
		float sztx = sz * walltile;
		
		// Slots are front 0-11, back 12-23, left 24-27, right 28-31, top 32-39, hole faces 40-55
		// and bottom 56-63. Faces don't share vertices, so each face can carry its own UVs.
		Vector3[] vert = new Vector3[64];
		Vector2[] tex = new Vector2[64];
		
		//faccia front
		
		Vector3 centrare = new Vector3(-sx / 2 , 0 , -sz / 2);
		
		// The front is a 4-by-3 grid: rows at y 0, basso, basso+finsy and sy, with columns at the
		// hole edges. centrare centres the wall on x and z and leaves y starting at 0.
		vert[0] = new Vector3(0, 0, 0) + centrare;vert[1] = new Vector3(sxfin, 0, 0) + centrare;vert[2] = new Vector3(sxfin + finsx, 0, 0) + centrare;vert[3] = new Vector3(sx, 0, 0) + centrare;
		vert[4] = new Vector3(sxfin, basso, 0) + centrare;vert[5] = new Vector3(sxfin+finsx, basso, 0) + centrare;vert[6] = new Vector3(sxfin, basso + finsy, 0) + centrare;vert[7] = new Vector3(sxfin + finsx, basso + finsy, 0) + centrare;
		vert[8] = new Vector3(0, sy, 0) + centrare;vert[9] = new Vector3(sxfin, sy, 0) + centrare;vert[10] = new Vector3(sxfin + finsx, sy, 0) + centrare;vert[11] = new Vector3(sx, sy, 0) + centrare;
		
		// The expression sxfin / sx * sxtx works out to sxfin * walltile, so UVs follow real
		// distance; with walltile 1 and sxfin 1 the hole edge sits at u = 1. These ratios need
		// nonzero xsize and ysize.
		tex[0] = new Vector2(0, 0);tex[1] = new Vector2(sxfin / sx * sxtx, 0);tex[2] = new Vector2((sxfin + finsx) / sx * sxtx, 0);tex[3] = new Vector2(sxtx, 0);
		tex[4] = new Vector2(sxfin / sx * sxtx, basso / sy * sytx);tex[5] = new Vector2((sxfin + finsx) / sx * sxtx, basso / sy * sytx);tex[6] = new Vector2(sxfin / sx * sxtx, (finsy + basso) / sy * sytx);tex[7] = new Vector2((sxfin + finsx) / sx * sxtx, (finsy + basso) / sy * sytx);
		tex[8] = new Vector2(0,sytx);tex[9] = new Vector2(sxfin / sx * sxtx, sytx);tex[10] = new Vector2((sxfin + finsx) / sx * sxtx, sytx);tex[11] = new Vector2(sxtx, sytx);
		
		

		//ruoto le uv del materiale
		for(int k = 0;k < 12;k++){tex[k] = new Vector2((tex[k].x * rotcos0 - tex[k].y * rotsin0) / txsize0.x,(tex[k].x * rotsin0 + tex[k].y * rotcos0) / txsize0.y);}
		
		

		//piano indietro

		vert[12] = new Vector3(sx, 0, sz) + centrare;vert[13] = new Vector3(sxfin + finsx, 0, sz) + centrare;vert[14] = new Vector3(sxfin, 0, sz) + centrare;vert[15] = new Vector3(0, 0, sz) + centrare;
		// The back grid is mirrored in x, with slot 12 at x = sx, so it reads left to right when
		// seen from behind.
		vert[16] = new Vector3(sxfin + finsx,basso, sz) + centrare;vert[17] = new Vector3(sxfin, basso, sz) + centrare;vert[18] = new Vector3(sxfin + finsx, basso + finsy, sz) + centrare;vert[19] = new Vector3(sxfin, basso + finsy, sz) + centrare;
		vert[20] = new Vector3(sx, sy, sz) + centrare;vert[21] = new Vector3(sxfin + finsx, sy, sz) + centrare;vert[22] = new Vector3(sxfin, sy, sz) + centrare;vert[23] = new Vector3(0, sy, sz) + centrare;
		
		// The back UVs follow the same mirrored order, so u still runs from 0 to sxtx along the
		// back.
		tex[12] = new Vector2(sxtx, 0);tex[13] = new Vector2((sxfin + finsx) / sx * sxtx, 0);tex[14] = new Vector2(sxfin / sx * sxtx, 0);tex[15] = new Vector2(0, 0);
		tex[16] = new Vector2((sxfin + finsx) / sx * sxtx, basso / sy * sytx);tex[17] = new Vector2(sxfin / sx * sxtx, basso / sy * sytx);tex[18] = new Vector2((sxfin + finsx) / sx * sxtx, (finsy + basso) / sy * sytx);tex[19] = new Vector2(sxfin / sx * sxtx, (finsy + basso) / sy * sytx);
		tex[20] = new Vector2(sxtx, sytx);tex[21] = new Vector2((sxfin + finsx) / sx * sxtx, sytx);tex[22] = new Vector2(sxfin / sx * sxtx, sytx);tex[23] = new Vector2(0, sytx);
		
		

		//ruoto le uv del materiale
		for(int k = 0;k < 12;k++){tex[k + 12] = new Vector2((tex[k + 12].x * rotcos1 - tex[k + 12].y * rotsin1) / txsize1.x , (tex[k + 12].x * rotsin1 + tex[k + 12].y * rotcos1) / txsize1.y);}
		
		
		
		//piano di sinistra

		vert[24] = new Vector3(0, 0, 0) + centrare;vert[25] = new Vector3(0, sy, 0) + centrare;vert[26] = new Vector3(0, sy, sz) + centrare;vert[27] = new Vector3(0, 0, sz) + centrare;
		
		// On the end faces u runs along the depth (sztx) and v along the height (sytx).
		tex[24] = new Vector2(0 , 0);tex[25] = new Vector2(0 , sytx);tex[26] = new Vector2(sztx, sytx);tex[27] = new Vector2(sztx, 0);
		
		
		

		//ruoto le uv del materiale
		for(int k = 0;k < 4;k++){tex[k + 24] = new Vector2((tex[k + 24].x * rotcos2 - tex[k + 24].y * rotsin2) / txsize2.x , (tex[k + 24].x * rotsin2 + tex[k + 24].y * rotcos2) / txsize2.y);}
		
		
		
		//piano di destra

		vert[28] = new Vector3(sx, 0, 0) + centrare;vert[29] = new Vector3(sx, sy, 0) + centrare;vert[30] = new Vector3(sx, sy, sz) + centrare;vert[31] = new Vector3(sx, 0, sz) + centrare;
		
		// The right end uses the same UV layout as the left, with material 3's rotation and scale.
		tex[28] = new Vector2(0,0);tex[29] = new Vector2(0,sytx);tex[30] = new Vector2(sztx,sytx);tex[31] = new Vector2(sztx, 0);
		
		

		//ruoto le uv del materiale
		for(int k = 0;k < 4;k++){tex[k + 28] = new Vector2((tex[k + 28].x * rotcos3 - tex[k + 28].y * rotsin3) / txsize3.x ,(tex[k + 28].x * rotsin3 + tex[k + 28].y * rotcos3) / txsize3.y);}
		
		
		
		//piano sopra

		vert[32] = new Vector3(0, sy, 0) + centrare;vert[33] = new Vector3(sxfin, sy, 0) + centrare;vert[34] = new Vector3(sxfin + finsx, sy, 0) + centrare;vert[35] = new Vector3(sx, sy, 0) + centrare;
		// The top is split at the hole's x edges, so the strip above the hole can be dropped on
		// its own.
		vert[36] = new Vector3(sx, sy, sz) + centrare;vert[37] = new Vector3(sxfin + finsx, sy, sz) + centrare;vert[38] = new Vector3(sxfin, sy, sz) + centrare;vert[39] = new Vector3(0, sy, sz) + centrare;
		
		tex[32] = new Vector2(0, 0);tex[33] = new Vector2(sxfin / sx * sxtx , 0);tex[34] = new Vector2((sxfin + finsx) / sx * sxtx , 0);tex[35] = new Vector2(sxtx, 0);
		tex[36] = new Vector2(sxtx, sztx);tex[37] = new Vector2((sxfin + finsx) / sx * sxtx , sztx);tex[38] = new Vector2(sxfin / sx * sxtx , sztx);tex[39] = new Vector2(0, sztx);
		
		
		
		//ruoto le uv del materiale
		for(int k = 0;k < 8;k++){tex[k + 32] = new Vector2((tex[k + 32].x * rotcos4 - tex[k + 32].y * rotsin4) / txsize4.x , (tex[k + 32].x * rotsin4 + tex[k + 32].y * rotcos4) / txsize4.y);}
		
		
		
		//piani di dentro

		vert[40] = new Vector3(sxfin, basso, 0) + centrare;vert[41] = new Vector3(sxfin + finsx, basso, 0) + centrare;vert[42] = new Vector3(sxfin + finsx, basso, sz) + centrare;vert[43] = new Vector3(sxfin, basso, sz) + centrare;
		// Hole faces: 40-43 are the sill at y = basso, 44-47 the right jamb, 48-51 the left jamb
		// and 52-55 the lintel at basso+finsy.
		vert[44] = new Vector3(sxfin + finsx, basso, 0) + centrare;vert[45] = new Vector3(sxfin+finsx, basso + finsy, 0) + centrare;vert[46] = new Vector3(sxfin + finsx, basso + finsy, sz) + centrare;vert[47] = new Vector3(sxfin + finsx, basso, sz) + centrare;
		vert[48] = new Vector3(sxfin, basso, 0) + centrare;vert[49] = new Vector3(sxfin, basso, sz) + centrare;vert[50] = new Vector3(sxfin, basso+finsy, sz) + centrare;vert[51] = new Vector3(sxfin, basso+finsy, 0) + centrare;
		vert[52] = new Vector3(sxfin, basso+finsy, 0) + centrare;vert[53] = new Vector3(sxfin + finsx, basso+finsy, 0) + centrare;vert[54] = new Vector3(sxfin + finsx, basso + finsy, sz) + centrare;vert[55] = new Vector3(sxfin, basso + finsy, sz) + centrare;
		
		tex[40] = new Vector2(sxfin / sx * sxtx, 0);tex[41] = new Vector2((sxfin + finsx) / sx * sxtx, 0);tex[42] = new Vector2((sxfin + finsx) / sx * sxtx, sztx);tex[43] = new Vector2(sxfin / sx * sxtx, sztx);
		// On the jambs u follows height rather than width, so the texture runs up the side of the
		// opening.
		tex[44] = new Vector2(basso / sy * sytx, 0);tex[45] = new Vector2((finsy + basso) / sy * sytx, 0);tex[46] = new Vector2((finsy + basso) / sy * sytx, sztx);tex[47] = new Vector2((basso / sy) * sytx, sztx);
		tex[48] = new Vector2(basso / sy * sytx, 0);tex[49] = new Vector2(basso / sy * sytx, sztx);tex[50] = new Vector2((finsy + basso) / sy * sytx, sztx);tex[51] = new Vector2((finsy + basso) / sy * sytx, 0);
		tex[52] = new Vector2(sxfin / sx * sxtx, 0);tex[53] = new Vector2((sxfin + finsx) / sx * sxtx, 0);tex[54] = new Vector2((sxfin + finsx) / sx * sxtx, sztx);tex[55] = new Vector2(sxfin / sx * sxtx, sztx);
		
		
		//ruoto le uv del materiale
		for(int k = 0;k < 16;k++){tex[k + 40] = new Vector2((tex[k + 40].x * rotcos0 - tex[k + 40].y * rotsin0) / txsize0.x , (tex[k + 40].x * rotsin0 + tex[k + 40].y * rotcos0) / txsize0.y);}
		


		
		//piano sotto
		
		vert[56] = vert[0];
		// The bottom takes the positions of the front and back bottom rows, but in new slots so it
		// can get its own UVs.
		vert[57] = vert[1];
		vert[58] = vert[2];
		vert[59] = vert[3];

		vert[60] = vert[12];
		vert[61] = vert[13];
		vert[62] = vert[14];
		vert[63] = vert[15];
		tex[56] = new Vector2(0,0);
		tex[57] = new Vector2(sxfin / sx * sxtx, 0);
		tex[58] = new Vector2((sxfin + finsx) / sx * sxtx, 0);
		tex[59] = new Vector2(sxtx, 0);
		
		// The bottom's far row uses v = sztx and is listed from right to left, matching the back's
		// mirrored order.
		tex[60] = new Vector2(sxtx, sztx);
		tex[61] = new Vector2((sxfin + finsx) / sx * sxtx, sztx);
		tex[62] = new Vector2(sxfin / sx * sxtx, sztx);
		tex[63] = new Vector2(0, sztx);
		//ruoto le uv del materiale
		for(int k = 0;k < 8;k++){tex[k + 56] = new Vector2((tex[k + 56].x * rotcos5 - tex[k + 56].y * rotsin5) / txsize5.x,(tex[k + 56].x * rotsin5 + tex[k + 56].y * rotcos5) / txsize5.y);}

		
		
		
		
		
		// An existing mesh is reused and overwritten, and a new one is made only when the filter
		// has none.
		if (!filter.sharedMesh){filter.sharedMesh = new Mesh();}
		
		// Vertices are set before any SetTriangles call, because Unity checks triangle indices
		// against the vertex count.
		filter.sharedMesh.vertices = vert;
		
		// The six submeshes match, in order, the six materials and names assigned later.
		filter.sharedMesh.subMeshCount = 6;
		
		
		// The first 36 indices are the twelve front triangles around the hole, and the last 24 are
		// the four hole faces.
		int[] t0 = new int[60];
		
		//piano davanti

		t0[0] = 0; t0[1] = 4; t0[2] = 1;
		t0[3] = 0; t0[4] = 8; t0[5] = 4;
		t0[6] = 8; t0[7] = 6; t0[8] = 4;
		t0[9] = 8; t0[10] = 9; t0[11] = 6;
		t0[12] = 9; t0[13] = 10; t0[14] = 6;
		t0[15] = 10; t0[16] = 7; t0[17] = 6;
		t0[18] = 10; t0[19] = 11; t0[20] = 7;
		t0[21] = 11; t0[22] = 3; t0[23] = 7;
		t0[24] = 3; t0[25] = 5; t0[26] = 7;
		t0[27] = 3; t0[28] = 2; t0[29] = 5;
		t0[30] = 2; t0[31] = 1; t0[32] = 5;
		t0[33] = 4; t0[34] = 5; t0[35] = 1;
		
		//quelli di dentro
			
		t0[36] = 40; t0[37] = 42; t0[38] = 41;
		t0[39] = 40; t0[40] = 43; t0[41] = 42;
		t0[42] = 44; t0[43] = 46; t0[44] = 45;
		t0[45] = 44; t0[46] = 47; t0[47] = 46;
		t0[48] = 51; t0[49] = 50; t0[50] = 48;
		t0[51] = 50; t0[52] = 49; t0[53] = 48;
		t0[54] = 53; t0[55] = 54; t0[56] = 55;
		t0[57] = 55; t0[58] = 52; t0[59] = 53;
		
		//eliminio i facce che escono da sotto la wall
		if(basso == 0){
			// When the hole touches the bottom edge, the sill triangles are set to (0,0,0). That
			// gives them zero area, so they vanish without changing the array size.
			t0[36] = 0; t0[37] = 0; t0[38] = 0;
			t0[39] = 0; t0[40] = 0; t0[41] = 0;
		}

		//elimino i facce che escono dalla parte alta della wall
		if(finsy+basso >= sy || finsy >= sy){
			// When the hole reaches the top, the lintel is dropped in the same way.
			t0[54] = 0;t0[55] = 0;t0[56] = 0;
			t0[57] = 0;t0[58] = 0;t0[59] = 0;
		}
		
		//elimino i facce che escono da destra
		if(sxfin+finsx >= sx || finsx >= sx){
			// When the hole reaches the right edge, the right jamb is dropped.
			t0[42] = 0;t0[43] = 0;t0[44] = 0;
			t0[45] = 0;t0[46] = 0;t0[47] = 0;
		}

		//elimino i facce che escono da sinistra
		if(sxfin == 0){
			// When the hole starts at the left edge, the left jamb is dropped.
			t0[48] = 0;t0[49] = 0;t0[50] = 0;
			t0[51] = 0;t0[52] = 0;t0[53] = 0;
		}

		filter.sharedMesh.SetTriangles(t0, 0);
		
		
		int[] t1 = new int[36];
		
		
		//piano dietro
		
		t1[0] = 12;t1[1] = 16;t1[2] = 13;
		t1[3] = 12;t1[4] = 20;t1[5] = 16;
		t1[6] = 20;t1[7] = 18;t1[8] = 16;
		t1[9] = 20;t1[10] = 21;t1[11] = 18;
		t1[12] = 21;t1[13] = 22;t1[14] = 18;
		t1[15] = 22;t1[16] = 19;t1[17] = 18;
		t1[18] = 22;t1[19] = 23;t1[20] = 19;
		t1[21] = 23;t1[22] = 15;t1[23] = 19;
		t1[24] = 15;t1[25] = 17;t1[26] = 19;
		t1[27] = 15;t1[28] = 14;t1[29] = 17;
		t1[30] = 14;t1[31] = 13;t1[32] = 17;
		t1[33] = 16;t1[34] = 17;t1[35] = 13;

		filter.sharedMesh.SetTriangles(t1, 1);
		
		
		//piano a sinistra
		int[] t2 = new int[6];
		
		t2[0] = 24;t2[1] = 26;t2[2] = 25;
		t2[3] = 26;t2[4] = 24;t2[5] = 27;

		//elimino le facce se il piano a sinistra è aperto totalmente
		if(sxfin == 0){
			// The same sxfin == 0 test also blanks the whole left end face.
			t2[0] = 0;t2[1] = 0;t2[2] = 0;
			t2[3] = 0;t2[4] = 0;t2[5] = 0;
		}

		filter.sharedMesh.SetTriangles(t2, 2);
		
		
		//piano a destra
		int[] t3 = new int[6];

		t3[0] = 28;t3[1] = 29;t3[2] = 30;
		t3[3] = 28;t3[4] = 30;t3[5] = 31;

		//elimino le facce se il piano a destra è aperto totalmente
		if(sxfin + finsx >= sx || finsx >= sx){
			// The right end face is blanked under the same test that drops the right jamb.
			t3[0] = 0;t3[1] = 0;t3[2] = 0;
			t3[3] = 0;t3[4] = 0;t3[5] = 0;
		}
		
		filter.sharedMesh.SetTriangles(t3, 3);
		
		
		
		//piano sopra
		int[] t4 = new int[18];

		// Top strips: 32,33,38,39 lie left of the hole, 34,35,36,37 right of it and 33,34,37,38
		// above it.
		t4[0] = 33;t4[1] = 32;t4[2] = 39;
		t4[3] = 38;t4[4] = 33;t4[5] = 39;

		t4[6] = 35;t4[7] = 34;t4[8] = 37;
		t4[9] = 36;t4[10] = 35;t4[11] = 37;

		t4[12] = 34;t4[13] = 33;t4[14] = 38;
		t4[15] = 37;t4[16] = 34;t4[17] = 38;

		//elimino le facce se il piano up è aperto totalmente
		if(finsy + basso >= sy || finsy >= sy){
			// The strip above the hole is removed when the hole reaches the top of the wall.
			t4[12] = 0;t4[13] = 0;t4[14] = 0;
			t4[15] = 0;t4[16] = 0;t4[17] = 0;
		}


		
		filter.sharedMesh.SetTriangles(t4, 4);
		
		
		
		//piano sotto
		int[] t5 = new int[18];

		// The bottom has the same three strips, and its middle one (57,58,61,62) sits under the
		// hole.
		t5[0] = 56;t5[1] = 57;t5[2] = 63;
		t5[3] = 63;t5[4] = 57;t5[5] = 62;

		t5[6] = 57;t5[7] = 58;t5[8] = 62;
		t5[9] = 62;t5[10] = 58;t5[11] = 61;

		t5[12] = 58;t5[13] = 59;t5[14] = 61;
		t5[15] = 61;t5[16] = 59;t5[17] = 60;

		//elimino le facce se il piano down è aperto totalmente
		if(basso == 0){
			// With basso at 0 the hole opens through the bottom, so the middle bottom strip is
			// dropped.
			t5[6] = 0;t5[7] = 0;t5[8] = 0;
			t5[9] = 0;t5[10] = 0;t5[11] = 0;
		}
		
		filter.sharedMesh.SetTriangles(t5, 5);
		
		
		
		//inserisco la texture uv
		filter.sharedMesh.uv = tex;
		
		
		
		// The mesh is passed to RimappaMesh, and whatever it returns becomes the filter's shared
		// mesh, so the bounds and tangents below work on that returned mesh.
		Mesh m = filter.sharedMesh;

		//RIMAPPA
		filter.sharedMesh = RimappaMesh(m);

		Material[] mats = new Material[6];
		
		for(int k = 0;k < 6;k++){



			// Each face gets its own copy of WallMat, so changing one face's colour or texture
			// leaves the others and the template alone.
			mats[k] = GameObject.Instantiate(WallMat);

			mats[k].color = themat[k].colore;

			mats[k].mainTexture = FindTexture (themat[k].tex_diff);


			// An alpha of 0 selects the Diffuse shader. Any other alpha selects Specular, with
			// shininess set to alpha / 255, so 128 gives about 0.5.
			if(themat[k].colore.a  / 255f == 0)
			{
				mats[k].shader = Shader.Find("Diffuse");
			}
			else
			{
				mats[k].shader = Shader.Find("Specular");
				mats[k].SetFloat("_Shininess",themat[k].colore.a  / 255f);
			}
			
	
			
		}

		// The renderer's current materials are destroyed before the new copies go on, so repeated
		// rebuilds don't pile up instanced materials.
		foreach(Material vecchio in rend.sharedMaterials){Destroy(vecchio);}
		rend.materials = mats;
		
		// The names follow the submesh order set above.
		rend.materials[0].name = "FRONT";
		rend.materials[1].name = "BACK";
		rend.materials[2].name = "SX";
		rend.materials[3].name = "DX";
		rend.materials[4].name = "TOP";
		rend.materials[5].name = "BOT";
		
		rend.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
		rend.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
		rend.motionVectors = false;
		
		
		// Bounds are recomputed because the vertices changed.
		filter.sharedMesh.RecalculateBounds();

		CalculateMeshTangents(filter.sharedMesh);
		

		
		
		//aggiorno i collider
		GameObject c0 = wdwall.transform.GetChild(0).gameObject; 
		// The wall must have at least four children, each with a BoxCollider, taken in child
		// order.
		GameObject c1 = wdwall.transform.GetChild(1).gameObject;
		GameObject c2 = wdwall.transform.GetChild(2).gameObject;
		GameObject c3 = wdwall.transform.GetChild(3).gameObject;
		BoxCollider coll0 = c0.GetComponent<BoxCollider>();
		BoxCollider coll1 = c1.GetComponent<BoxCollider>();
		BoxCollider coll2 = c2.GetComponent<BoxCollider>();
		BoxCollider coll3 = c3.GetComponent<BoxCollider>();
		
		
		// The four boxes fill the wall around the hole: left of it (width sxfin), above it, right
		// of it, and below it (height basso).
		coll0.transform.localScale = new Vector3(sxfin, sy, sz);
		coll1.transform.localScale = new Vector3(finsx, sy - (finsy + basso), sz);
		coll2.transform.localScale = new Vector3(sx - sxfin - finsx, sy, sz);
		coll3.transform.localScale = new Vector3(finsx, basso, sz);
		
		// For the right box, sx/2 - (sx/2 - finsx/2 - sxfin/2) works out to (sxfin+finsx)/2. With
		// sx 4, sxfin 1 and finsx 1 the box is centred at x = 1 and spans 0 to 2, which is the
		// strip from the hole to the right edge.
		c0.transform.localPosition = new Vector3(-sx / 2 + sxfin / 2, sy / 2, 0);
		c1.transform.localPosition = new Vector3(-sx / 2 + sxfin + finsx / 2, sy - (sy - finsy - basso) / 2, 0);
		c2.transform.localPosition = new Vector3(sx / 2 - (sx / 2 - finsx / 2 - sxfin / 2), sy / 2, 0);
		c3.transform.localPosition = new Vector3(-sx / 2 + sxfin + finsx / 2, basso / 2, 0);
		
		
		// Rotations are reset so the boxes line up with the wall's own axes.
		c0.transform.localEulerAngles = Vector3.zero;
		c1.transform.localEulerAngles = Vector3.zero;
		c2.transform.localEulerAngles = Vector3.zero;
		c3.transform.localEulerAngles = Vector3.zero;

		// The wall is put on layer 10 before it is returned.
		wdwall.layer = 10;
		return wdwall;
		
	}

	/// <summary>
	/// raggiatura is the arc in radians; l, h and ws are length, height and thickness in scene
	/// units, and they are stored back in hundredths.
	/// </summary>
	public GameObject CreaRoundWall(GameObject old , float raggiatura , float l , float h , float ws , mymat[] themat = null){
		//creo la wall tonda usando RoundWall
		//raggiatura indica l'arco descritto in radianti
		
		
		//se themat è null uso i vecchi materiali, altrimenti materiali nuovi
		if(themat == null){
			// Without given materials, the old object's data.mat is used, or else six default
			// mymat entries.
			if(old && old.GetComponent<data>()){themat = old.GetComponent<data>().mat;}
			else{themat = new mymat[]{new mymat(), new mymat(), new mymat(), new mymat(), new mymat(), new mymat()};}
		}
		
		GameObject newwdwall;
		
		
		// myd is read in both branches, so old must carry a data component.
		data myd = old.GetComponent<data>();
		
		
		// The arc is clamped to one full turn either way, plus or minus 2π.
		if(raggiatura > 6.2831855f){raggiatura = 6.2831855f;}
		if(raggiatura < -6.2831855f){raggiatura = -6.2831855f;}


		
		
		
		// A straight wall is replaced by a new object; any other tipo is treated as a round wall
		// and rebuilt in place.
		if(myd.tipo == "WALL"){ //è una wall normale
			
			//OLD verrà eliminata alla fine e il valore di ritorno è NEW
			
			//creo una roundwall nuova
			newwdwall = new GameObject();newwdwall.name = old.name;newwdwall.tag = old.tag;
			// The new object gets its own filter, renderer, MeshCollider and data component, and
			// copies only the old name and tag.
			MeshFilter newfilt = newwdwall.AddComponent<MeshFilter>();
			MeshRenderer newrend = newwdwall.AddComponent<MeshRenderer>();
			MeshCollider newcoll = newwdwall.AddComponent<MeshCollider>();
			
			
			//copio il component data e cambio il tipo
			//data coppiato e modificato che sarà sul roundwall
			data newdata = newwdwall.AddComponent<data>();
			
			// The sizes are turned back into hundredths, so l = 4 stores an xsize of 400.
			newdata.tipo = "ROUNDWALL";newdata.id = myd.id;
			newdata.xsize = l * 100;newdata.ysize = h * 100;newdata.daterra = myd.daterra;
			newdata.zsize = ws * 100;newdata.rotazione = myd.rotazione;newdata.posizione = myd.posizione;
			newdata.mat = myd.mat;


			//poiché ora le roundwall hanno origine nel vertex 0 (e dato che tutto va settato in base al transform)
			//creo una nuova roundwall, la sposto nel vertex 0 della old e la ruoto come old
			
			newwdwall.transform.position = old.transform.TransformPoint(old.GetComponent<MeshFilter>().mesh.vertices[0]);
			// Its position was set just above from the old mesh's vertex 0 in world space. For a
			// wall built by CreaWDWall that vertex is the front bottom left corner, at (-sx/2, 0,
			// -sz/2) local.
			newwdwall.transform.rotation = old.transform.rotation;
			
			
			
			//creo la round wall
			Subdivide(newwdwall , raggiatura , l , h , ws , themat);
			
			
			//raggio la round wall
			if(raggiatura != 0f){Raggia(newwdwall , raggiatura);}
			
			
			
			// old is destroyed only after its data, mesh and transform have all been read.
			DestroyImmediate(old);
			return newwdwall;
			
			
			
		}



		
		
		else{ //è una round wall
			
			
			//riuso la roundwall esistente
			newwdwall = old;
			
			
			//aggiorno il component data della roundwall
			data newdata = newwdwall.GetComponent<data>();
			// Here newdata and myd are the same component, so only the size fields actually
			// change.
			newdata.xsize = l * 100;newdata.ysize = h * 100;newdata.daterra = myd.daterra;
			newdata.zsize = ws * 100;newdata.rotazione = myd.rotazione;newdata.posizione = myd.posizione;
			newdata.mat = myd.mat;

			
			// These lines assign the object's own rotation and position back to itself, and the
			// next line moves it to its current mesh's vertex 0.
			newwdwall.transform.rotation = old.transform.rotation;
			newwdwall.transform.position = old.transform.position;
			newdata.id = myd.id;



			//la roundwall ha origine nel vertex 0: la sposto nel vertex 0 e la ruoto come prima
			
			newwdwall.transform.position = old.transform.TransformPoint(old.GetComponent<MeshFilter>().mesh.vertices[0]);
			newwdwall.transform.rotation = old.transform.rotation;
			
			//creo la round wall
			Subdivide(newwdwall , raggiatura , l , h , ws , themat);
			
			

			// Raggia is skipped when the arc is zero, which leaves the subdivided wall straight.
			if(raggiatura != 0f){Raggia(newwdwall , raggiatura);}


			// The same object that was passed in is returned, now rebuilt.
			return newwdwall;

		}

	}
}
