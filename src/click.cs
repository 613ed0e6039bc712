using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


using JSON = SimpleJSON.JSON;
using JSONNode = SimpleJSON.JSONNode;
using JSONArray = SimpleJSON.JSONArray;

using Vectrosity;
using System.Linq;
using System.Text;

public partial class click : MonoBehaviour 
{
	//	================================== Costanti ===========================================	//	


	private const string azurepath = "https://app.example/";
	/// <summary>
	/// The method name is appended after "m=", so every extra parameter must start with "&amp;",
	/// e.g. restpath + "load_project" + "&amp;id=42".
	/// </summary>
	private const string restpath = "https://app.example/rest/services.php?m=";
	private const string blobpath = "https://storage.example/";
	private const string texturepath = "https://storage.example/modeltextures/";
	private const string materialpath = "https://storage.example/texture/";

	private const string regpass = "REGISTRATION_SECRET_PLACEHOLDER";
	private const string regtypology = "reg_app_mobile";

    private const float linewidth 			= 1.5f;


	//	================================== Variabili globali ===================================	//	
	
	[HeaderAttribute("========== App Status ==========")]
    // Check if device is phone or Tablet
    public bool isphone;

	// Generic Notification Timer to show a HUD message without reimplementing UI
	public float HUDTime;

    // Timer for Rate Request
    public float TimeForRate, IntervalForRate;

    // Focus Only Works on UI, so as a little trick, I move between the Login, SignIn, LogOrSign Panels
    // To make sure there's a focus on the first textbox
    public bool movefocus;
    
    // Every REST request will fill this json, so we can debug any outcome easily
    private SimpleJSON.JSONNode restresponse;
    
    // When registration request is sent, the response will say if user has asked to resend
    // To avoid sending multiple requests before closing the SignIn panel
    // We add this flag, that will reset once the SignIn panel is closed
    public bool resendemail;

    // because of tutorial implemenetation, every local variable must be read from file
    private string demofile;
    private string tutfile;
    
    // Reachability flag: Start() skips the initialization when it is false
    public bool internetReady;

    // Version is given on build in Settings
    public string versione;

    // This must be incremented everytime a new settings is implemented, because this reloads an older settings
    // with the new recent ones
    public float prefsver;

    // DebugMode should return all the detailed Json error not wrapped in a simpler string
    public bool debugmode;

    // This returns either it of en based on device language, but could be overridden by a superadmin
    // through webpanel
    public string lang;

    // This changes the Free Navigation Panel, adding a Direction Choice Section that allows to user
    // to choose if going back or strafing
    public bool navchoiceenabled;

    // This activates the traslation of an existing mouse event onto a brand new touch event, 
    // useful for testing on PC
    public bool simulatetouch;


	[HeaderAttribute("==========  Loading  ===========")]
	// From the javascript (online) version, the user can go in a direct startup mode using an url that contains
	// file id to load. The "go fast" button of the webpanel gallery will do exactly the same
	public bool StartingFromUrl;

	// If true, will disable back and remove from navigation 
	public bool inload  = false;

	// This becomes true after Start() has done basic initialization
	public bool isinitialized = false;
	public bool haveloaded = false;


	// Represent the top bar info. During editing, means the open project name, in demo, means nothing
	public string pname;

	// What file to load
	public string fileid;

	// Fast load allows to continue executing and build on background while Load procedure is active
	public string ftl, newftl, tmpparam;

	// Status of Gallery list
	public bool filelistloaded;
	[HideInInspector]
	public JSONArray filelist = new JSONArray();
	public Texture2D[]  pnglist;

	// Rev Mode
	public bool LoadRevMode;
	public ArrayList friendpiclist;
	public bool previewcaricate;

	// Status of profile photos
	public bool friendpicloaded;

	public int revtoview = 0;
	
	
	[HeaderAttribute("==========   User    ===========")]
	// User vars. utente is for user input, could be either email and username,
	// owner is for private unique user identification
	public bool isloggedin = false;


	public string utente;
	public string owner;
	public bool superadmin;
	[HideInInspector]
	public JSONNode userdata;

	public string username;
	public string username2;
	public string password;
	public string realname;
	
	public string wronglogin;


