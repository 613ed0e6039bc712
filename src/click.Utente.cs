/*
 * Runs the lower HUD message box, the user's login state against a REST backend, the stored
 * settings in PlayerPrefs, the project-list and picture downloads, and touch scrolling of the
 * loader strip, all on fields shared across the partial class. SetHUD fills HUDString, HUDIcon,
 * HUDTime and the position fields. GUIHUD draws that box and clears it once HUDDuration has
 * passed. login stores the user prefs and starts CheckForLoggedinAndSetQuality, which waits on
 * getuserinfo for restresponse, reads or resets the settings, and ends in UpdateSettings, which
 * pushes them onto the camera, the lights, QualitySettings and the joysticks.
 * WaitForRequestFriendPic reads the fbid values from filelist and fills friendpiclist, which
 * GiveMeFriendPic searches.
 */
using System;
using System.Collections;
using UnityEngine;
using SimpleJSON;
using CodeStage.AdvancedFPSCounter;

public partial class click : MonoBehaviour {
	/// <summary>
	/// Sizes the box from the measured HUDString plus room for the icon, and places it either at a
	/// default spot or at hudxpos/hudypos. After drawing it, it clears the message once HUDDuration
	/// seconds have passed since the last SetHUD.
	/// </summary>
	public void GUIHUD() // LOWER HUD
	{
		// Holds the icon width plus a 5-pixel gap, and the icon height. With no icon it stays
		// zero, so the sums below leave the icon out.
		var icona = Vector2.zero;
		if (HUDIcon)
		{
			icona = new Vector2(HUDIcon.width + 5,HUDIcon.height);
		}
		

		
		GUI.skin = nuova;
		GUI.backgroundColor = new Color(1,1,1,0.5f);
		GUI.contentColor = cgui;
		
		// Example: text measuring 100x20, a 32x32 icon and margin 5 give mainwidth 100+10+37=147
		// and mainheight max(30,37)=37, so the group is 157x47.
		float mainwidth = StileHUD.CalcSize(new GUIContent(HUDString)).x+10+icona.x;
		float mainheight = Mathf.Max(StileHUD.CalcSize(new GUIContent(HUDString)).y+10,icona.y+margin);
		float groupwidth = mainwidth + margin*2;
		float groupheight = mainheight + margin*2;
		
		Rect grupposizione;
		// Only the pair 0,0 selects the default placement: centred horizontally, with its bottom
		// 20 units above scrh. Any other pair, even with one coordinate zero, is placed by
		// position.
		if(hudxpos==0 & hudypos==0)
		{
			grupposizione = new Rect((int)((scrw-groupwidth)/2),(int)(scrh-groupheight-20),groupwidth,groupheight);	
		}
		else
		{
		// Dividing by resizeRatio turns screen-pixel positions into the scaled GUI space that
		// AutoResize sets up. The y term works out to scrh - hudypos/resizeRatio.y - mainheight/2,
		// so the position counts upward from the bottom of the screen.
		grupposizione = new Rect((int)(hudxpos/resizeRatio.x),(int)(scrh-(hudypos+mainheight/2*resizeRatio.y)/resizeRatio.y),groupwidth,groupheight);
			
		}
		
		
		
		
		GUI.BeginGroup(grupposizione);
		GUI.Box(new Rect(0,0,grupposizione.width,grupposizione.height),string.Empty);
		if (HUDIcon)
		{
			// The icon is drawn tinted black, then the tint goes back to cgui so the label keeps
			// its usual colour.
			GUI.color = Color.black;
			GUI.DrawTexture(new Rect(margin,margin,HUDIcon.width,HUDIcon.height),HUDIcon);
			GUI.color = cgui;
		}
		GUI.Label(new Rect(margin+icona.x,margin,mainwidth-icona.x,mainheight),HUDString,StileHUD);
		GUI.EndGroup();
		
		
		// Restores the colours so later GUI calls don't inherit the half-transparent box
		// background.
		GUI.backgroundColor = cgui;
		GUI.contentColor = cstandard;
		
		
		if ((Time.time - HUDTime)>HUDDuration)
		{
			ClearHUD();	
		}
	}
	/// <summary>
	/// duration is in seconds. A non-empty icon name loads a texture from the "icone" resources
	/// folder, and if nothing is found Resources.Load returns null, so no icon is drawn. An empty
	/// name drops any previous icon.
	/// </summary>
	public void SetHUD(string what,int duration = 2,float thehudxpos= 0, float thehudypos = 0, string icon = "")
	{
		
		if(icon!=string.Empty)
		{
			HUDIcon = Resources.Load<Texture2D>("icone/" + icon);
		}
		else
		{
		HUDIcon = null;
		}
		// Fractional positions are truncated, and 0,0 keeps the default placement in GUIHUD.
		hudxpos = (int)thehudxpos;
		hudypos = (int)thehudypos;
		HUDDuration = duration;
		HUDTime = Time.time;
		HUDString = what;
	}
	public void ClearHUD()
	{
		HUDString = string.Empty;
		HUDIcon = null;
	}
	public void PrintLog(string what)
	{
		mylog = mylog + "**>" + what + "\n";
	}
	/// <summary>
	/// Every libreria entry except the one named defzoccid is destroyed. The list is cleared only
	/// after the loop, so the indexes stay valid while destroying, and it is then reseeded with
	/// defzoccGO so it never ends empty.
	/// </summary>
	public void ClearLibrary()
	{
		mylog = mylog + "ClearLibrary()\n";
		for(int i=0;i<libreria.Count;i++)
		{
			if(libreria[i].name != defzoccid)
			{
				DestroyImmediate(libreria[i]);
			}
		}
		libreria.Clear();
		
		
		libreria.Add(defzoccGO);
	}
	
