/*
 * Keeps scene objects and their attached data component in step, clears the whole scene, and tells
 * whether the mouse is over the top GUI strip. UpData reads transform, mesh bounds and scale into
 * currdata, which the other methods also use. Which source sets each size depends on the object's
 * tag, tipo and obj_resizable code, and later steps overwrite earlier ones. UpInfo goes the other
 * way, writing a stored colour onto the wall material. Initialize destroys tagged objects, runtime
 * textures, audio and plant lines, then resets selection, project and loading state.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;
using System;

public partial class click : MonoBehaviour {

    //Update DATA
    public void UpData(GameObject oggetto) {
        if (oggetto != null && oggetto.GetComponent<data>() != null) {
            currdata = oggetto.GetComponent<data>();
            currdata.posizione = oggetto.transform.position;
            // Only the yaw is rounded, to three decimals: 89.99987 becomes RoundToInt(89999.87) =
            // 90000, then 90.0.
            currdata.rotazione = new Vector3(oggetto.transform.eulerAngles.x,                   Mathf.RoundToInt(oggetto.transform.eulerAngles.y * 1000f) / 1000f, oggetto.transform.eulerAngles.z);

            // daterra is the height in centimetres. For PAVIM and ZOCCOLINO it adds the ysize
            // stored before this call, because sizes are only recomputed further down.
            if (currdata.tipo != "PAVIM" && currdata.tipo != "ZOCCOLINO") {
                currdata.daterra = Mathf.RoundToInt(oggetto.transform.position.y * 100);
            }
            else {
                currdata.daterra = Mathf.RoundToInt(oggetto.transform.position.y * 100 + currdata.ysize);
            }
            if (oggetto.tag == "MURO" && currdata.tipo != "ROUNDWALL") {
                Bounds box = oggetto.GetComponent<MeshFilter>().mesh.bounds;
                currdata.xsize = box.size.x * 100;
                currdata.ysize = box.size.y * 100;
                currdata.zsize = box.size.z * 100;
            }
            // Floors and ceilings need a renderer with at least three materials, each with a main
            // texture. Their colours and texture names are copied, and their sizes keep the values
            // set above.
            if (currdata.tipo == "PAVIM" || currdata.tipo == "SOFFIT") {
                currdata.drawquote = false;
                currdata.mat[0].colore = oggetto.GetComponent<Renderer>().materials[0].color;
                currdata.mat[0].tex_diff = oggetto.GetComponent<Renderer>().materials[0].mainTexture.name;
                currdata.mat[1].colore = oggetto.GetComponent<Renderer>().materials[1].color;
                currdata.mat[1].tex_diff = oggetto.GetComponent<Renderer>().materials[1].mainTexture.name;
                currdata.mat[2].colore = oggetto.GetComponent<Renderer>().materials[2].color;
                currdata.mat[2].tex_diff = oggetto.GetComponent<Renderer>().materials[2].mainTexture.name;
                currdata.nome = oggetto.name;
            }
            else {
                if (currdata.obj_resizable == "1") {
                    Vector3 temp = oggetto.transform.lossyScale;
                    currdata.xsize = (temp.x) * 100;
                    currdata.ysize = (temp.y) * 100;
                    currdata.zsize = (temp.z) * 100;
                }

                if (oggetto.GetComponent<MeshFilter>() && currdata.obj_resizable != "1") {
                    Bounds box = oggetto.GetComponent<MeshFilter>().mesh.bounds;
                    // Bounds are turned into centimetres rounded to one decimal: 0.83456 gives
                    // 83.456, then 834.56, which rounds to 835 and becomes 83.5.
                    currdata.xsize = Mathf.Round(box.size.x * 100 * 10) / 10;
                    currdata.ysize = Mathf.Round(box.size.y * 100 * 10) / 10;
                    currdata.zsize = Mathf.Round(box.size.z * 100 * 10) / 10;
                }
                else {
                    // Used when the object has no MeshFilter or its resizable code is "1"; the
                    // size then comes from CalcBounds.
                    Bounds box = CalcBounds(oggetto);
                    currdata.xsize = Mathf.Round(box.size.x * 100 * 10) / 10;
                    currdata.ysize = Mathf.Round(box.size.y * 100 * 10) / 10;
                    currdata.zsize = Mathf.Round(box.size.z * 100 * 10) / 10;
                }

                // Code "2" replaces all three bounds sizes with world scale times 100, so a scale
                // of 1.2 gives 120. Codes "3", "4" and "5" replace only x, y or z and keep the
                // bounds for the other axes.
                if (currdata.obj_resizable == "2") {
                    Vector3 temp = oggetto.transform.lossyScale;
                    currdata.xsize = temp.x * 100;
                    currdata.ysize = temp.y * 100;
                    currdata.zsize = temp.z * 100;
                }
                if (currdata.obj_resizable == "3") {
                    Vector3 temp = oggetto.transform.lossyScale;
                    currdata.xsize = (temp.x) * 100;
                }
                if (currdata.obj_resizable == "4") {
                    Vector3 temp = oggetto.transform.lossyScale;
                    currdata.ysize = (temp.y) * 100;
                }
                if (currdata.obj_resizable == "5") {
                    Vector3 temp = oggetto.transform.lossyScale;
                    currdata.zsize = (temp.z) * 100;
                }
            }
            // Runs last, so a ZOCCOLINO-tagged object ends up with position, height and rotation
            // taken relative to its parent rather than the world.
            if (oggetto.tag == "ZOCCOLINO") {
                Bounds box = oggetto.GetComponent<MeshFilter>().mesh.bounds;
                currdata.ysize = Mathf.Round(box.size.y * 100 * 10) / 10;
                currdata.zsize = Mathf.Round(box.size.z * 100 * 10) / 10;
                currdata.posizione = oggetto.transform.localPosition;
                currdata.daterra = Mathf.RoundToInt(oggetto.transform.localPosition.y * 100);
                currdata.rotazione = oggetto.transform.localEulerAngles;
            }
            
        }
    }

    //Update Info
    public void UpInfo(GameObject oggetto) {
        if (oggetto != null) {
            // currdata is replaced even when the object has no data component. A wall then fails
            // at the colour read.
            currdata = oggetto.GetComponent<data>();
            if (oggetto.tag == "MURO" && currdata.tipo != "STAIR")
                if (oggetto.GetComponent<MeshRenderer>().sharedMaterials.Length > 5)
                    oggetto.GetComponent<MeshRenderer>().sharedMaterials[5].color = currdata.mat[5].colore;
        }
    }

    //INITIALIZATE THE SCENE
    public void Initialize() {
        mylog += "Initialize()\n";
        strDefFloor = "1";

        player.GetComponent<CharacterController>().enabled = false;
        desktop.transform.position = new Vector3(0, -0.002F, 0);
        desktop.SetActive(false);
        MainCam.clearFlags = CameraClearFlags.SolidColor;

        missingmodels = string.Empty;
        // Objects under all six tags are gathered and destroyed. Unity removes them at the end of
        // the frame, not at once.
        var templist = new System.Collections.ArrayList();
        templist.AddRange(GameObject.FindGameObjectsWithTag("MURO"));
        templist.AddRange(GameObject.FindGameObjectsWithTag("ARREDO"));
        templist.AddRange(GameObject.FindGameObjectsWithTag("PAVIMENTO"));
        templist.AddRange(GameObject.FindGameObjectsWithTag("SOFFITTO"));
        templist.AddRange(GameObject.FindGameObjectsWithTag("ZOCCOLINO"));
        templist.AddRange(GameObject.FindGameObjectsWithTag("ICONA"));
        foreach (GameObject destroyobject in templist) {
            UnityEngine.Object.Destroy(destroyobject);
        }
        templist.Clear();

        objNumb = 1;
        current = null;
        currdata = null;
        osservatore.transform.position = new Vector3(0, 0.5F, 0);
        SetSelector(string.Empty);
        // Runtime-loaded textures must be destroyed by hand. Each list is cleared afterwards so it
        // keeps no destroyed entries.
        for (int i = 0; i < ExtTextures.Count; i++) {
            Destroy(ExtTextures[i]);
        }
        ExtTextures.Clear();
        for (int i = 0; i < UsrTextures.Count; i++) {
            Destroy(UsrTextures[i]);
        }
        UsrTextures.Clear();
        ClearLibrary();
        for (int i = 0; i < ModTextures.Count; i++) {
            Destroy(ModTextures[i]);
        }
        ModTextures.Clear();
		for (int i = 0; i < audiolist.Count; i++) {
			Destroy(audiolist[i]);
		}
		audiolist.Clear();
        
        JSONModelAssets = new SimpleJSON.JSONArray();
        JSONInfissiAssets = new SimpleJSON.JSONArray();
        JSONZoccAssets = new SimpleJSON.JSONArray();
        JSONExtTextures = new SimpleJSON.JSONArray();
        JSONUserTextures = new SimpleJSON.JSONArray();

        //IMPIANTI
        for (int i=0; i < maximpianti; i++) {
            impiantivisibility[i] = true;
            VectorLine.Destroy(lineeimpianti[i]);
            lineeimpianti[i].Clear();
        }
        currline = null;
        haveplants = false;
        showplants = false;

        SelectNone();
        haveloaded = false;
        pname = string.Empty;
        fileid = string.Empty;
        owner = string.Empty;
        // Unloading unused assets and then collecting frees the memory of the textures and objects
        // destroyed above.
        Resources.UnloadUnusedAssets();
        GC.Collect();
        logmessage = string.Empty;
        // Zeroing loadstep and progress puts loading back at its first step.
        loadstep = 0;
        progress = 0;
    }

    public bool IsInGuiVirtual() {
        // Input.mousePosition starts at the bottom-left, so y is flipped to GUI coordinates, which
        // start at the top-left.
        Vector2 mouseposition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        // The strip is (5 + nbsize) tall, scaled. With nbsize 40 and ratio 1 it is 45 px. With the
        // main menu hidden, the strip is only twice that wide.
        virtualguirect = new Rect(0, 0, scrw * resizeRatio.x, (5 + nbsize) * resizeRatio.y);
        if (!showmain) virtualguirect = new Rect(0, 0, (5 + nbsize) * resizeRatio.x *2f, (5 + nbsize) * resizeRatio.y);
        // Returns false only when the pointer is on screen and outside the strip. A pointer off
        // screen counts as over the GUI.
        if (!(virtualguirect.Contains(mouseposition)) && new Rect(0, 0, Screen.width, Screen.height).Contains(mouseposition)) return false;
        return true;
    }
}