	[HeaderAttribute("====== Navigation & Tutorial ======")]

	// Enable virtual reality mode on Android only
	public bool vrmode;

	// Switching between modes
	// 0-Level, 1-Avatar, 2-Flight, 3-Orbit
	public int navmode;

	// Navigation Joysticks
	public GameObject movejoy;
	public GameObject rotjoy;

	// For Inercial scrolling
	public float scrollVelocity;     // scrolling speed
	public float timeTouchPhaseEnded;// we need this for controlling the speed
	public float inertiaDuration;  // the scrolling will continue for this duration after the touch Phase Ended
	public bool hasscrolled = false; // to check if scrolling action has been already performed to provide the inertial scrolling

	// Useful for Scroll View
	private Vector2 LoaderScrollPosition, SettingsScrollPosition, VariScrollPos, MatChangeScrollPos;

	public bool scrollended;

	// Preview Sizes and Panel Sizes
	public int prww, prwh, panelw, panelh;


	// Underlying touchpoint, gearbase, square, button
	private Touch touch;

	public bool activejoystick;

	public bool showtut = false;


	public bool tut1viewed = false;
	public bool tut2viewed = false;
	public bool tut3viewed = false;


	// TutorialLevel is the actual tutorial step
	public int tutlevel = 0;
	// tutmode is used to see if we are just navigating the demo, or following the tutorial
	public int tutmode = 0;
	
	public bool joymode = false;

	public int joyhaxis;
	public int joyvaxis;

	public Vector3 punto1;
	public Vector3 punto2;

	[HeaderAttribute("======== Status & GUI  =========")]
	// Boolferoni to rule HUD appearance and process
	public bool anyrequester = false;

	public bool showmain = false;
	public bool showplants = false;
	public bool settingsreq = false;
	public bool warnreq = false;
	public bool welcomereq = false;
	public bool loginreq = false;
	public bool signinreq = false;
	public bool logorsignreq = false;
	public bool logoutreq = false;
	public bool loadreq = false;
	public bool navireq = false;
	public bool pretutorialreq = false;
	public bool microtutreq = false;
	public int  microtutlevel = 0;
	public bool sharereq = false;
	public bool ratereq = false;
	public bool vrnavireq = false;
	public bool changematreq = false;
	public bool variantsreq = false;

	// Debug Log String
	public string mylog;

	// Basic Notification. "Innesco e Cucino", Loading explainations
	public string logmessage;
	public string warnmessage;
	public string warntitle;
    public string warntype;         // undefined, info, warning, error

	// progress variable is normalized 0-100
	public float progress;


	// Notifiche Cliccabili da HUD 	
	public Rect virtualguirect, req, req2;


	// Generic global scale
	public bool scalegui;
    public float guifac;
    public float scrw, scrh, devicew, deviceh;
    public float devscrprop;

    public int nbsize, sbsize;



    // HUD Notification Vars
	public int HUDDuration;
	public string HUDString;
	public Texture2D HUDIcon;

	int hudxpos = 0, hudypos = 0;
	
	
	[HeaderAttribute("==========  Current  ==========")]


	// Element Last added to the library
	public int objNumb;
    public GameObject current = null;
	public data currdata = null;
	// Element parent
	public GameObject currinfiss = null;
	
	// Library list, assets list and missing models
	public List<GameObject> libreria;

	public List<AudioClip> audiolist;

	public string missingmodels;

	public bool ismatchangeable = false;
	public bool isvariantable = false;

	// Rect for_webgl_and_Webplayer Button
	Rect FeedbackButtonRect;
	
	public int avatartype = 0;

	// Variabili di Caricamento dell'Infisso dalla libreria
	public int loadstep = 0;
	
	Texture2D[] loadsteptex;

	public GameObject icon;
	public GameObject longpressicon;
	
	// Element selected : the top of hitted object in Selection Mode
	public string colname;
	
	// Which face user is choosing its color
	public int currface;
	
	public mymat[] tmpmat;

	// Sun Position , current and default
	Vector3	sunrotation;
	Vector3 defsunrotation;

	[HideInInspector]
	public JSONNode Loc;

	[HideInInspector]
	public JSONArray Variants;

	[HideInInspector]
	public JSONArray CapitolatoVariants;

