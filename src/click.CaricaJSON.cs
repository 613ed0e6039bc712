/*
 * Rebuilds a saved scene from the JSON text in savebuf, as a coroutine of the click component. It
 * first waits for the model and texture preload coroutines, then builds each section in a fixed
 * order: walls, stairs, floors, ceilings, furniture, plant lines and skirting pieces. After that
 * it restores the observer position and the scene settings. Each wall, stair, floor, ceiling and
 * furniture object is paired with a data component that keeps the raw saved values, while its
 * transform and materials get the scaled or derived ones. objNumb tracks the highest id met in
 * walls, stairs, furniture and skirting and ends one above it, and inload stays true until
 * everything is built.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public partial class click : MonoBehaviour {

    /// <summary>
    /// Runs as a coroutine whose only yields are the two preload steps, so once they finish every
    /// section is built within a single frame. It needs savebuf to hold the save text and Loc to
    /// hold the log strings.
    /// </summary>
    public IEnumerator CaricaJSON() {
		// inload stays true across the preload yields and the whole build, and is cleared only at
		// the very end.
		inload = true;
		// objNumb restarts at zero and is raised to the largest id met below; floors and ceilings
		// do not take part.
		objNumb = 0;
		JSONNode sections= JSON.Parse(savebuf);
		loadstep = 7;
		logmessage = Loc["227"];
		// The two preload coroutines are awaited in turn before any section is read, so whatever
		// they prepare is in place for the lookups below.
		yield return StartCoroutine(PreLoadModJSON());
		logmessage = Loc["228"];
		yield return StartCoroutine(PreLoadTexJSON());
		logmessage = Loc["226"];
		loadstep = 0;
		owner = sections["Owner"].Value;

		// WALLS
		JSONNode loaddata = sections["Muri"];
		// elem is reused as the cursor for every section loop below.
		JSONNode elem = new JSONNode();
		// Each wall entry stores its sizes as saved; they are divided by 100 for the mesh only, so
		// lungo 350 gives a 3.5-unit mesh while dati.xsize stays 350.
		for (int i=0; i < loaddata.Count; i++) {
			elem = loaddata[i];
			// aggiunta texture
			// creo un array temporaneo di mymat
			mymat[] themat = new mymat[6]{new mymat(),new mymat(),new mymat(),new mymat(),new mymat(),new mymat()};
			// metto i valori in themat
			themat[0].tex_diff = elem["texture"]["f"].Value; themat[1].tex_diff = elem["texture"]["r"].Value; themat[2].tex_diff = elem["texture"]["s"].Value; themat[3].tex_diff = elem["texture"]["d"].Value; themat[4].tex_diff = elem["texture"]["t"].Value; themat[5].tex_diff = elem["texture"]["b"].Value;
			// aggiungo gli altri attributi
			for(int c=0; c<elem["colori"].Count;c++) {
				// One pass per saved colour, in the face order f, r, s, d, t, b set above, which
				// is also the order of texrot, colori and texsize. The alpha is not saved: it
				// comes from FindReflectTexture for the face texture, cast to a byte, and later
				// drives _Shininess.
				themat[c].texrot = elem["texrot"][c].AsInt;
				themat[c].colore = new Color32((byte)elem["colori"][c]["r"].AsFloat,(byte)elem["colori"][c]["g"].AsFloat,(byte)elem["colori"][c]["b"].AsFloat,(byte)FindReflectTexture(themat[c].tex_diff));
				// Texture names containing "u_" take their tiling size from the save; all others
				// get it from FindSizeTexture.
				if(themat[c].tex_diff.Contains("u_")) {themat[c].texsize = new Vector2(elem["texsize"][c]["x"].AsFloat,elem["texsize"][c]["y"].AsFloat);}
				else {themat[c].texsize=FindSizeTexture(themat[c].tex_diff);}
			}
			// Length, height and thickness go in divided by 100, while the two skew values go in
			// as saved.
			GameObject obj = CreaMuro(null, elem["lungo"].AsFloat/100f, elem["alto"].AsFloat/100f, elem["spesso"].AsFloat/100f, themat, elem["xskew"].AsFloat, elem["zskew"].AsFloat);
			obj.isStatic = true;
            // Naming walls Muro_<id> gives each one a findable name; the stair pass below resolves
            // its links by name.
            obj.name="Muro_" + elem["id"].AsInt; obj.tag = "MURO"; obj.layer = 10;
			// data keeps the unscaled sizes, the face materials and the saved skew, distance from
			// ground and curvature.
			data dati = obj.AddComponent<data>(); dati.mat=themat; dati.tipo="WALL"; dati.id=elem["id"].AsInt; dati.xsize=elem["lungo"].AsFloat; dati.ysize=elem["alto"].AsFloat; dati.zsize=elem["spesso"].AsFloat; dati.daterra=elem["daterra"].AsInt; dati.xskew=elem["xskew"].AsFloat; dati.zskew=elem["zskew"].AsFloat;
            dati.posizione = new Vector3(elem["pos"][0].AsFloat, elem["pos"][1].AsFloat, elem["pos"][2].AsFloat);
            dati.rotazione = new Vector3(elem["rotazx"].AsFloat, elem["rotaz"].AsFloat, elem["rotazz"].AsFloat); dati.curvatura=elem["curv"].AsInt;
            // Notes are saved as Base64 of UTF-8 text; an empty value leaves dati.nota untouched.
            if(elem["nota"].Value.Length > 0) {dati.nota=System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(elem["nota"].Value));}
			dati.bloccato = elem["lock"].AsBool;
			dati.structural = elem["structural"].AsBool;
			dati.drawquote = elem["quote"].AsBool;
			// trasformazioni
            obj.transform.position=dati.posizione; obj.transform.eulerAngles=dati.rotazione;
			// Six materials, one per face in themat order, each set with texture, tint and a
			// shininess of alpha/255; an alpha of 128 gives about 0.502.
			for(int t=0;t<6;t++) {
				obj.GetComponent<Renderer>().sharedMaterials[t].mainTexture = FindTexture(dati.mat[t].tex_diff);
				obj.GetComponent<Renderer>().sharedMaterials[t].color = dati.mat[t].colore;
				obj.GetComponent<Renderer>().sharedMaterials[t].SetFloat("_Shininess", dati.mat[t].colore.a/255f);
				// The texture name read back is the one just assigned, so the shader test depends
				// on what FindTexture returned.
				string thetex = obj.GetComponent<Renderer>().materials[t].mainTexture.name;
				// se le texture sono la bianca o la rossa lo shader non è diffuse ma standard, per cui lo correggo in diffuse
				if(thetex == "1" | thetex == "2" | dati.mat[t].colore.a == 0) {obj.GetComponent<Renderer>().sharedMaterials[t].shader = Shader.Find("Diffuse");}
			}
			// UpInfo runs on the plain wall; the ROUNDWALL and WDWALL branches then replace obj
			// and call it again for the new object.
			UpInfo(obj);
			if(elem["tipo"].Value == "ROUNDWALL") {
				// CreaRoundWall takes the curvature in radians, curv/180*PI, so a saved 90 becomes
				// about 1.571. The object it returns already carries a data component, which is
				// fetched next and refilled from the save.
				obj = CreaRoundWall(obj, elem["curv"].AsFloat/(180)*Mathf.PI, elem["lungo"].AsFloat/100f, elem["alto"].AsFloat/100f, elem["spesso"].AsFloat/100f, null);
				obj.isStatic = true;
	            obj.name="Muro_" + elem["id"].AsInt; obj.tag = "MURO"; obj.layer = 10;
				dati = obj.GetComponent<data>();
				dati.tipo = elem["tipo"].Value; dati.id=elem["id"].AsInt; dati.xsize=elem["lungo"].AsFloat; dati.ysize=elem["alto"].AsFloat; dati.zsize=elem["spesso"].AsFloat; dati.daterra=elem["daterra"].AsInt;
	            dati.posizione = new Vector3(elem["pos"][0].AsFloat, elem["pos"][1].AsFloat, elem["pos"][2].AsFloat);
	            dati.rotazione = new Vector3(elem["rotazx"].AsFloat, elem["rotaz"].AsFloat, elem["rotazz"].AsFloat); dati.curvatura=elem["curv"].AsInt;
	            if(elem["nota"].Value.Length > 0) {dati.nota=System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(elem["nota"].Value));}
				dati.bloccato = elem["lock"].AsBool;
				dati.drawquote = elem["quote"].AsBool;
				// trasformazioni
	            obj.transform.position=dati.posizione; obj.transform.eulerAngles=dati.rotazione;				
				UpInfo(obj);
			}
			// parete con foro e infisso
			if(elem["tipo"].Value == "WDWALL") {
				// dim packs the opening width, height and sill height. Unlike CreaMuro,
				// CreaFinestra receives lungo, alto and spesso as saved, not divided by 100.
				Vector3 dim = new Vector3(elem["wd"]["larga"].AsFloat,elem["wd"]["alta"].AsFloat,elem["wd"]["bott"].AsFloat);
				obj = CreaFinestra(obj, elem["wd"]["model"].Value, elem["lungo"].AsFloat, elem["alto"].AsFloat, elem["spesso"].AsFloat, dim, elem["wd"]["sx"].AsFloat, elem["wd"]["bott"].AsFloat, false, themat);
				obj.isStatic = true;
	            obj.name="Muro_" + elem["id"].AsInt; obj.tag = "MURO"; obj.layer = 10;
				dati = obj.GetComponent<data>();
				dati.tipo = elem["tipo"].Value; dati.id=elem["id"].AsInt; dati.xsize=elem["lungo"].AsFloat; dati.ysize=elem["alto"].AsFloat; dati.zsize=elem["spesso"].AsFloat; dati.daterra=elem["daterra"].AsInt;
	            dati.posizione = new Vector3(elem["pos"][0].AsFloat, elem["pos"][1].AsFloat, elem["pos"][2].AsFloat);
	            dati.rotazione = new Vector3(elem["rotazx"].AsFloat, elem["rotaz"].AsFloat, elem["rotazz"].AsFloat); dati.curvatura=elem["curv"].AsInt;
	            if(elem["nota"].Value.Length > 0) {dati.nota=System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(elem["nota"].Value));}
				dati.bloccato = elem["lock"].AsBool;
				dati.drawquote = elem["quote"].AsBool;
				dati.wdmodel = elem["wd"]["model"].Value; dati.yfinsize = elem["wd"]["alta"].AsFloat; dati.xfinsize = elem["wd"]["larga"].AsFloat; dati.finsx = elem["wd"]["sx"].AsFloat; dati.finbasso = elem["wd"]["bott"].AsFloat;
				dati.finrot = new Vector3(elem["wd"]["rot"][0].AsFloat,elem["wd"]["rot"][1].AsFloat,elem["wd"]["rot"][2].AsFloat);
				dati.finscale = new Vector3(elem["wd"]["scale"][0].AsFloat,elem["wd"]["scale"][1].AsFloat,elem["wd"]["scale"][2].AsFloat);
				// trasformazioni
	            obj.transform.position=dati.posizione; obj.transform.eulerAngles=dati.rotazione;
				// The child at index 4 is the part that receives the wd rotation, scale and
				// variant, so what CreaFinestra returns must have at least five children.
				obj.transform.GetChild(4).transform.localEulerAngles = dati.finrot;
				// The collider size is read before scaling, and its x then takes the sign of the x
				// scale: with collsize.x 1.2 and finscale.x -1, size.x becomes -1.2; with a
				// positive scale it stays 1.2.
				Vector3 collsize = obj.transform.GetChild(4).GetComponent<BoxCollider>().size;
				obj.transform.GetChild(4).transform.localScale = dati.finscale;
				float xsign = Mathf.Sign(dati.finscale.x);
				obj.transform.GetChild(4).GetComponent<BoxCollider>().size = new Vector3(xsign*collsize.x,collsize.y,collsize.z);
				// The model's variants field is compared with the text "null"; any other value is
				// parsed as a JSON array, and the saved variant index is applied to child 4.
				string thevariants = GiveMeModelJson(dati.wdmodel)["variants"].Value;
				if(thevariants != "null") {
					JSONArray jsoninfisso = JSON.Parse(thevariants).AsArray;
					dati.obj_hasvariants = true;
					dati.variantnumb = elem["wd"]["variant"].AsInt;
					ApplyWDVariant(obj.transform.GetChild(4).gameObject,jsoninfisso,dati.variantnumb);
				}
				UpInfo(obj);
			}
			// Keeps the largest wall id seen so far.
			if(elem["id"].AsInt > objNumb) {objNumb = elem["id"].AsInt;}
		}

		// STAIRS
		loaddata = sections["Scale"];
		// Stairs use two materials: index 0 from texture t and index 1 from s, with colours read
		// in the same way as for walls.
		for (int i=0; i < loaddata.Count; i++) {
			elem = loaddata[i];
			// creo un array temporaneo di mymat
			mymat[] themat = new mymat[2] {new mymat(), new mymat()};
			// metto i valori in themat
			themat[0].tex_diff = elem["texture"]["t"].Value; themat[1].tex_diff = elem["texture"]["s"].Value;
			// aggiungo gli altri attributi
			for(int c=0; c<elem["colori"].Count;c++) {
				themat[c].texrot = elem["texrot"][c].AsInt;
				themat[c].colore = new Color32((byte)elem["colori"][c]["r"].AsFloat,(byte)elem["colori"][c]["g"].AsFloat,(byte)elem["colori"][c]["b"].AsFloat,(byte)FindReflectTexture(themat[c].tex_diff));
				if(themat[c].tex_diff.Contains("u_")) {themat[c].texsize = new Vector2(elem["texsize"][c]["x"].AsFloat,elem["texsize"][c]["y"].AsFloat);}
				else {themat[c].texsize=FindSizeTexture(themat[c].tex_diff);}
			}
			// salvo gli attributi nel componente scala
			Stair scala = new Stair();
			// For each stair element, Pedata is read from the key Battuta. The same three values
			// are also kept as raw text in the str fields, next to their numeric forms.
			scala.ysize = elem["scala"]["ysize"].AsFloat; scala.xsize = elem["scala"]["xsize"].AsFloat; scala.htop = elem["scala"]["htop"].AsFloat; scala.sptop = elem["scala"]["sptop"].AsFloat;
			for(int c=0; c<elem["scala"]["elem"].Count;c++) {
				scala.elementi.Add(new Stair.StairElem());
				scala.elementi[c].tipoelem = elem["scala"]["elem"][c]["tipoelem"].AsInt; scala.elementi[c].filled = elem["scala"]["elem"][c]["filled"].AsBool; scala.elementi[c].ccw = elem["scala"]["elem"][c]["ccw"].AsBool;
                scala.elementi[c].Pedata = elem["scala"]["elem"][c]["Battuta"].AsFloat; scala.elementi[c].NumGr = elem["scala"]["elem"][c]["NumGr"].AsInt; scala.elementi[c].SpazioGr = elem["scala"]["elem"][c]["SpazioGr"].AsFloat;
                scala.elementi[c].strPedata = elem["scala"]["elem"][c]["Battuta"].Value; scala.elementi[c].strNumGr = elem["scala"]["elem"][c]["NumGr"].Value; scala.elementi[c].strSpazioGr = elem["scala"]["elem"][c]["SpazioGr"].Value;
			}
			// Linked walls are resolved by object name through GameObject.Find, which sees only
			// objects already in the scene and returns null when no name matches. The wall pass
			// above runs first, so walls exist by this point.
			for(int c=0; c<elem["scala"]["linkedwalls"].Count; c++) {
				scala.linkedwalls.Add(GameObject.Find(elem["scala"]["linkedwalls"][c].Value));
			}
			// func.CreaScala builds the stair from scala and themat, and the object it returns
			// carries the data component read back next.
			GameObject obj = func.CreaScala(null, "Scala", elem["id"].AsInt, scala, themat, false);
			data dati = obj.GetComponent<data>();
				dati.xsize=elem["lungo"].AsFloat; dati.ysize=elem["alto"].AsFloat; dati.zsize=elem["spesso"].AsFloat; dati.daterra=elem["daterra"].AsInt;
				dati.posizione = new Vector3(elem["pos"][0].AsFloat, elem["pos"][1].AsFloat, elem["pos"][2].AsFloat);
				dati.rotazione = new Vector3(elem["rotazx"].AsFloat, elem["rotaz"].AsFloat, elem["rotazz"].AsFloat);
			if(elem["nota"].Value.Length > 0) {dati.nota=System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(elem["nota"].Value));}
			dati.bloccato = elem["lock"].AsBool;
			dati.structural = elem["structural"].AsBool;
			dati.drawquote = elem["quote"].AsBool;
			// trasformazioni
            obj.transform.position=dati.posizione; obj.transform.eulerAngles=dati.rotazione;
			UpInfo(obj);
			// Keeps the largest stair id together with the wall ids.
			if(elem["id"].AsInt > objNumb) {objNumb = elem["id"].AsInt;}
		}
		
		// pavimenti
		loaddata = sections["Pavimenti"];
		for (int i=0; i < loaddata.Count; i++) {
			elem = loaddata[i];
			// leggo i vertici
			Vector2[] vert = new Vector2[elem["vertici"].Count];
			for(int v=0;v<vert.Length;v++) {vert[v] = new Vector2(elem["vertici"][v]["x"].AsFloat,elem["vertici"][v]["y"].AsFloat);}
			// creo un array temporaneo di mymat
			mymat[] themat = new mymat[3] {new mymat(), new mymat(), new mymat()};
			// metto i valori in themat
			themat[0].tex_diff = elem["texture"]["f"].Value; themat[1].tex_diff = elem["texture"]["r"].Value; themat[2].tex_diff = elem["texture"]["s"].Value;
			// aggiungo gli altri attributi
			for(int c=0; c<3;c++) {
				themat[c].texrot = elem["texrot"][c].AsInt;
				themat[c].colore = new Color32((byte)elem["colori"][c]["r"].AsFloat,(byte)elem["colori"][c]["g"].AsFloat,(byte)elem["colori"][c]["b"].AsFloat,(byte)FindReflectTexture(themat[c].tex_diff));
				if(themat[c].tex_diff.Contains("u_")) {themat[c].texsize = new Vector2(elem["texsize"][c]["x"].AsFloat,elem["texsize"][c]["y"].AsFloat);}
				else {themat[c].texsize=FindSizeTexture(themat[c].tex_diff);}
			}
			// The height is passed as an int, while dati.ysize below keeps it as a float.
			GameObject pavim = CreaPavim(elem["name"].Value,vert,elem["alto"].AsInt,themat);
			pavim.isStatic = true;
			// Floors are tagged PAVIMENTO on layer 8; ceilings use the same builder with SOFFITTO
			// on layer 9.
			pavim.tag="PAVIMENTO"; pavim.layer=8;
			data dati = pavim.GetComponent<data>();
			dati.mat=themat;
            dati.posizione = new Vector3(elem["pos"][0].AsFloat, elem["pos"][1].AsFloat, elem["pos"][2].AsFloat);
			dati.xsize=elem["lungo"].AsFloat; dati.ysize=elem["alto"].AsFloat; dati.zsize=elem["spesso"].AsFloat; dati.daterra=elem["daterra"].AsInt;
			dati.nome=elem["name"].Value;
			dati.floortype = elem["floortype"].Value;
			dati.tipo="PAVIM"; dati.id=elem["id"].AsInt;
			if(elem["nota"].Value.Length > 0) {dati.nota=System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(elem["nota"].Value));}
			dati.bloccato = elem["lock"].AsBool;
			dati.structural = elem["structural"].AsBool;
			dati.hasceil = elem["hasceiling"].AsBool;
			// trasformazioni
			for(int t=0;t<pavim.GetComponent<Renderer>().sharedMaterials.Length;t++) {
				pavim.GetComponent<Renderer>().sharedMaterials[t] = FloorMat;
				pavim.GetComponent<Renderer>().sharedMaterials[t].color = dati.mat[t].colore;
				pavim.GetComponent<Renderer>().sharedMaterials[t].SetFloat("_Shininess", dati.mat[t].colore.a/255f);
				pavim.GetComponent<Renderer>().sharedMaterials[t].mainTexture = FindTexture(dati.mat[t].tex_diff);
				if(dati.mat[t].colore.a == 0) {pavim.GetComponent<Renderer>().sharedMaterials[t].shader = Shader.Find("Diffuse");}
			}
            // Rotation is stored only after the materials are set. Position and rotation are then
            // applied, and skew comes last and only when non-zero, so a saved skew of 0 skips the
            // func calls.
            dati.rotazione = new Vector3(elem["rotazx"].AsFloat, elem["rotaz"].AsFloat, elem["rotazz"].AsFloat);
			dati.xskew=elem["xskew"].AsFloat; dati.zskew=elem["zskew"].AsFloat;
            pavim.transform.position=dati.posizione; pavim.transform.eulerAngles=dati.rotazione;
			if(dati.xskew != 0) {func.SkewByX(pavim,dati.xskew);}
			if(dati.zskew != 0) {func.SkewByZ(pavim,dati.zskew);}
		}
		
		// soffitti
		loaddata = sections["Soffitti"];
		// Same steps as floors, differing only in tag, layer, tipo and the absence of floortype.
		for (int i=0; i < loaddata.Count; i++) {
			elem = loaddata[i];
			// leggo i vertici
			Vector2[] vert = new Vector2[elem["vertici"].Count];
			for(int v=0;v<vert.Length;v++) {vert[v] = new Vector2(elem["vertici"][v]["x"].AsFloat,elem["vertici"][v]["y"].AsFloat);}
			// creo un array temporaneo di mymat
			mymat[] themat = new mymat[3] {new mymat(), new mymat(), new mymat()};
			// metto i valori in themat
			themat[0].tex_diff = elem["texture"]["f"].Value; themat[1].tex_diff = elem["texture"]["r"].Value; themat[2].tex_diff = elem["texture"]["s"].Value;
			// aggiungo gli altri attributi
			for(int c=0; c<3;c++) {
				themat[c].texrot = elem["texrot"][c].AsInt;
				themat[c].colore = new Color32((byte)elem["colori"][c]["r"].AsFloat,(byte)elem["colori"][c]["g"].AsFloat,(byte)elem["colori"][c]["b"].AsFloat,(byte)FindReflectTexture(themat[c].tex_diff));
				if(themat[c].tex_diff.Contains("u_")) {themat[c].texsize = new Vector2(elem["texsize"][c]["x"].AsFloat,elem["texsize"][c]["y"].AsFloat);}
				else {themat[c].texsize=FindSizeTexture(themat[c].tex_diff);}
			}
			GameObject pavim = CreaPavim(elem["name"].Value,vert,elem["alto"].AsInt,themat);
			pavim.isStatic = true;
			pavim.tag="SOFFITTO"; pavim.layer=9;
			data dati = pavim.GetComponent<data>();
			dati.mat=themat;
            dati.posizione = new Vector3(elem["pos"][0].AsFloat, elem["pos"][1].AsFloat, elem["pos"][2].AsFloat);
			dati.xsize=elem["lungo"].AsFloat; dati.ysize=elem["alto"].AsFloat; dati.zsize=elem["spesso"].AsFloat; dati.daterra=elem["daterra"].AsInt;
			dati.nome=elem["name"].Value;
			dati.tipo="SOFFIT"; dati.id=elem["id"].AsInt;
			if(elem["nota"].Value.Length > 0) {dati.nota=System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(elem["nota"].Value));}
			dati.bloccato = elem["lock"].AsBool;
			dati.structural = elem["structural"].AsBool;
			dati.hasceil = elem["hasceiling"].AsBool;
			// trasformazioni
			for(int t=0;t<pavim.GetComponent<Renderer>().sharedMaterials.Length;t++) {
				pavim.GetComponent<Renderer>().sharedMaterials[t] = FloorMat;
				pavim.GetComponent<Renderer>().sharedMaterials[t].color = dati.mat[t].colore;
				pavim.GetComponent<Renderer>().sharedMaterials[t].SetFloat("_Shininess", dati.mat[t].colore.a/255f);
				pavim.GetComponent<Renderer>().sharedMaterials[t].mainTexture = FindTexture(dati.mat[t].tex_diff);
				if(dati.mat[t].colore.a == 0) {pavim.GetComponent<Renderer>().sharedMaterials[t].shader = Shader.Find("Diffuse");}
			}
            dati.rotazione = new Vector3(elem["rotazx"].AsFloat, elem["rotaz"].AsFloat, elem["rotazz"].AsFloat);
			dati.xskew=elem["xskew"].AsFloat; dati.zskew=elem["zskew"].AsFloat;
            pavim.transform.position=dati.posizione; pavim.transform.eulerAngles=dati.rotazione;
			if(dati.xskew != 0) {func.SkewByX(pavim,dati.xskew);}
			if(dati.zskew != 0) {func.SkewByZ(pavim,dati.zskew);}
		}

		// missingmodels is checked after the preloads and the first sections have run, and the
		// warning is shown only to superadmin. The non-short-circuit & evaluates both sides.
		if(missingmodels.Length>0 & superadmin) {
			warntitle = "MISSING MODELS";
			warnmessage= "Mancano i seguenti modelli:\n" + missingmodels;
			SetSelector("warn");
		}
		
		
		// furnishing
		loaddata = sections["Arredo"];
		// JsonCurrItem holds the library description of the current model, read on each pass.
		JSONNode JsonCurrItem = new JSONNode();
		for (int i=0; i < loaddata.Count; i++) {
			elem = loaddata[i];
			JsonCurrItem = GiveMeModelJson(elem["resource"].Value);
			// A null model description skips the entry entirely, so its id does not count toward
			// objNumb.
			if(JsonCurrItem != null) {
				// A copy of the library object is instantiated and activated, leaving the library
				// object itself untouched.
				GameObject obj = Instantiate<GameObject>(findinlibrary(elem["resource"].Value));
				obj.isStatic = true;
				obj.SetActive(true);
				obj.tag = "ARREDO"; obj.layer = 11;
				// The default layer 11 is overridden when the save holds a layer value other than
				// empty or "null". The child loop near the end resets it to 11 if the object has
				// any children.
				if(elem["layer"].Value != string.Empty & elem["layer"].Value != "null") {obj.layer = elem["layer"].AsInt;}
				data dati = obj.AddComponent<data>();
				// extra is JSON stored inside a string field, so it is parsed on its own.
				JSONNode extrajson = JSON.Parse(JsonCurrItem["extra"].Value);
				if(extrajson != null) {
					if(extrajson["sound"].Value != string.Empty & extrajson["sound"].Value != "null") {
						AudioSource audio = obj.AddComponent<AudioSource>(); audio.loop = extrajson["loop"].AsBool; audio.playOnAwake = false;
						// audio clip
						if(FindAudio(extrajson["sound"].Value) == null) {StartCoroutine(LoadAudio(obj,extrajson["sound"].Value));}
						else {audio.clip = FindAudio(extrajson["sound"].Value);}
						obj.AddComponent<UnityEngine.EventSystems.EventTrigger>();
					}
					if(extrajson["colorize"].Value != string.Empty & extrajson["colorize"].Value != "null") {dati.obj_colorable = extrajson["colorize"].AsBool;}
					if(extrajson["texturize"].Value != string.Empty & extrajson["texturize"].Value != "null") {dati.obj_texturizable = extrajson["texturize"].AsBool;}
				}
				if(JsonCurrItem["variants"].Value != string.Empty & JsonCurrItem["variants"].Value != "null") {
					dati.obj_hasvariants = true;
					dati.variantnumb = elem["variant"].AsInt;
					ApplyArredoVariant(obj,JSON.Parse(JsonCurrItem["variants"].Value).AsArray,dati.variantnumb);
				}
				// materialize applies the saved materiali array only when the model allows colour
				// or texture changes.
				if(dati.obj_colorable | dati.obj_texturizable) {materialize(obj,elem["materiali"].AsArray);}
				// nota: a volte trasformazioni non funzionano se lo script dei dati non e' prima dell'assegnzione delle variabili
	            obj.transform.position = new Vector3(elem["pos"][0].AsFloat, elem["pos"][1].AsFloat, elem["pos"][2].AsFloat);
	            obj.transform.eulerAngles = new Vector3(elem["rotazx"].AsFloat, elem["rotaz"].AsFloat, elem["rotazz"].AsFloat);
	            // The display name comes from the model's Title_<lang> field.
	            dati.obj_resource=elem["resource"].Value; dati.nome=JsonCurrItem["Title_" + lang].Value; dati.id=elem["id"].AsInt; dati.tag="ARREDO"; dati.tipo=elem["tipo"].Value;
	            // Teleports take their name from the save instead, with either wording replaced by
	            // the localized Loc["64"] text, and their colour from the saved color array with
	            // alpha 1. Shadows, probes and motion vectors are turned off on their renderer.
	            if(isteleport(obj)) {
					dati.nome = elem["nome"].Value; dati.nome = dati.nome.Replace("Teletrasporto",Loc["64"].Value); dati.nome = dati.nome.Replace("Teleport",Loc["64"].Value);
					obj.GetComponent<Renderer>().material.color = new Color(elem["color"][0].AsFloat,elem["color"][1].AsFloat,elem["color"][2].AsFloat,1f);
					obj.GetComponent<Renderer>().receiveShadows = false; obj.GetComponent<Renderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off; obj.GetComponent<Renderer>().reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off; obj.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off; obj.GetComponent<Renderer>().motionVectors = false;
				}
	            // The object name is "<id>-<name>", for example "12-Sofa".
	            obj.name=dati.id+"-"+dati.nome;
				if(elem["nota"].Value.Length > 0) {dati.nota=System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(elem["nota"].Value));}
				// A collision value of "null" is normalised to empty.
				dati.obj_collider=JsonCurrItem["collision"].Value; if (dati.obj_collider == "null") {dati.obj_collider = string.Empty;}
				// The box collider's center and size come from CalcBounds over the object as
				// already placed.
				obj.AddComponent<BoxCollider>(); BoxCollider thecoll = obj.GetComponent<BoxCollider>(); Bounds thebounds = CalcBounds(obj); thecoll.center = thebounds.center; thecoll = obj.GetComponent<BoxCollider>(); thebounds = CalcBounds(obj); thecoll.size = thebounds.size;
				// "M" swaps the box for a MeshCollider, an empty value keeps the box but disables
				// it, and any other value keeps the box active.
				if(dati.obj_collider == "M") {DestroyImmediate(obj.GetComponent<BoxCollider>()); obj.AddComponent<MeshCollider>();}
				if(dati.obj_collider == string.Empty) {obj.GetComponent<BoxCollider>().enabled = false;}
				// ok la collisione va ricalcolata per le trasformazioni fatte dopo l'aggiunta del box, per il resize in lato z devo riadattarla forzatamente ai valori,,
	            dati.posizione=obj.transform.position; dati.rotazione=obj.transform.eulerAngles; dati.daterra=elem["daterra"].AsInt; dati.xsize=elem["lungo"].AsFloat; dati.ysize=elem["alto"].AsFloat; dati.zsize=elem["spesso"].AsFloat;
	            dati.bloccato = elem["lock"].AsBool;
	            // Model flags stored as ints count as true for any non-zero value.
	            dati.obj_snaptoobj = (JsonCurrItem["objsnap"].AsInt == 0 ? false : true); dati.obj_snaptowall = (JsonCurrItem["wallsnap"].AsInt == 0 ? false : true); dati.obj_repeatable = (JsonCurrItem["objrepeatable"].AsInt == 0 ? false : true);
	            dati.obj_over=JsonCurrItem["obj_over"].Value; dati.obj_resizable=JsonCurrItem["obj_resizable"].Value;
	            dati.ripetiz = elem["ripetiz"].AsInt; dati.obj_anim=JsonCurrItem["animation"].Value;
	            dati.luce = (JsonCurrItem["light"].AsInt == 0 ? false : true);
				// Mode "1" scales x and y from the saved sizes divided by 100, so 200 by 150 gives
				// a scale of (2, 1.5, 1). A reflect value of 0 picks Transparent/Diffuse, while
				// 128 picks Transparent/Specular with a shininess of about 0.502.
				if(dati.obj_resizable == "1") {
                    obj.transform.localScale=new Vector3(dati.xsize/100f, dati.ysize/100f, 1f);
					if(elem["texture"].Value != "2") {obj.GetComponent<Renderer>().material.mainTexture = FindTexture(elem["texture"].Value); dati.mat[0].tex_diff = elem["texture"].Value;}
					int thereflex = FindReflectTexture(elem["texture"].Value);
					if(thereflex > 0) {obj.GetComponent<Renderer>().material.shader=Shader.Find("Transparent/Specular"); obj.GetComponent<Renderer>().material.SetFloat("_Shininess",(thereflex/255f));}
					else {obj.GetComponent<Renderer>().material.shader=Shader.Find("Transparent/Diffuse");}
				}
				// Modes 2 to 5 take the saved scale vector, but only when its first component is
				// present.
				if((dati.obj_resizable == "2" | dati.obj_resizable == "3" | dati.obj_resizable == "4" | dati.obj_resizable == "5") & elem["scale"][0].Value != string.Empty) {
					obj.transform.localScale = new Vector3(elem["scale"][0].AsFloat, elem["scale"][1].AsFloat, elem["scale"][2].AsFloat);
				}
				// oggetti ripetibili come i recinti o le ringhiere
				if(dati.obj_repeatable & dati.ripetiz > 0) {
					// The number of copies is round(ripetiz / xsize) - 1, because the original
					// counts as the first piece. For example, ripetiz 500 and xsize 100 give 4
					// copies at local x 1, 2, 3 and 4 units, and a ratio that rounds to 1 gives
					// none.
					int numripetiz = Mathf.RoundToInt(dati.ripetiz/dati.xsize)-1;
					GameObject[] ringhiera = new GameObject[numripetiz];
					for(int c=0; c<numripetiz;c++) {
						ringhiera[c] = Instantiate<GameObject>(findinlibrary(dati.obj_resource));
						ringhiera[c].SetActive(true);
						ringhiera[c].isStatic = true;
						ringhiera[c].transform.localPosition = obj.transform.position + (new Vector3(dati.xsize/100f,0f,0f)*(c+1));
						ringhiera[c].transform.rotation = obj.transform.rotation;
						ringhiera[c].AddComponent<BoxCollider>();
                        ringhiera[c].name = dati.nome + "Coll" + (c+1);
						// After parenting, the local position is set again so each offset runs
						// along the parent's own x axis, replacing the world position set above.
						// Each copy gets its own BoxCollider and a name of the form <name>Coll<n>.
						ringhiera[c].transform.parent = obj.transform;
						ringhiera[c].layer = 11; ringhiera[c].tag = "ARREDO";
						ringhiera[c].transform.localPosition = Vector3.zero + (new Vector3(dati.xsize/100f,0f,0f)*(c+1));
					}
				}
				if(dati.luce) {
					obj.AddComponent<UnityEngine.EventSystems.EventTrigger>();
					// An existing Light on child 0 is reused; otherwise a new child is made at the
					// parent's origin. Either way it is renamed MIA LUCE.
					GameObject luce; if(obj.transform.childCount > 0 && obj.transform.GetChild(0).GetComponent<Light>()) {luce = obj.transform.GetChild(0).gameObject;}
					else {luce = new GameObject("Lampadina"); luce.AddComponent<Light>(); luce.transform.parent = obj.transform; luce.transform.localPosition = Vector3.zero;}
					luce.name = "MIA LUCE";
					dati.luce_type = elem["luce_type"].Value; dati.luce_intensity = elem["luce_intensity"].AsFloat; dati.luce_range = elem["luce_range"].AsFloat; dati.luce_angle = elem["luce_angle"].AsFloat; dati.luce_color = new Color(elem["luce_colorr"].AsFloat,elem["luce_colorg"].AsFloat,elem["luce_colorb"].AsFloat,1f);
					// attributi da funzione
					// posizione luce
					luce.GetComponent<Light>().shadowStrength=0.7f;
					float posx = 0; float posy = 0; float posz = 0;
					float rotx = 0; float roty = 0; float rotz = 0;
					// light_pos holds six comma-separated numbers parsed with the invariant
					// culture, so it must contain all six. For example, "0,2.5,0,90,0,0" places
					// the light at (0, 2.5, 0) rotated (90, 0, 0).
					if(JsonCurrItem["light_pos"].Value != string.Empty) {
						string[] pos = JsonCurrItem["light_pos"].Value.Split(',');
						posx = float.Parse(pos[0], CultureInfo.InvariantCulture); posy = float.Parse(pos[1], CultureInfo.InvariantCulture); posz = float.Parse(pos[2], CultureInfo.InvariantCulture);
						rotx = float.Parse(pos[3], CultureInfo.InvariantCulture); roty = float.Parse(pos[4], CultureInfo.InvariantCulture); rotz = float.Parse(pos[5], CultureInfo.InvariantCulture);
						luce.transform.localPosition = new Vector3(posx, posy, posz); luce.transform.localEulerAngles = new Vector3(rotx, roty, rotz);
					}
					// caratteristiche luce
					if(dati.luce_type=="Spot") {luce.GetComponent<Light>().type = LightType.Spot; if(dati.luce_angle != 0) {luce.GetComponent<Light>().spotAngle = dati.luce_angle;}}
					if(dati.luce_type=="Point") {luce.GetComponent<Light>().type = LightType.Point;}
					if(dati.luce_intensity != 0) {luce.GetComponent<Light>().intensity = dati.luce_intensity;}
					if(dati.luce_range != 0) {luce.GetComponent<Light>().range = dati.luce_range;}
					if(dati.luce_color != new Color(0f,0f,0f,1f)) {luce.GetComponent<Light>().color = dati.luce_color;}
					// spegni luce su load
					luce.layer = 11;
					// Lights are built switched off, with hard shadows and a bias of 0.01.
					luce.GetComponent<Light>().enabled=false; luce.GetComponent<Light>().shadows = LightShadows.Hard; luce.GetComponent<Light>().shadowBias=0.01f;
				}
				
				// When the first entry targets "main" or has no target, one Animator for that
				// entry goes on the root and the other entries are ignored. Otherwise each entry
				// is matched by name against direct children only, and each match gets an Animator
				// with its controller loaded from Resources under animations/.
				JSONNode animjson = JSON.Parse(JsonCurrItem["animation"].Value);
				if(animjson != null) {
					if(animjson["anim"].Count != 0) {
						dati.obj_anim = JsonCurrItem["animation"].Value;
						if(animjson["anim"][0]["obj"].Value == "main" | animjson["anim"][0]["obj"].Value == string.Empty) {
							Animator testanim = obj.AddComponent<Animator>(); testanim.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController> ("animations/"+animjson["anim"][0]["animator"].Value); obj.AddComponent<UnityEngine.EventSystems.EventTrigger>();
						}
						else {
							for(int a=0;a<animjson["anim"].Count;a++) {
								for(int o=0;o<obj.transform.childCount;o++) {if(obj.transform.GetChild(o).name == animjson["anim"][a]["obj"].Value) {
										Animator testanim = obj.transform.GetChild(o).gameObject.AddComponent<Animator>(); testanim.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController> ("animations/"+animjson["anim"][a]["animator"].Value); obj.AddComponent<UnityEngine.EventSystems.EventTrigger>();
								}}
							}
						}
					}
				}
				// GetComponentsInChildren includes the object itself, so the root and its active
				// descendants all get layer 11 and tag ARREDO whenever there is at least one
				// child.
				if(obj.transform.childCount > 0) {Transform[] subchild = obj.GetComponentsInChildren<Transform>();
					foreach (Transform t in subchild) {t.gameObject.layer=11; t.gameObject.tag="ARREDO";}
				}
				// Only furniture that was actually built raises objNumb.
				if(elem["id"].AsInt > objNumb) {objNumb = elem["id"].AsInt;}
			}
		}
		
		// plants
		loaddata = sections["Impianti"];
		// Each Impianti entry is a flat array with six numbers per segment (x1, y1, z1, x2, y2,
		// z2), so 12 numbers make two lines. Index i also picks the name, material and list from
		// impiantiname, impiantimat and lineeimpianti, so the entry order must match those arrays.
		for (int i=0; i < loaddata.Count; i++) {
			elem = loaddata[i];
			for (int j=0; j < elem.Count; j=j+6) {
				Vector3 punto1 = new Vector3(elem[j].AsFloat,elem[j+1].AsFloat,elem[j+2].AsFloat);
				Vector3 punto2 = new Vector3(elem[j+3].AsFloat,elem[j+4].AsFloat,elem[j+5].AsFloat);
				// The line name is the plant name plus the current count in its list, so the third
				// segment is named "<name>_2". Each segment is a Discrete line of two points, and
				// its visibility follows showplants.
				currline = new Vectrosity.VectorLine(impiantiname[i] + "_" + lineeimpianti[i].Count, new List<Vector3>{punto1,punto2}, null, linewidth, Vectrosity.LineType.Discrete);
				currline.material = impiantimat[i];
				lineeimpianti[i].Add(currline);
				currline.Draw3DAuto();
				currline.active = showplants;
				haveplants = true;
			}
		}
		// currline is a field, and it is reset so that the last loaded segment is not left in it.
		currline = null;
		
		// zoccolini
		loaddata = sections["Zoccolini"];
		// Each skirting entry's fields go straight to MakeZocc, with the colour alpha fixed at 0
		// and the parent given as an id. Its id counts toward objNumb.
		for (int i=0; i < loaddata.Count; i++) {
			elem = loaddata[i];
            int zid = elem["id"].AsInt;
            string zmodel = elem["resource"].Value;
            bool pleft = elem["left"].AsBool; bool pright = elem["right"].AsBool;
            Vector3 zpos = new Vector3(elem["pos"][0].AsFloat, elem["pos"][1].AsFloat, elem["pos"][2].AsFloat);
            float yrot = elem["yrot"].AsFloat; float xsize = elem["size"].AsFloat; float daterra = elem["daterra"].AsInt; Color32 zcolor = new UnityEngine.Color32((byte)elem["color"][0].AsInt,(byte)elem["color"][1].AsInt,(byte)elem["color"][2].AsInt,0); int pwall = elem["parent"].AsInt;
			MakeZocc(zmodel,zid,xsize,daterra,zpos,yrot,zcolor,pwall,pleft,pright);
			if(zid > objNumb) {objNumb = zid;}
		}

		// avatar
		loaddata = sections["Avatar"];
		// The observer gets the saved position, but only its y rotation is restored from
		// AvatarRot.
		osservatore.transform.position = new Vector3(loaddata[0].AsFloat,loaddata[1].AsFloat,loaddata[2].AsFloat);
		osservatore.transform.eulerAngles = new Vector3(0,sections["AvatarRot"].AsFloat,0);
		
		// settings
		loaddata = sections["Settings"];
		// A default floor of "0" is replaced by "1".
		strDefFloor = loaddata["deffloor"].Value; if(strDefFloor == "0") {strDefFloor = "1";}
		// The sun rotation is stored in sunrotation and applied with z fixed at 0.
		sunrotation = new Vector3(loaddata["sole"][0].AsFloat,loaddata["sole"][1].AsFloat,0); sole.transform.eulerAngles = sunrotation;
		
		// objNumb ends one above the highest id, so walls 3 and 7 with furniture 5 give 8.
		objNumb++;
		logmessage = string.Empty;
		inload = false;
		// The library is cleared only after every furniture copy has been instantiated from it.
		ClearLibrary();
		// PulsanteVirtual runs last, after inload has been cleared.
		PulsanteVirtual();
	}

}
