/*
 * Loads textures and model records for the click component from a remote REST service and from
 * Resources, and keeps them in lists that are searched by texture name. The lookup methods return
 * a cached texture, or add a 4x4 placeholder and start the loadtex coroutine to fill it. Each
 * loader coroutine downloads a JSON list, fetches each image in turn, adds it to a cache list and
 * writes its list index back into the record as UnityArrayId. Failures go through DisplayWWWError,
 * which fills the warn fields and switches the selector to "warn".
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class click : MonoBehaviour
{
    /// <summary>
    /// The placeholder is added to ModTextures before its image arrives, so a second call with the
    /// same name returns the same object and starts no second download; loadtex, reading from
    /// texturepath, fills it in later.
    /// </summary>
    public Texture2D FindInModTextureOrLoad(string name)
    {
        foreach (Texture2D modTextureCandidate in ModTextures)
        {
            if (modTextureCandidate.name == name) return modTextureCandidate;
        }
        Texture2D newModTexture = new Texture2D(4, 4) {name = name};
        ModTextures.Add(newModTexture);
        StartCoroutine(loadtex(name, newModTexture, texturepath, false));
        return newModTexture;
    }

    /// <summary>
    /// IntTextures is searched before ExtTextures, so an internal texture wins when both lists hold
    /// the name; on a miss the placeholder goes into ExtTextures and is loaded from materialpath.
    /// </summary>
    public Texture2D FindInExtTextureOrLoad(string name)
    {
        foreach (Texture2D intTextureCandidate in IntTextures)
        {
            if (intTextureCandidate.name == name) return intTextureCandidate;
        }
        foreach (Texture2D extTextureCandidate in ExtTextures)
        {
            if (extTextureCandidate.name == name) return extTextureCandidate;
        }
        Texture2D newExtTexture = new Texture2D(4, 4) {name = name};
        ExtTextures.Add(newExtTexture);
        StartCoroutine(loadtex(name, newExtTexture, materialpath, false));
        return newExtTexture;
    }

    //Testo la cache
    public Texture2D FindInTexture(string name)
    {
        // Uses the same search order as FindInExtTextureOrLoad but starts no load; null means
        // neither list holds the name.
        foreach (Texture2D intTextureCandidate in IntTextures)
        {
            if (intTextureCandidate.name == name) return intTextureCandidate;
        }
        foreach (Texture2D extTextureCandidate in ExtTextures)
        {
            if (extTextureCandidate.name == name) return extTextureCandidate;
        }
        return null;
    }

    /// <summary>
    /// Posts the id list once, replaces JSONExtTextures with the response array, then downloads
    /// each record's image one after another.
    /// </summary>
    public IEnumerator LoadExtTextures(string ids)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", ids);
        WWW texwww = new WWW("https://api.example/rest/services.php?m=object_model", form);
        yield return texwww;
        if (string.IsNullOrEmpty(texwww.error))
        {
            JSONNode jtext = JSON.Parse(texwww.text);
            JSONExtTextures = jtext.AsArray;
            for (int i = 0; i < jtext.Count; i++)
            {
                // loadstep cycles through 1..6: values below 6 go up by one and anything else
                // wraps to 1, so 3 becomes 4 and 6 becomes 1.
                if (loadstep < 6) loadstep++; else loadstep = 1;

                // When nocache is set, a random query value is appended so each request URL
                // differs.
                string url = JSONExtTextures[i]["texture"].Value + (nocache ? "?rnd=" + UnityEngine.Random.value : string.Empty);
                WWW idtex = new WWW(url);
                logmessage = string.Format(Loc["2"], i + 1, JSONExtTextures.Count);
                // With 4 records, the second pass (i = 1) gives 2/4 = 0.5; progress goes back to 0
                // after the loop.
                progress = (i + 1) / (float)jtext.Count;
                yield return idtex;
                if (string.IsNullOrEmpty(idtex.error))
                {
                    Texture2D textureResult = new Texture2D(4, 4) {name = JSONExtTextures[i]["RecId"].Value};
                    textureResult.LoadImage(idtex.bytes);
                    ExtTextures.Add(textureResult);
                    // Right after the Add, Count - 1 is this texture's index in ExtTextures; a
                    // failed download adds nothing and leaves UnityArrayId unset on that record.
                    JSONExtTextures[i]["UnityArrayId"].AsInt = ExtTextures.Count - 1;
                }
                else
                {
                    DisplayWWWError(idtex.error, true);
                }

                idtex.Dispose();
            }

            progress = 0f;
        }
        else
        {
            DisplayWWWError(texwww.error, true);
        }

        texwww.Dispose();
    }

    /// <summary>
    /// The ids are sent as the bag query parameter of a GET request rather than as a form field.
    /// </summary>
    public IEnumerator LoadUsrTextures(string ids)
    {
        string param = "&bag=" + ids;
        WWW user_tex = new WWW("https://api.example/rest/services.php?m=users_textures" + param);

        yield return user_tex;
        // An empty "[]" body or a response field of "false" is handled like a request error; the
        // server's error text is shown only to superadmin.
        if (string.IsNullOrEmpty(user_tex.error) && user_tex.text != "[]" && JSON.Parse(user_tex.text)["response"].Value != "false")
        {
            JSONArray jsonTextures = JSON.Parse(user_tex.text).AsArray;
            for (int i = 0; i < jsonTextures.Count; i++)
            {
                // Each record is appended to JSONExtTextures before its download, so a record
                // whose image fails stays in the list without UnityArrayId.
                JSONExtTextures.Add(jsonTextures[i]);

                if (loadstep < 6) loadstep++; else loadstep = 1;

                string url = jsonTextures[i]["texture"].Value + (nocache ? "?rnd=" + UnityEngine.Random.value : string.Empty);
                WWW idtex = new WWW(url);
                logmessage = string.Format(Loc["203"], i + 1, jsonTextures.Count);
                progress = (i + 1) / (float)jsonTextures.Count;
                
                yield return idtex;
                if (string.IsNullOrEmpty(idtex.error))
                {
                    Texture2D textureResult = new Texture2D(4, 4) {name = jsonTextures[i]["RecId"].Value};
                    textureResult.LoadImage(idtex.bytes);
                    UsrTextures.Add(textureResult);
                    // The texture is put in both lists, but the index written back refers to
                    // ExtTextures, not UsrTextures.
                    ExtTextures.Add(textureResult);
                    jsonTextures[i]["UnityArrayId"].AsInt = ExtTextures.Count - 1;
                }
                else
                {
                    // Failures on user textures are shown as non-fatal.
                    DisplayWWWError(idtex.error, false);
                }

                idtex.Dispose();
            }

            progress = 0f;
        }
        else
        {
            warnmessage = Loc["204"] + " " + (superadmin ? user_tex.error : string.Empty);
            warntitle = Loc["55"];
            SetSelector("warn");
        }

        user_tex.Dispose();
    }

    public IEnumerator LoadModelTextures(string ids)
    {
        // ","[0] is the char ','; each piece is both the file name under texturepath and the
        // texture name. An empty ids string yields one empty entry, which requests texturepath
        // itself.
        string[] textoload = ids.Split(","[0]);
        for (int i = 0; i < textoload.Length; i++)
        {
            if (loadstep < 6) loadstep++; else loadstep = 1;

            string url = texturepath + textoload[i] + (nocache ? "?rnd=" + UnityEngine.Random.value : string.Empty);

            WWW idtex = new WWW(url);
            logmessage = string.Format(Loc["38"], i + 1, textoload.Length);
            yield return idtex;
            if (string.IsNullOrEmpty(idtex.error))
            {
                Texture2D textureResult = new Texture2D(4, 4) {name = textoload[i]};
                textureResult.LoadImage(idtex.bytes);
                ModTextures.Add(textureResult);
            }
            else
            {
                DisplayWWWError(idtex.error, true);
            }
            idtex.Dispose();
        }
    }

    /// <summary>
    /// Returns the JSONUserTextures record whose RecId equals s; if none matches, it falls back to
    /// the first JSONIntTextures record.
    /// </summary>
    public JSONNode givemeusrtex(string s)
    {
        foreach (JSONNode jsonNode in JSONUserTextures)
        {
            if (jsonNode["RecId"].Value == s)
                return jsonNode;
        }
        return JSONIntTextures[0];

    }

    /// <summary>
    /// For each record it waits for FindOrLoadH3D to finish, then sorts the record by modelType
    /// into the model, finiture or baseboard lists; other types are only loaded. showdetails
    /// controls only the loadstep, logmessage and progress updates.
    /// </summary>
    public IEnumerator LoadModelsAndInfissi(string ids, bool showdetails)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", ids);

        WWW modwww = new WWW("https://api.example/rest/services.php?m=object_model", form);
        yield return modwww;
        if (string.IsNullOrEmpty(modwww.error))
        {
            JSONNode jtext = JSON.Parse(modwww.text);
            for (int i = 0; i < jtext.Count; i++)
            {
                if (showdetails)
                {
                    if (loadstep < 6) loadstep++; else loadstep = 1;
                }
                yield return StartCoroutine(FindOrLoadH3D(jtext[i]["RecId"].Value));
                if (showdetails)
                {
                    logmessage = string.Format(Loc["205"], i + 1, jtext.Count);
                    progress = (i + 1) / (float)jtext.Count;
                }
                if (jtext[i]["modelType"].Value == "model")
                {
                    JSONModelAssets.Add(jtext[i]);
                }
                else if (jtext[i]["modelType"].Value == "finiture")
                {
                    JSONInfissiAssets.Add(jtext[i]);
                }
                else if (jtext[i]["modelType"].Value == "baseboard")
                {
                    JSONZoccAssets.Add(jtext[i]);
                    // The baseboard whose RecId equals defzoccid is also recorded in JSONZoccDef.
                    if (jtext[i]["RecId"].Value == defzoccid)
                    {
                        JSONZoccDef.Add(jtext[i]);
                    }
                }
            }
            progress = 0f;
        }
        else
        {
            // Uses the default fatal = false, so a failed model request is not marked fatal.
            DisplayWWWError(modwww.error);
        }

        modwww.Dispose();
    }

    /// <summary>
    /// The visible text is the localized Loc["206"], and the raw error is added only for
    /// superadmin; warntype becomes "fatal" only for a fatal error and a non-superadmin user.
    /// </summary>
    public void DisplayWWWError(string errore, bool fatal = false)
    {
        string errorIcon = string.Empty;
        if (fatal) errorIcon = "☠ ";
        warnmessage = errorIcon + Loc["206"] + " " + (superadmin ? errore : string.Empty);
        warntitle = Loc["55"];
        if (fatal && !superadmin) warntype = "fatal"; else warntype = string.Empty;
        SetSelector("warn");
        logmessage = string.Empty;
    }

    /// <summary>
    /// Unlike DisplayWWWError, this shows the caller's own message and title, puts the skull on the
    /// title, also skips "fatal" in debugmode, and resets loadstep to 0.
    /// </summary>
    public void DisplayErrorWithTitle(string errore, string title, bool fatal)
    {
        string errorIcon = string.Empty;
        if (fatal) errorIcon = "☠ ";
        warnmessage = errore;
        warntitle = errorIcon + title;
        if (fatal && !debugmode && !superadmin) warntype = "fatal"; else warntype = string.Empty;
        SetSelector("warn");
        logmessage = string.Empty;
        loadstep = 0;
    }

    /// <summary>
    /// Loads the internal texture list; the response must hold at least six records, since index 5
    /// is read before the loop.
    /// </summary>
    public IEnumerator LoadIntTextures(string ids)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", ids);

        WWW texwww = new WWW("https://api.example/rest/services.php?m=object_model", form);
        yield return texwww;
        if (string.IsNullOrEmpty(texwww.error))
        {
            JSONNode jtext = JSON.Parse(texwww.text);
            JSONIntTextures = jtext.AsArray;
            Texture2D textureResult = new Texture2D(4, 4, TextureFormat.PVRTC_RGB4, true);
            textureResult.name = JSONIntTextures[5]["RecId"].Value;
            // The texture stored is the Resources asset mytextures/6, added first, so record 5's
            // UnityArrayId points to IntTextures index Count - 1 at that moment.
            textureResult = Resources.Load<Texture2D>("mytextures/6");
            IntTextures.Add(textureResult);
            JSONIntTextures[5]["UnityArrayId"].AsInt = IntTextures.Count - 1;
            for (int i = 0; i < jtext.Count; i++)
            {
                // Increments first and wraps above 6, giving the same 1..6 cycle as the other
                // loaders.
                loadstep++;
                if (loadstep > 6) loadstep = 1;

                // The record with RecId "6" is skipped because its texture came from Resources;
                // these URLs get no nocache suffix and no progress update.
                if (JSONIntTextures[i]["RecId"].Value != "6")
                {
                    WWW idtex = new WWW(JSONIntTextures[i]["texture"].Value);
                    logmessage = string.Format(Loc["2"], i + 1, JSONIntTextures.Count);
                    yield return idtex;
                    if (string.IsNullOrEmpty(idtex.error))
                    {
                        textureResult = new Texture2D(4, 4) {name = JSONIntTextures[i]["RecId"].Value};
                        textureResult.LoadImage(idtex.bytes);
                        IntTextures.Add(textureResult);
                        JSONIntTextures[i]["UnityArrayId"].AsInt = IntTextures.Count - 1;
                    }
                    else
                    {
                        DisplayWWWError(idtex.error, true);
                    }
                    idtex.Dispose();
                }
            }
        }
        else
        {
            DisplayWWWError(texwww.error, true);
        }
        texwww.Dispose();
    }
}