	// JSON coming from server or from local
	private JSONArray	JSONExtTextures;
	private JSONArray	JSONIntTextures;
	private JSONArray	JSONUserTextures;
	private JSONArray	JSONModelAssets;
	private JSONArray	JSONInfissiAssets;
	private JSONArray	JSONZoccAssets;
	private JSONArray	JSONZoccDef;


	public Camera MainCam;
	public GameObject Canv;
	public GameObject player;
	public GameObject desktop, osservatore, sole;
	public GameObject 	defzoccGO;
	
	public string strDefFloor;

	public int tmphwaa;

	public string 	defzoccid;

	public Material WallMat, FloorMat, GrassMat;

	private string savebuf;
    
    public bool meshtocoll;

    Flare  myflare;

	float walltile, floortile;






	[HeaderAttribute("======== Settings =========")]
	
	public bool sunlight;
	public bool changemat;
	public bool avatarlight;
	
	public bool candela;
	public bool enhanced;
	public bool SSAO;
	public bool FXAA;
	public bool SMAA;
	public bool FPS;
	public bool sunshadow;
	public bool aniso;

	public bool movingsky;

	public int HWAA;
	public int PLN;
	
	public bool fpslimit;
    public bool inverthand;

    public bool nocache;
	public bool clearcache;
	public bool clearall;

    public bool rated;

    [HeaderAttribute("=========  Stili  =========")]
    // GUIStyles (No Button, so no circulargear)
    GUIStyle    StileHUD, StileMega, StileLog, StileNotifiche, StileLoad, BulletStyle;
	GUIStyle    StileIOS, StileCentered, StileSetting, StileInvito, StileTitolo, StileEmpty, StileVariants, StileBox, StileRadio;    


    [HeaderAttribute("=========  Materiali e Textures  =========")]
	
	// GetSkybox and GetGroundTexture
	public Material sunny, night;

	public List<Texture2D> IntTextures;
	public List<Texture2D> ExtTextures;
	public List<Texture2D> UsrTextures;
	public List<Texture2D> ModTextures;

	private string inttext;

	Texture2D 	icon_close, icon_settings, icon_flag, 
				icon_load, icon_photo, icon_shareproj, icon_share, icon_plants_on,
				icon_giorno, icon_notte, waiting, cornice,
				icon_login, icon_signin, icon_logout,
				icon_joy, icon_stap, icon_dtap, tutspot,
				togon, togoff, boxbianco;

	// Preview Scratch
	int prwsize;

	
	public float alphaval;
	public int margin, column;



	/// =================  GUI vars and Skins  ================= ///
	

	public Vector2 resizeRatio = Vector2.one;
	
	[HideInInspector]
	public GUISkin circular, squarecirc, slider, nuova;

	// cgui is selected ctolor, maincol is the YELLOW used in UI
	[HideInInspector]
	public UnityEngine.Color cgui, maincol, cstandard, csun_day, csun_night, cambientday, cambientnight, cgreen, colorset, evidcolor;

	float sunlightintens, moonlightintens;

	float pulse;

	[HeaderAttribute("========== Impianti =========")]

	public string[] impiantiname;
	JSONArray JSONImpianti;
	public bool[] impiantivisibility;
	List<VectorLine>[] lineeimpianti;
	VectorLine currline;
	Material[] impiantimat;
	int maximpianti;

	public bool haveplants;