	/// <summary>
	/// When the "loggedin" key exists, reloads the stored credentials, waits for the server's user
	/// info and decides the login state. It then loads the settings if the stored prefs version
	/// matches prefsver, or wipes them and applies defaults. It finishes with an optional greeting
	/// and UpdateSettings.
	/// </summary>
	public IEnumerator CheckForLoggedinAndSetQuality()
	{
		if(PlayerPrefs.HasKey("loggedin"))
		{			
			bool verificationsent = bool.Parse(PlayerPrefs.GetString("verificationmail","false"));
			username = PlayerPrefs.GetString("user");
			password = PlayerPrefs.GetString("pass");
			// Waits for getuserinfo, which assigns restresponse only on a successful request, so
			// after a network error the line below reads whatever restresponse already held.
			yield return StartCoroutine(getuserinfo());
			if(restresponse["response"].AsBool)
			{
				wronglogin = string.Empty;
				userdata = restresponse["data"];
				// Access is granted when verified > 0, or when verified is 0 and verifiedDay is at
				// most 15. For example, verified 0 with verifiedDay 16 falls to the else branch.
				if(userdata["verified"].AsInt>0 | (userdata["verified"].AsInt==0 & userdata["verifiedDay"].AsInt<=15))
				{
					isloggedin = true;
					utente = userdata["token"].Value;
					superadmin = userdata["superadmin"].Value!="0";
					// Name fields equal to the literal text "null" count as missing, and the
					// username is shown instead.
					if(userdata["first_name"].Value!="null" & userdata["last_name"].Value!="null")
					{
						realname = userdata["first_name"].Value + " " + userdata["last_name"].Value;
					}
					else
					{
						realname = username;
					}
				}
				else
				{
					isloggedin = false;
					// An unverified account that is still enabled is disabled and then mailed. One
					// already disabled is mailed only if the stored "verificationmail" flag isn't
					// true. Both send without the dialog.
					if(userdata["enabled"].Value!="0")
					{
						SetHUD((string)Loc["99"],8);
						yield return StartCoroutine(disableaccount());
						yield return StartCoroutine(sendverificationmail(false));
					}
					else
					{
						SetHUD((string)Loc["100"],8);
						if(!verificationsent)
						{
							yield return StartCoroutine(sendverificationmail(false));
						}
					}
				}
				
			}
			else
			{
				SetHUD((string)Loc["101"],8);
			}
			
		}
		//Setting Graphic
		string tmpstring = string.Empty;
		int tmpint = 0;
		float tmpfloat = 0;
		
		
		//controllo quale versione di prefs
		tmpfloat = PlayerPrefs.GetFloat("prefsver",0f);
		
		// The stored version must equal prefsver exactly. A missing key reads as 0 and so takes
		// the reset branch.
		if(tmpfloat == prefsver)
		{
			
			mylog = mylog + "**Verione PREFS: " + prefsver + "\n";
			
			tmpstring = PlayerPrefs.GetString("avatarlight");
			// For each text flag, an empty value means the key is absent and the default shown
			// applies. Any other text goes through bool.Parse, which throws unless it reads as
			// true or false.
			avatarlight = tmpstring==string.Empty ? true : bool.Parse(tmpstring);
			
			tmpstring = PlayerPrefs.GetString("sunshadow");
			sunshadow = tmpstring==string.Empty ? false : bool.Parse(tmpstring);
			
			tmpstring = PlayerPrefs.GetString("enhanced");
			enhanced = tmpstring==string.Empty ? false : bool.Parse(tmpstring);
			
			tmpstring = PlayerPrefs.GetString("SSAO");
			SSAO = tmpstring==string.Empty ? false : bool.Parse(tmpstring);
			
			tmpstring = PlayerPrefs.GetString("FXAA");
			FXAA = tmpstring==string.Empty ? false : bool.Parse(tmpstring);
			
			tmpstring = PlayerPrefs.GetString("SMAA");
			SMAA = tmpstring==string.Empty ? false : bool.Parse(tmpstring);
			
			HWAA = PlayerPrefs.GetInt("HWAA",0);
			
			tmpstring = PlayerPrefs.GetString("movingsky");
			movingsky = tmpstring==string.Empty ? false : bool.Parse(tmpstring);
			
			tmpstring = PlayerPrefs.GetString("candela");
			candela = tmpstring==string.Empty ? false : bool.Parse(tmpstring);
			
			tmpstring = PlayerPrefs.GetString("FPS");
			FPS = tmpstring==string.Empty ? false : bool.Parse(tmpstring);
			
			// Here the missing-key default is passed as "true", so the empty check only matters
			// for a key stored as an empty string.
			tmpstring = PlayerPrefs.GetString("aniso","true");
			aniso = tmpstring==string.Empty ? false : bool.Parse(tmpstring);
			
			PLN = PlayerPrefs.GetInt("PLN",3);
			
			tmpstring = PlayerPrefs.GetString("fpslimit");
			fpslimit = tmpstring==string.Empty ? true : bool.Parse(tmpstring);
			
			tmpstring = PlayerPrefs.GetString("inverthand");
			inverthand = tmpstring==string.Empty ? false : bool.Parse(tmpstring);
			
			tmpstring = PlayerPrefs.GetString("navchoiceenabled");
			navchoiceenabled = tmpstring==string.Empty ? false : bool.Parse(tmpstring);
			// The stored navmode is honoured only while navchoiceenabled is true; otherwise it is
			// forced to 1.
			if(navchoiceenabled)
			{
				navmode = PlayerPrefs.GetInt("navmode",1);
			}
			else
			{
				navmode = 1;
			}
			
			tmpint = PlayerPrefs.GetInt("microtutlevel",0);
			microtutlevel = tmpint;
			// A stored level below 3 restarts at 0. For example, 2 becomes 0, while 3 or more is
			// kept.
			if(microtutlevel<3)
			{
				microtutlevel = 0;
			}
			// For these integer flags, only the exact value 1 counts as true.
			tmpint = PlayerPrefs.GetInt("nocache",0);
			mylog = mylog + "*NoCache= " + tmpint.ToString() + "\n";
			nocache = tmpint==1;
			
			tmpint = PlayerPrefs.GetInt("clearcache",0);
			mylog = mylog + "*Clearcache= " + tmpint.ToString() + "\n";
			clearcache = tmpint==1;
			
			tmpint = PlayerPrefs.GetInt("clearall",0);
			mylog = mylog + "*Clearall= " + tmpint.ToString() + "\n";
			clearall = tmpint==1;
			
			tmpstring = PlayerPrefs.GetString("showtut");
			showtut = tmpstring==string.Empty ? true : bool.Parse(tmpstring);
			
			tmpstring = PlayerPrefs.GetString("tut1viewed");
			tut1viewed = tmpstring==string.Empty ? false : bool.Parse(tmpstring);
			
			tmpstring = PlayerPrefs.GetString("tut2viewed");
			tut2viewed = tmpstring==string.Empty ? false : bool.Parse(tmpstring);
			
			tmpstring = PlayerPrefs.GetString("tut3viewed");
			tut3viewed = tmpstring==string.Empty ? false : bool.Parse(tmpstring);
			
			tmpint = PlayerPrefs.GetInt("debugmode",0);
			debugmode = tmpint==1;
			
			tmpstring = PlayerPrefs.GetString("rated");
			rated = tmpstring==string.Empty ? false : bool.Parse(tmpstring);
			
			joyhaxis = PlayerPrefs.GetInt("joyhaxis",1);
			joyvaxis = PlayerPrefs.GetInt("joyvaxis",1);
			
			
			//Localization
			string oldlang = lang;
			// Without a stored language, an Italian system gives "it" and anything else gives
			// "en". LoadLang is started without waiting, and only when the value changed.
			lang = PlayerPrefs.GetString("lang",Application.systemLanguage==SystemLanguage.Italian? "it" : "en");
			if(lang!=oldlang)
			{
				StartCoroutine(LoadLang(lang));
			}
			
			
		}
		else
		{
			
			mylog = mylog + "**VERSIONE PREFS TROVATA:" + tmpfloat + " doveva essere " + prefsver + "\n";
			
			// skipintro is read before DeleteAll and then written back, so it alone survives the
			// wipe.
			int skipintro = PlayerPrefs.GetInt("skipintro",0);	// la scelta fatta nell'intro resta
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetInt("skipintro",skipintro);
			PlayerPrefs.Save();
			
			// These defaults match the missing-key fallbacks above. clearcache, clearall,
			// debugmode and lang keep their in-memory values.
			avatarlight = true;
			sunshadow = false;
			enhanced = false;
			SSAO = false;
			FXAA = false;
			SMAA = false;
			HWAA = 0;
			movingsky = false;
			candela = false;
			FPS = false;
			aniso = true;
			PLN = 3;
			fpslimit = true;
			inverthand = false;
			navchoiceenabled = false;
			navmode = 1;
			showtut = true;
			tut1viewed = false;
			tut2viewed = false;
			tut3viewed = false;
			microtutlevel = 0;
			nocache = false;
			
			rated = false;
			joyhaxis = 1;
			joyvaxis = 1;
			
			
		}
		
		
		if(isloggedin)
			SetHUD(Loc["40"] + " " + realname,3);
		
		// Runs in both branches, so the scene always reflects the values just loaded or reset.
		UpdateSettings();
		
		
		yield return null;
	}
	 