	private void Awake() 
	{
		// Static back-reference, set first so any mymat created later can reach this component.
		// With more than one click instance, the last Awake wins.
		mymat.myclick = this;

		// Initialize lists
		CapitolatoVariants = new JSONArray();

		// GameObject.Find only returns active objects, so "icon" and "longpress" must be active in
		// the scene when Awake runs. They are hidden straight after being found.
		icon = GameObject.Find("icon");
		icon.SetActive(false);
		longpressicon = GameObject.Find("longpress");
		longpressicon.SetActive(false);

		// Initialize Test Start and End Points
		punto1 = new Vector3(-6.5f,1.2f,1.2f);
		punto2 = new Vector3(-4f,0,0.8f);


		vrmode = false;

		// Anything under 7 inches diagonal counts as a phone.
		isphone = DeviceDiagonalSizeInInches() < 7;


		joyhaxis = 1;
		joyvaxis = 1;		

		restresponse = new SimpleJSON.JSONNode();

		// default and tutorial files are no more hard-coded, Start() reads them from the language file
		demofile = "1";
		tutfile  = "2722";

		pname = string.Empty;
		owner = string.Empty;
		utente = string.Empty;

		// Time.time counts from startup, so the first rate request comes about 120 seconds in.
		IntervalForRate = 120;
		TimeForRate = IntervalForRate;


		// With layout off, Unity skips the layout pass for OnGUI, so no GUILayout calls may be
		// used in this component.
		useGUILayout = false;
		mylog += "-Internet Reachability "+ Application.internetReachability +"\n";
		mylog += "-Platform "+ Application.platform +"\n";
		mylog += "-productName "+Application.productName+"\n";
		mylog += "-systemLanguage "+Application.systemLanguage+"\n";
		mylog += "-dataPath "+Application.persistentDataPath+"\n";
		mylog += "-cachePath " + Application.temporaryCachePath +"\n";
		mylog += "-absoluteURL " + Application.absoluteURL + "\n";
		mylog += "-srcValue " + Application.srcValue + "\n";

		// it could be Url or a garbage from a zombie Predownload app
		var urlPP = PlayerPrefs.GetString("url",string.Empty);
		// Me lo tengo come Back Up, lo uso all'avvio se IntentUrl è null
		mylog += "-urlPP "+urlPP+"\n";

		// The intent is only logged here. The stored url read above is kept as a fallback.
		mylog += "-Intent "+GvrIntent.GetData()+ "\n";		

		// For robust purposes, we check Language based on systemLanguage
		// If device language is IT, we translate into Italian, otherwise, on Default EN
		lang = "en";
		
		// Any system language other than Italian falls back to English.
		if(Application.systemLanguage == SystemLanguage.Italian)
			lang = "it";


		// Initialize Stuff
		mylog += "Awake()\n";
		

		// Slots 0-5 hold load1 to load6 and slot 6 holds load0, so the index is not the number in
		// the file name.
		loadsteptex = new Texture2D[7];
		loadsteptex[0] = Resources.Load<Texture2D>("gear/load1");
		loadsteptex[1] = Resources.Load<Texture2D>("gear/load2");
		loadsteptex[2] = Resources.Load<Texture2D>("gear/load3");
		loadsteptex[3] = Resources.Load<Texture2D>("gear/load4");
		loadsteptex[4] = Resources.Load<Texture2D>("gear/load5");
		loadsteptex[5] = Resources.Load<Texture2D>("gear/load6");
		loadsteptex[6] = Resources.Load<Texture2D>("gear/load0");



		waiting = Resources.Load<Texture2D>("mytextures/waiting");
		cornice = Resources.Load<Texture2D>("mytextures/cornice60x60");




		FloorMat = Resources.Load<Material>("mymaterials/pavim");
		WallMat = Resources.Load<Material>("mymaterials/muro");
		GrassMat = Resources.Load<Material>("mymaterials/erba");


		friendpiclist = new ArrayList();
		libreria = new List<GameObject>();
		audiolist = new List<AudioClip>();

		ExtTextures = new List<Texture2D>();
		UsrTextures = new List<Texture2D>();
		IntTextures = new List<Texture2D>();
		ModTextures = new List<Texture2D>();

		Loc = new JSONNode();

		JSONExtTextures = new JSONArray();
		// Blank until result from server, full of fallback result after any kind of error
		JSONModelAssets = new JSONArray();
		JSONInfissiAssets = new JSONArray();
		JSONZoccAssets = new JSONArray();
		JSONZoccDef = new JSONArray();


		prefsver = 1.0f;


		nbsize = 64;
		sbsize = 32;
        margin = 10;
        column = 150;

        // Automatic rescaling factor
		scalegui = true;
		guifac = 1.0f;

		scrw = Screen.width;
		scrh = Screen.height;
		deviceh = Screen.height;
		devicew = Screen.width;


		// Height over width in float arithmetic: 1920x1080 gives about 1.78. A zero width gives
		// Infinity, not an exception.
		devscrprop = (deviceh)/(devicew);	// Typically, 1.714 on Galaxy S3		

		warntype = string.Empty;

		sunlight = true;

		strDefFloor = "1";

		avatartype = 0;
		avatarlight = true;		
		utente = string.Empty;




		// Get the current antialiasing level from system
		tmphwaa = QualitySettings.antiAliasing;
		
		loadstep = 0;

		walltile = 1;
		floortile = 1;
		
		objNumb = 1;
		savebuf = string.Empty;
		current = null;
		currdata = null;

		// Both start equal, so defsunrotation can restore the sun after sunrotation changes.
		defsunrotation = new Vector3(45,310,0);
		sunrotation = new Vector3(45,310,0);


		defzoccid = "700";

		inttext = "1,2,3,4,5,6";


		

		// Settings Panel Viewport setup

		prww = 480;
		prwh = 270;

		// Must come after margin is assigned, otherwise panelw uses margin's previous value.
		panelw = prww + margin + margin;
		// Built from margin and prww, so those must be set first. With the values above, panelw =
		// 480+10+10 = 500 and panelh = 44+270+10+42+10+42+10+5 = 433.
		panelh = 44 + prwh + 10 + 42 + 10 + 42 + 10 + 5;

		// Speed of Scrolling is determined by inertia duration
		inertiaDuration = 1.0f;

		alphaval = 1.0f;

		cgui = new UnityEngine.Color (1f,1f,1f,1f); 				// Color 1 : default is white

		// The yellow is 255, 193, 7 scaled to 0-1.
		maincol =  new UnityEngine.Color (1f,193/255f,7/255f,1f);			// color 2 : for skybox ambient and colors, Yellow

		cstandard = new UnityEngine.Color (0f,0f,0f,1f);				// color 2 : for skybox ambient and colors, default is black
		
		// The green color
		cgreen = new UnityEngine.Color (4/255f,153/255f,153/255f,1);

		csun_day = new UnityEngine.Color (1f,1f,1f,1f);

		csun_night = new UnityEngine.Color (0f,0f,.5f,1f);

		cambientday = new UnityEngine.Color (.55f, .55f,.55f,0f);
		cambientnight = new UnityEngine.Color (.2f,.2f,.2f,1f);

		// Highlight colors
		colorset = new UnityEngine.Color(0,1f,0,1);
		evidcolor = new UnityEngine.Color(1f,0,0,1);
		

		RenderSettings.ambientIntensity = 0.55f;

		sunlightintens = .5f;
		moonlightintens = 0.1f;

		// Get Transitional Objects (Videocamera)
		movejoy = GameObject.Find("MoveJoy");
		rotjoy = GameObject.Find("RotJoy");
		
		Canv = GameObject.Find ("Canvas");
		MainCam = GameObject.Find ("avatarcam").GetComponent<Camera>();
		player = GameObject.Find ("avatar");
		// The controller stays off until navigation needs it, so the avatar does not collide or
		// fall during setup.
		player.GetComponent<CharacterController>().enabled = false;
		// Same rule as the icons: "Osservatore" must start active or Find returns null and
		// SetActive throws.
		osservatore = GameObject.Find ("Osservatore");	

		osservatore.SetActive(false);
		
		desktop = CreaPiano(500f, 500f, "Desktop", "Untagged", 0, true);
		
		// Placed 2 mm below y=0, so it sits just under any surface at ground level.
		desktop.transform.position = new Vector3 (0f, -0.002f, 0f);
		
		desktop.GetComponent<Renderer>().material = GrassMat;
		desktop.GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off; 
		
		desktop.isStatic = true;
		desktop.SetActive(false);
		
		sole = GameObject.Find ("Sun");
		sole.GetComponent<Light>().color = csun_day;
		sole.GetComponent<Light>().intensity = sunlightintens;
		// The flare is kept in myflare and removed from the light, so it can be put back later
		// without reloading.
		myflare = sole.GetComponent<Light>().flare;
		sole.GetComponent<Light>().flare = null;

		sole.transform.eulerAngles = defsunrotation;
		
        
        // Load Skins
		circular = Resources.Load ("gui/circular") as GUISkin;
		// Skins must be loaded before the styles below, which read circular.font and
		// circular.button. A missing skin makes "as GUISkin" yield null and those reads throw.
		nuova = Resources.Load ("gui/nuova") as GUISkin;
		slider = Resources.Load ("gui/slider") as GUISkin;
		squarecirc = Resources.Load ("gui/squarecirc") as GUISkin;

		
		/// ================  GUI STYLES  ================ ///
		
		
		// hudstyle is futuratlight
		StileHUD = new UnityEngine.GUIStyle ();
		StileHUD.alignment = TextAnchor.MiddleCenter;
		StileHUD.font = Resources.Load<Font>("fonts/futuratlight");
		StileHUD.fontSize = 18;
		
		// megastyle is futuratmedium
		StileMega = new UnityEngine.GUIStyle ();
		StileMega.BaseTextColor(new UnityEngine.Color (1f,1f,1f,0.5f));
		StileMega.alignment = TextAnchor.MiddleCenter;
		StileMega.font = Resources.Load<Font>("fonts/futuratmedium");
		StileMega.fontSize = 72;
		
		StileLog = new UnityEngine.GUIStyle();
		StileLog.alignment = TextAnchor.MiddleCenter;
		StileLog.normal.textColor = UnityEngine.Color.white;
		StileLog.font = circular.font;
		
		

		StileNotifiche = new GUIStyle ();
		StileNotifiche.alignment = TextAnchor.MiddleCenter;
		StileNotifiche.Padding (-4, 0, 0, 0);
	
		StileNotifiche.font = Resources.Load<Font>("fonts/futuratlight");
		StileNotifiche.fontSize = 10;
		
		StileNotifiche.normal.background = circular.button.hover.background;
		
		StileLoad = new GUIStyle (nuova.box);
		StileLoad.alignment = TextAnchor.MiddleCenter;
		
		BulletStyle = new GUIStyle (circular.button);
		BulletStyle.alignment = TextAnchor.MiddleCenter;

		
		// iosStyle and centeredStyle are based on circula
		StileIOS = new GUIStyle ();
		
		
		StileIOS.font = circular.font;
		StileIOS.fontSize = 18;
		
		StileIOS.BaseTextColor( UnityEngine.Color.white);
		
		StileCentered = new GUIStyle ();
		
		StileCentered.font = circular.font; 
		StileCentered.fontSize = 16;
		StileCentered.alignment = TextAnchor.MiddleCenter;
		StileCentered.wordWrap = true;
		
		StileCentered.BaseTextColor(UnityEngine.Color.white);
		
		
		StileSetting = new GUIStyle ();
		StileSetting.font = circular.font;
		StileSetting.fontSize = 16;
		StileSetting.alignment = TextAnchor.MiddleLeft;
		StileSetting.wordWrap = true;
		
		StileInvito = new GUIStyle ();
		StileInvito.font = Resources.Load<Font>("fonts/futuratlight");
		StileInvito.fontSize = 18;
		StileInvito.normal.background = Resources.Load<Texture2D> ("guielem/new_win"); 
		StileInvito.hover.background = Resources.Load<Texture2D> ("guielem/new_win_hover"); 
		
		StileInvito.overflow = new RectOffset (4, 4, 4, 4);
		StileInvito.Border (5, 5, 5, 5);
		StileInvito.alignment = TextAnchor.MiddleCenter;
		
		StileTitolo = new GUIStyle ();
		StileTitolo.font = Resources.Load<Font>("fonts/futuratmedium"); // Titolo Invito
		StileTitolo.alignment = TextAnchor.MiddleCenter;

		StileEmpty = new GUIStyle();
		StileEmpty.alignment = TextAnchor.MiddleCenter;

		StileVariants = new GUIStyle();
		StileVariants.font = Resources.Load<Font>("fonts/futuratlight");
		StileVariants.fontSize = 16;
		StileVariants.wordWrap = true;
		StileVariants.alignment = TextAnchor.MiddleLeft;

		StileBox = new GUIStyle(circular.label);
		StileBox.alignment = TextAnchor.MiddleCenter; 
		StileBox.normal.background = Resources.Load<Texture2D>("mytextures/bianco");

		StileRadio = new GUIStyle();
		StileRadio.fontSize = 16;
		StileRadio.normal.background = Resources.Load<Texture2D>("guielem/flagbase");
		StileRadio.hover.background = Resources.Load<Texture2D>("guielem/flagbase_hover");


		// Load Textures
		sunny = Resources.Load("mymaterials/giorno_skybox") as Material;
		night = Resources.Load("mymaterials/notte_skybox") as Material;
		
		icon_close = Resources.Load<Texture2D>("icone/X");
		icon_load = Resources.Load<Texture2D>("icone/load1");
		icon_photo = Resources.Load<Texture2D>("icone/photo");
		icon_shareproj = Resources.Load<Texture2D>("icone/link");
		icon_plants_on = Resources.Load<Texture2D>("icone/plants_on");
		icon_share = Resources.Load<Texture2D>("icone/linkandroid");
		icon_settings = Resources.Load<Texture2D>("icone/settings");
		icon_flag = Resources.Load<Texture2D>("icone/spunta");
		icon_giorno = Resources.Load<Texture2D>("icone/day");
		icon_notte = Resources.Load<Texture2D>("icone/night");
		icon_login = Resources.Load<Texture2D>("icone/login");
		icon_signin = Resources.Load<Texture2D>("icone/signin");
		icon_logout = Resources.Load<Texture2D>("icone/logout");
		icon_joy = Resources.Load<Texture2D>("icone/joystick");
		icon_stap = Resources.Load<Texture2D>("icone/show");	
		icon_dtap = Resources.Load<Texture2D>("icone/doubletap");

		tutspot = Resources.Load<Texture2D>("mytextures/mirino");
		togon = Resources.Load<Texture2D>("guielem/toggle_on");
		togoff = Resources.Load<Texture2D>("guielem/toggle_off");

		boxbianco = Resources.Load<Texture2D>("mytextures/bianco");
		

		// Controllo se c'è un download in corso e lo lascio proseguire	
	

		if(urlPP != string.Empty)
		{
			PlayerPrefs.DeleteKey("url");
			PlayerPrefs.Save();
			// need another copy because it could also be read from Initent
			WakeupFromURL(urlPP);
		}




	}
	
	// The real Start Function
	public IEnumerator Start () 
	{
		DisableVRMode();
		
		mylog += "Start()\n";
		logmessage = "Home 3D";
		
		mylog += "  Inizializzo variabili e oggetti\n";

		// Load Language
		mylog += "  Retriving Language "+lang+"\n";
		// LoadLang must finish before Loc is read, because the demo and tutorial file ids come
		// from it.
		yield return StartCoroutine(LoadLang(lang));
		// Now That Loc is big enough, I load the filename from JSON object
		demofile = Loc["121"].Value;
		tutfile = Loc["120"].Value;


		// When internetReady is false, none of this runs and isinitialized stays false, so Update
		// does nothing for the rest of the session.
		if(internetReady)
		{
			// loadstep holds 7 for the whole initialization and goes back to 0 when it ends.
			loadstep = 7;

			yield return StartCoroutine(LoadPlants());

			// Initialize Arrays
			maximpianti = JSONImpianti.Count;
			impiantivisibility = new bool[maximpianti];
			lineeimpianti = new List<VectorLine>[maximpianti];
			impiantimat = new Material[maximpianti];

			impiantiname = new string[maximpianti];

			for(int i=0;i<maximpianti;i++)
			{
				// The title key follows the active language, e.g. "Title_it" or "Title_en".
				impiantiname[i] = (string)JSONImpianti[i]["Title_"+lang];
				impiantivisibility[i] = true;

				// Instantiate copies linemat, so setting a colour here changes one plant type and
				// never the shared asset.
				impiantimat[i] = Instantiate(Resources.Load<Material>("mymaterials/linemat"));
				// Each channel is cast from int to byte in an unchecked context, so values outside
				// 0-255 wrap instead of clamping: 256 becomes 0 and -1 becomes 255.
				impiantimat[i].color = new Color32((byte)JSONImpianti[i]["R"].AsInt,(byte)JSONImpianti[i]["G"].AsInt,(byte)JSONImpianti[i]["B"].AsInt,(byte)JSONImpianti[i]["A"].AsInt);

				lineeimpianti[i] = new List<VectorLine>();
			}


			// Read from PlayerPrefs the quality
			yield return CheckForLoggedinAndSetQuality();
			
			// Load now the second model
			mylog += "  Load default battiscopa\n";
			yield return StartCoroutine(LoadModelsAndInfissi(defzoccid,false));
			
			mylog += "  Eseguo LoadIntTextures\n";
			yield return StartCoroutine(LoadIntTextures(inttext));
			// Apply loaded Florr, Wall and Grass Materials
			FloorMat.mainTexture = FindTexture("4");
			WallMat.mainTexture = FindTexture("2");
			GrassMat.mainTexture = FindTexture("1");
			
			logmessage = string.Empty;
			loadstep = 0;

			// When all things are finished, there's nothing left to do but set the flag.
			isinitialized = true;
		}

	}
	