	/// <summary>
	/// Depends on a scene object named "avatarlight" and on SSAOEffect, FXAA and SMAA components on
	/// MainCam; GameObject.Find or GetComponent returning null would throw here. The cache actions
	/// below are one-shot flags, and WriteDefPrefs runs after any wipe they cause.
	/// </summary>
	public void UpdateSettings()
	{
		
		GameObject.Find("avatarlight").GetComponent<Light>().enabled = avatarlight;
		sole.GetComponent<Light>().shadows = sunshadow ? LightShadows.Hard : LightShadows.None;
		// Deferred lighting and HDR are switched together by the single enhanced flag.
		MainCam.renderingPath = enhanced ? RenderingPath.DeferredLighting : RenderingPath.Forward;
		MainCam.hdr = enhanced;
		MainCam.GetComponent<SSAOEffect>().enabled = SSAO;
		MainCam.GetComponent<FXAA>().enabled = FXAA;
		MainCam.GetComponent<SMAA>().enabled = SMAA;
		
		QualitySettings.antiAliasing = HWAA;
		
		AFPSCounter.Instance.OperationMode = FPS ? OperationMode.Normal : OperationMode.Disabled;
		
		QualitySettings.anisotropicFiltering = aniso ? AnisotropicFiltering.ForceEnable : AnisotropicFiltering.Disable;
		
		QualitySettings.pixelLightCount = PLN;
		
		// fpslimit set to true caps the frame rate at 30, and false allows 60.
		Application.targetFrameRate = fpslimit ? 30 : 60;
		
		InvertJoystick(inverthand);
		SetupNavigation();
		
		// Resets both the field and the stored key, so the clean doesn't repeat on the next load.
		if(clearcache)
		{
			CacheClean();
			clearcache = false;
			WritePrefs("clearcache",0);
		}
		
		// Runs after the clearcache block, so with both flags set the cache is cleaned twice.
		// logout then removes its keys from the freshly wiped prefs.
		if(clearall)
		{
			CacheClean();
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
			clearcache = false;
			clearall = false;
			WritePrefs("clearcache",0);
			logout();
		}
		WriteDefPrefs();
		
		
	}
	/// <summary>
	/// With docheck set, the check coroutine fetches the user info again and reapplies the
	/// settings.
	/// </summary>
	public void login(bool docheck = true)
	{
		WriteUserPrefs();
		if(docheck)
			StartCoroutine(CheckForLoggedinAndSetQuality());
	}
	/// <summary>
	/// Clears the in-memory credentials and deletes the stored login, tutorial and navmode keys
	/// through the "remove" value of WritePrefs; each call saves immediately.
	/// </summary>
	public void logout()
	{
		
		isloggedin = false;
		superadmin = false;
		username = string.Empty;
		password = string.Empty;
		
		WritePrefs("loggedin","remove");
		WritePrefs("user","remove");
		WritePrefs("pass","remove");
		WritePrefs("usertoken","remove");
		WritePrefs("userdata","remove");
		WritePrefs("navmode","remove");
		WritePrefs("showtut","remove");
		WritePrefs("tut1viewed","remove");
		WritePrefs("tut2viewed","remove");
		WritePrefs("tut3viewed","remove");
		
		utente = string.Empty;
		realname = string.Empty;
		
		SetHUD("Logged Out",2);
	}
	/// <summary>
	/// Uses the same verification rule as CheckForLoggedinAndSetQuality. On success, login(true)
	/// stores the prefs and starts a second user-info request through the check coroutine.
	/// Rejections set wronglogin for the login form, while transport errors go to DisplayWWWError.
	/// </summary>
	public IEnumerator getuserinfoandlogin()
	{
		WWWForm form = new WWWForm();
		form.AddField("email",username);
		form.AddField("password",password);
		WWW www = new WWW( "https://backend.example/rest/services.php?m=get_info_user",form);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			var response = JSON.Parse(www.text);
			if(response["response"].AsBool)
			{
				wronglogin = string.Empty;
				userdata = response["data"];
				if(userdata["verified"].AsInt>0 | (userdata["verified"].AsInt==0 & userdata["verifiedDay"].AsInt<=15))
				{
					utente = userdata["token"].Value;
					
					superadmin = userdata["superadmin"].Value!="0";
					
					SetSelector(string.Empty);
					
					login(true);
				}
				else
				{
					if(userdata["enabled"].Value!="0")
					{
						wronglogin = (string)Loc["59"];
						yield return StartCoroutine(disableaccount());
					}
					else
					{
						resendemail = true;
						wronglogin = (string)Loc["122"];
					}
					
				}
			}
			else
			{
				wronglogin = (string)Loc["123"];
			}
		}
		else
		{
			DisplayWWWError(www.error);
		}
		
	}
	/// <summary>
	/// Only stores the parsed body in restresponse; the caller reads it after yielding on this
	/// coroutine.
	/// </summary>
	public IEnumerator getuserinfo()
	{
		WWWForm form = new WWWForm();
		form.AddField("email",username);
		form.AddField("password",password);
		WWW www = new WWW( "https://backend.example/rest/services.php?m=get_info_user",form);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			restresponse = JSON.Parse(www.text);
				
		}
		else
		{
			DisplayWWWError(www.error);
		}
		
	}
	/// <summary>
	/// A rejected request shows the server's "error" field; success only raises resendemail.
	/// </summary>
	public IEnumerator disableaccount()
	{
		WWWForm form = new WWWForm();
		form.AddField("email",username);
		form.AddField("password",password);
		WWW www = new WWW( "https://backend.example/rest/services.php?m=disable_account",form);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			var responseNE = JSON.Parse(www.text);
			if(responseNE["response"].AsBool)
			{
				resendemail = true;
					
			}
			else
			{
				DisplayWWWError(responseNE["error"].Value);
			}
		}
		else
		{
			DisplayWWWError(www.error);
		}
		
	}
	/// <summary>
	/// Registers with regpass and regtypology. The password returned by the server replaces
	/// password, and the full login flow is awaited before the message is shown. On rejection,
	/// username2 is cleared and movefocus is set.
	/// </summary>
	public IEnumerator newaccount()
	{
		WWWForm form = new WWWForm();
		form.AddField("email",username);
		form.AddField("password",regpass);
		form.AddField("typology",regtypology);
		WWW www = new WWW( "https://backend.example/rest/services.php?m=new_account",form);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			var response = JSON.Parse(www.text);
			if(response["response"].AsBool)
			{
				password = response["password"].Value;
				yield return StartCoroutine(getuserinfoandlogin());
				
				
				DisplayMessage((string)Loc["89"],(string)Loc["88"]);
			}
			else
			{
				wronglogin = (string)Loc["90"];
				movefocus = true;
				username2 = string.Empty;
			}
		}
		else
		{
			DisplayWWWError(www.error);
		}
	}
	/// <summary>
	/// Success clears the credentials and the form state, and stores "verificationmail" as true,
	/// which CheckForLoggedinAndSetQuality checks before resending. display false suppresses the
	/// dialog.
	/// </summary>
	public IEnumerator sendverificationmail(bool display = true)
	{
		WWWForm form = new WWWForm();
		form.AddField("email",username);
		form.AddField("password",password);
		WWW www = new WWW( "https://backend.example/rest/services.php?m=send_verification_mail",form);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			var response = JSON.Parse(www.text);
			if(response["response"].AsBool)
			{	
				username = string.Empty;
				username2 = string.Empty;
				password = string.Empty;
				wronglogin = string.Empty;
				resendemail = false;
				
				WritePrefs("verificationmail","true");
				
				if(display)
				{
					DisplayMessage((string)Loc["103"],(string)Loc["102"]);
				}
			}
			else
			{
				DisplayWWWError(response["error"].Value);
			}
		}
		else
		{
			DisplayWWWError(www.error);
		}
	}
	/// <summary>
	/// The project id resolved from the share token is written to both ftl and newftl.
	/// </summary>
	public IEnumerator getidfromsharing(string token)
	{
		WWWForm form = new WWWForm();
		form.AddField("token",token);
		WWW www = new WWW( "https://backend.example/rest/services.php?m=get_id_share",form);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			var response = JSON.Parse(www.text);
			if(response["response"].AsBool)
			{
				ftl = response["data"]["id_users_project"].Value;
				newftl = ftl;
			}
			else
			{
				DisplayWWWError((string)Loc["86"]);
			}
		}	
		else
		{
			DisplayWWWError(www.error);
		}
		
		
		www.Dispose();
	}
	
	public IEnumerator WaitForRequestListFile()
	{
		// Set before the request, so it is already true while the download is pending, and it
		// stays true on failure.
		filelistloaded = true;
		string url = "https://backend.example/rest/services.php?m=list_project";
		string param = "&unity=" + utente;
		WWW www = new WWW( url + param );
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			JSONNode tmpjson = JSON.Parse(www.text);
			// An empty "response" field means the body itself is the project array. Anything else
			// yields an empty list with previewcaricate set to true.
			if(tmpjson["response"].Value==string.Empty)
			{
				filelist = tmpjson.AsArray;
				previewcaricate = false;
			}
			else
			{
				filelist = new JSONArray();
				previewcaricate = true;
			}
		}
		else
		{
			DisplayWWWError(www.error);
		}
		
		www.Dispose();
		
	}
		
	/// <summary>
	/// fatal adds a skull prefix and sets warntype to "fatal". The message is shown by switching
	/// the selector to "warn".
	/// </summary>
	public void DisplayMessage(string messaggio = "",string titolo = "",bool fatal = false)
	{
		string prefix = string.Empty;
		warntype = string.Empty;
		if(fatal)
		{
			prefix = "☠ ";
			warntype = "fatal";
		}
		warnmessage = prefix + messaggio;
		warntitle = titolo;
		logmessage = string.Empty;
		
		SetSelector("warn");
		
	}
	/// <summary>
	/// Empties the previews and the list, unloads unused assets, forces a collection, and resets
	/// both loading flags.
	/// </summary>
	public void ZapFileList()
	{
		
		if(debugmode)
			mylog = mylog + "ZapFileList()\n";
		pnglist = new Texture2D[0];
		filelist = new JSONArray();
		Resources.UnloadUnusedAssets();
		GC.Collect();
		previewcaricate = false;
		filelistloaded = false;
	}
	/// <summary>
	/// pnglist must already hold index i. The texture is named after its URL, with clamp wrapping
	/// and trilinear filtering.
	/// </summary>
	public IEnumerator WaitForRequestPNG(WWW www,int i)
	{
		
		
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			pnglist[i] = www.textureNonReadable;
			pnglist[i].name = www.url;
			pnglist[i].wrapMode = TextureWrapMode.Clamp;
			pnglist[i].filterMode = FilterMode.Trilinear;
		}
		else
		{
			DisplayWWWError(www.error);
		}
		www.Dispose();

	}
	/// <summary>
	/// Collects the distinct fbid values from filelist, then for each one asks the Graph API for
	/// the picture URL and downloads the image, one at a time. If the first request fails, the URL
	/// stays empty, the second request fails, and a copy of cornice is used instead, named after
	/// the fbid.
	/// </summary>
	public IEnumerator WaitForRequestFriendPic()
	{
		ArrayList amiciunici = new ArrayList();
		foreach(JSONNode amico in filelist)
		{
			if(!amiciunici.Contains(amico["fbid"].Value))
			{
				amiciunici.Add(amico["fbid"].Value);
			}
			
		}
		foreach(string fbid in amiciunici)
		{
			string facebookpicture = string.Empty;
			WWW www = new WWW( "https://graph.facebook.com/" + fbid + "/picture?height=60&type=normal&width=60&redirect=false");
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				JSONNode tmpjson = JSON.Parse(www.text);
				facebookpicture = tmpjson["data"]["url"].Value;
			}
			
			www.Dispose();
				
			www = new WWW( facebookpicture);
			yield return www;
				
			
			
			
			
			
			
			
			if (string.IsNullOrEmpty(www.error))
			{
				// x and y run from -30 to 29 around the centre, and pixels with x²+y² < 29² are
				// copied. For example, (28,0) gives 784 < 841 and is copied, while (29,0) gives
				// 841 and becomes transparent white.
				Texture2D newpic = new Texture2D(60,60,TextureFormat.ARGB32,false);
				newpic.name = fbid;
				var returnedpic = www.texture;
				
				
				for(int x = -30; x<30;x++)
				{
					for(int y = -30; y<30;y++)
					{
						if(x*x+y*y<(30-1)*(30-1))
						{
							newpic.SetPixel(x+30,y+30,returnedpic.GetPixel(x+30,y+30));
						}
						else
						{
							newpic.SetPixel(x+30,y+30,new Color(1,1,1,0));	
						}
						
						// cornice must be a readable texture at least 60x60. Its alpha brightens
						// the pixel by adding white in proportion.
						Color tmpcornice = cornice.GetPixel(x+30,y+30);
						if(tmpcornice.a >0)
						{
							newpic.SetPixel(x+30,y+30,newpic.GetPixel(x+30,y+30)+(Color.white*tmpcornice.a));
	
							
						}
						
						
					}
				}
				newpic.Apply();
				Destroy(returnedpic);
				
				friendpiclist.Add(newpic);
			}
			else
			{
				
				Texture2D returnedpic = Instantiate(cornice);
				returnedpic.name = fbid;
				friendpiclist.Add(returnedpic);
			}
			www.Dispose();
			
				
				
			
			
		}

	}
	/// <summary>
	/// Searches linearly, so the last texture with a matching name wins. The new 4x4 placeholder
	/// has an empty name, so when nothing matches the "icone/userpic" resource is returned.
	/// </summary>
	public Texture2D GiveMeFriendPic(string name)
	{
		Texture2D retpic = new Texture2D(4,4);
		foreach(Texture2D onepic in friendpiclist)
		{
			if(onepic.name == name)
			{
				retpic = onepic;	
			}
		}
		
		if(retpic.name!=string.Empty)
		{
			return retpic;
		}
		else
		{
			Texture2D fakepic = Resources.Load<Texture2D>("icone/userpic");
			return fakepic;	
		}
		
	}
	/// <summary>
	/// The value "remove" deletes the key instead of storing it. Every overload saves at once.
	/// </summary>
	public void WritePrefs(string key, string value)
	{
		if(value!="remove")
			PlayerPrefs.SetString(key,value);
		else
			PlayerPrefs.DeleteKey(key);
			
		PlayerPrefs.Save();
	}
	public void WritePrefs(string key, int value)
	{
		PlayerPrefs.SetInt(key,value);
		PlayerPrefs.Save();
	}
	public void WritePrefs(string key, float value)
	{
		PlayerPrefs.SetFloat(key,value);
		PlayerPrefs.Save();
	}
	public void DeletePrefs()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
	}
	public Vector3 ToRest(Vector3 point) {

			return new Vector3(point.x,0,point.z); // force y to 0 and keep the x, z value
	}

	/// <summary>
	/// Scales the GUI matrix from a design resolution to the screen. For example, a design of
	/// 1280x720 on a 1920x1080 screen gives resizeRatio 1.5,1.5, which GUIHUD also uses to convert
	/// positions.
	/// </summary>
	public void AutoResize ( int screenWidth , int screenHeight  ) {

		resizeRatio = new Vector2(Screen.width/(float)screenWidth, Screen.height/(float) screenHeight);
		GUI.matrix=Matrix4x4.TRS (Vector3.zero,Quaternion.identity,new Vector3(resizeRatio.x,resizeRatio.y,1f));
	}
	public void InvertJoystick(bool setting)
	{
		// true anchors the rotation stick at the bottom-left and the movement stick at the
		// bottom-right, shifted 200 units left; false swaps them.
		if(setting)
		{
			rotjoy.GetComponent<RectTransform>().anchorMax = Vector2.zero;
			rotjoy.GetComponent<RectTransform>().anchorMin = Vector2.zero;
			rotjoy.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
			movejoy.GetComponent<RectTransform>().anchorMax = new Vector2(1,0);
			movejoy.GetComponent<RectTransform>().anchorMin = new Vector2(1,0);
			movejoy.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-200,0,0f);
		}
		else
		{
			movejoy.GetComponent<RectTransform>().anchorMax = Vector2.zero;
			movejoy.GetComponent<RectTransform>().anchorMin = Vector2.zero;
			movejoy.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
			rotjoy.GetComponent<RectTransform>().anchorMax = new Vector2(1,0);
			rotjoy.GetComponent<RectTransform>().anchorMin = new Vector2(1,0);
			rotjoy.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-200,0,0f);
		}	
	}
	public void SetupNavigation()
	{
		// The canvas is shown only in navmode 3, and only while tutmode is 0, or tutmode is 3 with
		// tutlevel above 2.
		if(navmode == 3 & (tutmode == 0 | (tutmode == 3 & tutlevel >2)))
		{
			Canv.SetActive(true);
		}
		else
		{
			Canv.SetActive(false);
		}
		if(navmode == 2)
		{
			player.GetComponentInChildren<GvrHead>().enabled = true;
			player.GetComponent<avatarscript>().onebuttonwalk = true;
		}
		else
		{
			// Outside navmode 2, head tracking and one-button walk are turned off only when vrmode
			// is false.
			if(!vrmode)
			{
				player.GetComponentInChildren<GvrHead>().enabled = false;
				player.GetComponent<avatarscript>().onebuttonwalk = false;
			}
		}
	}
	/// <summary>
	/// Pages the loader strip in cells prww+10 wide: a drag moves it, a release coasts on the
	/// averaged velocity for inertiaDuration, and between touches it eases toward the nearest cell
	/// edge. With no touches, touch keeps its last value.
	/// </summary>
	public void CheckHorizScroll()
	{
		if(loadreq)
		{
			if(Input.touchCount>0)
			{
				touch = Input.touches[0];
			}
			
			
			// Counts as ended when x is within 0.01 of a multiple of the cell width. For example,
			// with prww 190 (cell 200), x = 400.005 leaves 0.005.
			scrollended = LoaderScrollPosition.x%(prww+10)<=0.01f | LoaderScrollPosition.x%(prww+10)>=(prww+10)-0.01f;

			if(touch.phase == TouchPhase.Moved)
			{
				// Scales the finger's movement to this frame's duration. If touch.deltaTime is
				// zero the ratio is infinite or NaN, so it falls back to 1.
				float fpsRatio = Time.deltaTime/touch.deltaTime;
				if(fpsRatio == 0 || float.IsNaN(fpsRatio) || float.IsInfinity(fpsRatio))
					fpsRatio = 1f;
				Vector2 unframevel = (( touch.deltaPosition * fpsRatio))/2.5f;
				LoaderScrollPosition.x -= ((int)(unframevel.x));
				// Halving after each add keeps a running average in which the newest sample
				// carries half the weight.
				scrollVelocity += ((int)(touch.deltaPosition.x/touch.deltaTime));
				scrollVelocity = scrollVelocity/2f;
				hasscrolled = true;
			}
			if(Input.touchCount>0 && touch.phase == TouchPhase.Ended)
			{
				scrollVelocity += ((int)(touch.deltaPosition.x/touch.deltaTime));
				scrollVelocity = scrollVelocity/2f;
				timeTouchPhaseEnded = Time.time;
			}
	
			if(Input.touchCount==0)
			{
				// 0 at release and 1 after inertiaDuration, at which point velocity and
				// hasscrolled are reset.
				float timeSinceTouchPhaseEnded = (Time.time - timeTouchPhaseEnded) / inertiaDuration;
				var framevel = Mathf.Lerp(scrollVelocity,0,timeSinceTouchPhaseEnded);
				if(scrollVelocity!=0)
				{
					LoaderScrollPosition.x -= ((int)(framevel*Time.deltaTime));
					if(timeSinceTouchPhaseEnded>=1f)
					{
						scrollVelocity = 0;
						hasscrolled = false;
					}
				}
				if(!scrollended)
				{
					// Moves half the remaining distance toward the nearer cell edge on each call.
					// For example, with cell 200 and x = 450 the remainder is 50, so x goes 450,
					// 425, 413.
					if(LoaderScrollPosition.x%(prww+10)>(prww+10)/2)
					{
						LoaderScrollPosition.x += (int)((prww+10-LoaderScrollPosition.x%(prww+10))/2f);
					}
					else
					{
						LoaderScrollPosition.x -= (int)(LoaderScrollPosition.x%(prww+10)/2f);
					}
				}
				if(scrollended)
				{
					hasscrolled = false;
				}
			}

			// A finger held still cancels any coasting.
			if(Input.touchCount>0 && touch.phase == TouchPhase.Stationary)
			{
				scrollVelocity = 0;
				hasscrolled = false;
			}
			
		}
	}
}