	// Update is called once per frame
	void Update () 
	{		

		if(isinitialized)
		{
			// Make the sky Moving
			if(movingsky)
			{
				// Not every skybox shader exposes _Rotation, so the property is checked first. The
				// step is per frame, not per second: at 60 fps the sky turns 0.48 degrees each
				// second, at 30 fps half that.
				if(RenderSettings.skybox.HasProperty("_Rotation"))
					RenderSettings.skybox.SetFloat("_Rotation",RenderSettings.skybox.GetFloat("_Rotation") + 0.008f);
			}

            // The single & operators evaluate every operand. Only the final && short-circuits. The
            // rate selector needs all of these: not rated, no panel open, no tutorial, no VR, and
            // Time.time past TimeForRate.
            if (!rated & !anyrequester & tutmode == 0 & !vrmode && Time.time - TimeForRate > 0)
            {
                SetSelector("rate");
            }


			// StartingFromUrl is cleared before anything else, so this branch runs once per
			// request. StopAllCoroutines stops every coroutine on this component, including a
			// DoLoad already running, before the new load starts.
			if(StartingFromUrl) 
			{
				mylog+="StartingFromUrl=true\n";
				StartingFromUrl = false;
				StopAllCoroutines();

				// Initializ everything
				Initialize();
				
				// Zap file list
				ZapFileList();		
				
				// No comment, just load
				StartCoroutine(DoLoad());
			}
			else if(isloggedin & ftl == string.Empty & !loadreq)
			{
				// Runs every frame while logged in with nothing queued, until loadreq becomes true
				// or ftl is set.
				SetSelector ("load");
			}
			else if(!isloggedin &  ftl == string.Empty)
			{
				// Check if it's first time, in that case, reset everything
                Initialize();
				
				// Zap file list
				ZapFileList();						
				
				// Demo Button pressed, overriding anything on server
				ftl = demofile;
				StartCoroutine(DoLoad());
			}
			
		}

	}


	public IEnumerator DoLoad()
	{
		
		// A non-empty ftl always overrides fileid. With both empty, nothing is requested and only
		// the log line is written.
		if(ftl != string.Empty) 	// For example by the following GUI
		{
			fileid = ftl;
		}
		
		if(fileid != string.Empty)
		{
			mylog += "DoLoad()" + fileid+"\n";
			
			// If capitolato is not empty, build the new library with the custom one

			string url = restpath+"get_capitolato";
			// For fileid "42" the full request is restpath + "get_capitolato&id=42".
			string param = "&id="+fileid;
			
			WWW www = new WWW(url+param);
			yield return www;

			// On a network error CapitolatoVariants keeps the value from the previous load. A
			// successful but empty reply resets it to an empty array.
			if (string.IsNullOrEmpty(www.error)) {
				
				if(www.text != null & www.text != string.Empty)
				{
					CapitolatoVariants = JSON.Parse(www.text).AsArray;
				}
				else
				{
					CapitolatoVariants = new JSONArray();
				}
			}
			// The first request is disposed before the variable is reused for load_project.
			www.Dispose();

			url = restpath+"load_project";
			param = "&id="+fileid;
			
			// Make the request and get the response
			www = new WWW (url + param);
			// WaitForRequestLoad receives the live request and is responsible for it from here.
			yield return StartCoroutine(WaitForRequestLoad (www));
			
		}
		else
		{
			mylog += "  Nessun file specificato";
		}

	}

}
