/*
 * Turns mouse, button and gaze input into selection, interaction and movement for the object named
 * "avatar", and reads and writes shared state on the click component of "MainObject". Outside
 * navmode 3, a left press detects double clicks and raycasts from the cursor to fill myclick's
 * selection fields according to the hit object's tag. A long steady press on a changeable
 * selection opens the selector. Clicks in navmode 3, double clicks in navmode 1, and presses in VR
 * or navmode 2 toggle lights, animators and audio, or start a walk. In nobuttonmode a
 * centre-screen ray drives a dwell icon that fires the same actions, or a walk, once timing
 * reaches limittimer.
 */
using UnityEngine;
using System.Collections.Generic;


public class avatarscript : MonoBehaviour {

    GameObject player;
    CharacterController cc;
    public float mouseSens;

    /// <summary>
    /// Time of the last left press; a new press less than doubleclicktime after it counts as a
    /// double click.
    /// </summary>
    float clicktime;
    /// <summary>
    /// Cursor position at the last press; a long press only counts while the cursor stays within 10
    /// pixels of it.
    /// </summary>
    Vector3 presspos;
    float doubleclicktime;
    bool isdoubleclick;
    /// <summary>
    /// Lower bounds and growth rate for the dwell values; timing starts at basetiming, so reaching
    /// limittimer takes 1.4 s of steady gaze.
    /// </summary>
    const float maxscale=1.0f;
    const float basetiming=0.1f;
    const float basescale=0.1f;
	const float limittimer=1.5f; 
	
	click myclick;
	
	/// <summary>
	/// DestPoint takes the player's height, so moves and distance are horizontal.
	/// </summary>
	Vector3 DestPoint, StartPoint;
	/// <summary>
	/// Velocity handed to SimpleMove each frame, which reads it as units per second.
	/// </summary>
	Vector3 Delta;
	float t;
	public bool animate;
	/// <summary>
	/// Set while a one-button walk is held or a dwell-triggered move runs; in nobuttonmode it also
	/// suppresses the gaze raycast.
	/// </summary>
	bool walk;
	float walkspeed;
	public bool onebuttonwalk;
	public bool nobuttonmode;
	
	Ray ray;
	RaycastHit hitinfo;
	/// <summary>
	/// Gaze hit point of the previous frame, used to judge whether the gaze has moved.
	/// </summary>
	public Vector3 oldhit;
	
	GameObject avatarcam;
	GameObject target;
	/// <summary>
	/// Holds at most one object, the one being dwelt on; a different hit clears it and restarts the
	/// dwell.
	/// </summary>
	List<GameObject> hitlist;
	public float timing;
	public float scale;
	public float arc;
	public float movingtime;
	public bool isanimating;
	/// <summary>
	/// Horizontal distance to the gaze point; it scales the movement tolerance, the icon size and
	/// the move duration.
	/// </summary>
	public float distance;
	/// <summary>
	/// Whether the current target may fill the dwell; cleared for surfaces that do not accept a
	/// walk.
	/// </summary>
	public bool count;

	// Use this for initialization
	void Start () {
		doubleclicktime=0.4f;
		// Scene objects are found by name, so "avatar", "MainObject" and "avatarcam" must exist
		// when Start runs.
		player=GameObject.Find("avatar");
		cc=player.GetComponent<CharacterController>();
		mouseSens=1.5f;
		myclick = GameObject.Find("MainObject").GetComponent<click>();
		hitinfo=new RaycastHit();
		avatarcam=GameObject.Find("avatarcam");
		hitlist=new List<GameObject>();
		scale=basescale;
		timing=basetiming;
		movingtime=2.0f;
		distance=1.0f;
		arc=0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		
		//DOPPIO CLICK PER SELEZIONE E MOVIMENTO		
		if(myclick.navmode!=3)
		{	
			// Example: presses at 10.0 s and 10.3 s are 0.3 s apart, under 0.4, so isdoubleclick
			// becomes true.
			if(Input.GetMouseButtonDown(0))
			{
				isdoubleclick=false;
				if((Time.time - clicktime) <doubleclicktime)
				{
					isdoubleclick=true;
				}
				clicktime = Time.time;
				presspos = Input.mousePosition;
				
				if(!myclick.anyrequester)
				{
					ray=Camera.main.ScreenPointToRay(Input.mousePosition);
					if (Physics.Raycast (ray, out hitinfo,Mathf.Infinity))
					{
						GameObject target;
						// A hit on a child selects its parent, so child meshes select their whole
						// object.
						if(hitinfo.transform.parent)
						{
							target = hitinfo.transform.parent.gameObject;
						}
						else
						{
							target = hitinfo.collider.gameObject;
						}

						// The | operator evaluates every comparison, but the result matches ||.
						if(target.tag=="PAVIMENTO" | target.tag=="MURO" | target.tag=="SOFFITTO" | target.tag=="INFISSO")
						{
							// For INFISSO the selection is its parent, and currinfiss keeps the
							// INFISSO itself.
							if(target.tag=="INFISSO")
							{							
								myclick.current=target.transform.parent.gameObject;
								myclick.currinfiss=target;
							}
							else
							{
								myclick.current=target;
								myclick.currinfiss=null;
							}


							myclick.currdata=myclick.current.GetComponent<data>();
							
							// INFISSO selections never allow material changes; their variants come
							// from the model JSON looked up by wdmodel.
							if(myclick.currinfiss)
							{
								myclick.ismatchangeable=false;
								if(myclick.currdata.obj_hasvariants)
								{
									myclick.isvariantable=true;
									myclick.Variants=SimpleJSON.JSON.Parse(myclick.GiveMeModelJson(myclick.currdata.wdmodel)["variants"].Value).AsArray;
								}
								else
								{
									myclick.isvariantable=false;
									myclick.Variants=null;
								}									
							}
							else
							{
								// Other surfaces are material-changeable only when
								// CapitolatoVariants has entries, and the face is taken from the
								// hit triangle.
								if(myclick.CapitolatoVariants.Count>0)
								{
									myclick.ismatchangeable=true; 
									myclick.isvariantable=false;
									
									if(myclick.current.tag=="MURO")
									{
										myclick.WallsMeshCollider(myclick.current,true);
										// The ray is cast again between the two WallsMeshCollider
										// calls, and that result replaces hitinfo before
										// triangleIndex is read; the empty body ignores whether it
										// hit.
										if(Physics.Raycast (ray, out hitinfo,Mathf.Infinity))
										{}
										myclick.currface=myclick.SubMeshFromTri(myclick.currdata,hitinfo.triangleIndex);
										myclick.WallsMeshCollider(myclick.current,false);
									}
									else
									{
										myclick.currface=myclick.SubMeshFromTri(myclick.currdata,hitinfo.triangleIndex);
									}
                                    myclick.Variants=myclick.CapitolatoVariants;
								}
								else
								{
									myclick.ismatchangeable=false;
									myclick.isvariantable=false;
									myclick.Variants=null;
								}
							}
						}
						else if(target.tag=="ARREDO" && target.GetComponent<data>().obj_hasvariants)
						{
							myclick.current=target;							
							myclick.currdata=target.GetComponent<data>();
							myclick.currinfiss=null;
                            myclick.ismatchangeable=false;
							if(myclick.currdata.obj_hasvariants)
							{
								myclick.isvariantable=true;
								myclick.Variants=SimpleJSON.JSON.Parse(myclick.GiveMeModelJson(myclick.currdata.obj_resource)["variants"].Value).AsArray;
							}
							else
							{
								myclick.isvariantable=false;
								myclick.SelectNone();
							}							
						}
						else
						{
                            // Any other hit clears both flags and the selection.
                            myclick.isvariantable=false;
							myclick.ismatchangeable=false;
                            myclick.SelectNone();
						}
					}
				}
			}
			//PRESSIONE LUNGA SULLA SELEZIONE: FINITURE O VARIANTI (NON DOVE TENERE PREMUTO CAMMINA)
			if(Input.GetMouseButton(0) && (Time.time - clicktime) > 1.0f && (Input.mousePosition - presspos).magnitude < 10 && (myclick.ismatchangeable || myclick.isvariantable) && !onebuttonwalk && !myclick.vrmode && !myclick.anyrequester && !myclick.IsInGuiVirtual())
			{
				// These lines run on every frame the long-press condition holds.
				myclick.changemat = true;
				myclick.longpressicon.SetActive(true);
				Camera.main.gameObject.AddComponent<GUILayer>();
				// When both flags are set, material change wins over variants.
				myclick.SetSelector(myclick.ismatchangeable ? "changemat" : "variants");
			}
		}
		// && binds tighter than ||, so this is either navmode 3 with a press or navmode 1 with a
		// double click, and the remaining guards apply to both.
		if((myclick.navmode==3 && Input.GetMouseButtonDown(0) || myclick.navmode==1 && isdoubleclick) && !myclick.activejoystick && !myclick.IsInGuiVirtual() && !myclick.anyrequester && !myclick.vrmode)
		{
			ray=Camera.main.ScreenPointToRay(Input.mousePosition);

			if (Physics.Raycast (ray, out hitinfo,Mathf.Infinity))
			{
				if(hitinfo.collider.tag=="ARREDO" || hitinfo.transform.parent && hitinfo.transform.parent.tag == "INFISSO")
				{
					if(hitinfo.collider.GetComponent<data>() && hitinfo.collider.GetComponent<data>().luce)
					{
						// In the tutorial, lights respond from tutlevel 1 and animators from
						// tutlevel 2; at exactly that level, the tutorial advances.
						if(myclick.tutmode==0 || ( myclick.tutmode!=0 && myclick.tutlevel>0))
						{
							hitinfo.transform.GetComponentInChildren<Light>().enabled=!hitinfo.transform.GetComponentInChildren<Light>().enabled;
						}
						if(myclick.tutlevel==1)
						{
							myclick.ClearHUD();
							myclick.joymode=true;
							StartCoroutine(player.GetComponent<Joystick>().advancetut(1.0f));
						}
					}
					if(hitinfo.collider.GetComponentInChildren<Animator>())
					{
						if(myclick.tutmode==0 || ( myclick.tutmode!=0 && myclick.tutlevel>1))
						{
							hitinfo.collider.GetComponentInChildren<Animator>().SetTrigger("action");
						}
						if(myclick.tutlevel==2)
						{
							myclick.ClearHUD();
							myclick.joymode=true;
							StartCoroutine(player.GetComponent<Joystick>().advancetut(1.0f));
						}
						// SetupNavigation runs after any animator hit, even when the tutorial
						// blocked the trigger.
						myclick.SetupNavigation();
					}
					if(hitinfo.collider.GetComponentInChildren<AudioSource>())
					{
						if(hitinfo.collider.GetComponentInChildren<AudioSource>().isPlaying)
						{
							hitinfo.collider.GetComponentInChildren<AudioSource>().Stop();
						}
						else
						{
							hitinfo.collider.GetComponentInChildren<AudioSource>().Play();
						}
					}	
				}		
				// Outside the tutorial any level may walk; inside it, only tutlevel 3 or above,
				// except 4.
				if(myclick.navmode==1 && isdoubleclick && !myclick.activejoystick && !myclick.IsInGuiVirtual() && !myclick.anyrequester && (myclick.tutmode==0 || myclick.tutlevel>=3 && myclick.tutlevel!=4))
				{	
					// & binds tighter than |, so the light, animator and audio tests combine
					// first; a walk starts on floor, wall, Desktop, a child of MURO, or anything
					// with none of the three.
					if(hitinfo.collider.tag=="PAVIMENTO" | hitinfo.collider.tag=="MURO" | hitinfo.collider.name=="Desktop" | (hitinfo.transform.parent && hitinfo.transform.parent.tag=="MURO") | !(hitinfo.collider.GetComponent<data>() && hitinfo.collider.GetComponent<data>().luce) & !(hitinfo.collider.GetComponentInChildren<Animator>()) & !(hitinfo.collider.GetComponentInChildren<AudioSource>()))
					{
						StartPoint=player.transform.position;
						// Example: offset (4,0,6) becomes Delta (2,0,3), which SimpleMove applies
						// for 2 s to cover the whole offset.
						DestPoint=new Vector3(hitinfo.point.x,player.transform.position.y, hitinfo.point.z);
						Delta=DestPoint-StartPoint;
						Delta=Delta/2.0f;
						t=Time.time;
						animate=true;
					}
				}
			}
			// isdoubleclick would otherwise stay true until the next press and repeat this block
			// every frame.
			clicktime = Time.time;
			isdoubleclick=false;
		}

		
		if(animate)
		{
			// SimpleMove ignores vertical speed and adds gravity, so the avatar follows the floor.
			if((Time.time - t)<2.0f)
			{
				if(cc.enabled)
				{
					cc.SimpleMove(Delta);
				}
			}
			else
			{
				animate=false;
				t=Time.time;
				// Finishing a move at tutlevel 3 advances the tutorial.
				if(myclick.tutmode!=0 && myclick.tutlevel==3)
				{
					myclick.ClearHUD();
					myclick.joymode=true;
					StartCoroutine(player.GetComponent<Joystick>().advancetut(0.0f));
				}
			}
		}
		
		//CLICK PER LUCI ANIMAZIONI E AUDIO
		if((myclick.vrmode || myclick.navmode==2) && (Input.GetButtonDown("Fire1") || Input.GetKeyDown(KeyCode.JoystickButton14) || Input.GetKeyDown(KeyCode.JoystickButton15) || Input.GetMouseButtonDown(0)) && !myclick.IsInGuiVirtual() && !myclick.anyrequester)
		{
			if(myclick.vrmode)
			{
				ray=Camera.main.ScreenPointToRay(new Vector3(Screen.width/2,Screen.height/2,0));
			}

			// When VR and navmode 2 are both active, the cursor ray wins because it is assigned
			// last.
			if(myclick.navmode==2)
			{
				ray=Camera.main.ScreenPointToRay(Input.mousePosition);
			}
			
			if (Physics.Raycast (ray, out hitinfo,Mathf.Infinity))
			{	
				if(hitinfo.collider.tag=="ARREDO" || hitinfo.transform.parent && hitinfo.transform.parent.tag == "INFISSO")
				{
					if(hitinfo.collider.GetComponent<data>() && hitinfo.collider.GetComponent<data>().luce)
					{
						if(myclick.tutmode==0 || ( myclick.tutmode!=0 && myclick.tutlevel>0))
						{
							hitinfo.transform.GetComponentInChildren<Light>().enabled=!hitinfo.transform.GetComponentInChildren<Light>().enabled;
						}
						if(myclick.tutlevel==1)
						{
							myclick.ClearHUD();
							myclick.joymode=true;
							StartCoroutine(player.GetComponent<Joystick>().advancetut(1.0f));
						}
					}
					if(hitinfo.collider.GetComponentInChildren<Animator>())
					{
						if(myclick.tutmode==0 || ( myclick.tutmode!=0 && myclick.tutlevel>1))
						{
							hitinfo.collider.GetComponentInChildren<Animator>().SetTrigger("action");
						}
						if(myclick.tutlevel==2)
						{
							myclick.ClearHUD();
							myclick.joymode=true;
							StartCoroutine(player.GetComponent<Joystick>().advancetut(1.0f));
						}
						myclick.SetupNavigation();
					}
					if(hitinfo.collider.GetComponentInChildren<AudioSource>())
					{
						if(hitinfo.collider.GetComponentInChildren<AudioSource>().isPlaying)
						{
							hitinfo.collider.GetComponentInChildren<AudioSource>().Stop();
						}
						else
						{
							hitinfo.collider.GetComponentInChildren<AudioSource>().Play();
						}
					}	
				}

				// With onebuttonwalk, a walk starts on a hit with no light, animator or audio, or
				// on no hit at all.
				if(onebuttonwalk && !(hitinfo.collider.GetComponent<data>() && hitinfo.collider.GetComponent<data>().luce) & !(hitinfo.collider.GetComponentInChildren<Animator>()) & !(hitinfo.collider.GetComponentInChildren<AudioSource>()))
				{
					walk = true;				
				}
			}	
			else if(onebuttonwalk)
			{
				walk = true;				
			}
		}
		
		if((myclick.vrmode || myclick.navmode==2) && Input.GetMouseButton(0) && walk && onebuttonwalk && cc.enabled)
		{
			// Speed rises by 0.1 per frame to about 1; motion follows the camera's yaw only, and
			// Move applies no gravity.
			if(walkspeed<1.0f)
			{
				walkspeed+=0.1f;
			}	
			cc.Move (Quaternion.Euler(new Vector3 (0, Camera.main.transform.eulerAngles.y, 0)) * new Vector3 (0, 0, walkspeed)*Time.deltaTime);
		}

		if((myclick.vrmode || myclick.navmode==2) && Input.GetMouseButtonUp(0) && onebuttonwalk)
		{
			// Releasing the button stops the walk and resets the ramp.
			walk = false;
			walkspeed=0;
		}



		
		//WALK AND CONTINUOUS CLICK
		if(nobuttonmode)
		{	
			ray=Camera.main.ScreenPointToRay(new Vector3(Screen.width/2.0f,Screen.height/2.0f,0));
			// While walk is true, this falls to the else branch, hiding the icon for the whole
			// move.
			if (Physics.Raycast (ray, out hitinfo,Mathf.Infinity) && !walk)
			{
				count = true;
				StartPoint=player.transform.position;
				DestPoint=new Vector3(hitinfo.point.x,player.transform.position.y, hitinfo.point.z);
				distance=Vector3.Distance(StartPoint,DestPoint);
				target=hitinfo.collider.gameObject;

				// Converts Euler x from 0..360 to signed pitch: 350 becomes -10, 30 stays 30;
				// values above 10 mean looking down.
				float vertical=(Camera.main.transform.eulerAngles.x <180) ? (Camera.main.transform.eulerAngles.x):(Camera.main.transform.eulerAngles.x-360)%360;

				// Floor, wall and Desktop get the walk icon only when looking down or when the
				// data type is STAIR; otherwise count turns off, so the dwell cannot fill.
				if(target.name=="Desktop" | target.tag=="MURO" | target.tag=="PAVIMENTO")
				{
					if(vertical>10.0f)
					{
						myclick.icon.GetComponent<Renderer>().sharedMaterial.mainTexture=Resources.Load<Texture2D>("icone/icon_walk");
					}
					else if(target.GetComponent<data>() && target.GetComponent<data>().tipo=="STAIR")
					{
						myclick.icon.GetComponent<Renderer>().sharedMaterial.mainTexture=Resources.Load<Texture2D>("icone/icon_walk");
					}
					else
					{
						count=false;
						myclick.icon.GetComponent<Renderer>().sharedMaterial.mainTexture=Resources.Load<Texture2D>("icone/icon_full");
					}
				}
				else if(target.GetComponentInChildren<Animator>())
				{
					// Animators on layer 13 get the door icon, and they set isanimating when
					// fired.
					if(target.layer==13)
					{
						myclick.icon.GetComponent<Renderer>().sharedMaterial.mainTexture=Resources.Load<Texture2D>("icone/icon_door");
					}
					else
					{
						myclick.icon.GetComponent<Renderer>().sharedMaterial.mainTexture=Resources.Load<Texture2D>("icone/icon_interact");
					}
				}
				else if(target.GetComponentInChildren<Light>())
				{
					// The light icon follows whether the light is currently on.
					if(target.GetComponentInChildren<Light>().enabled)
					{
						myclick.icon.GetComponent<Renderer>().sharedMaterial.mainTexture=Resources.Load<Texture2D>("icone/icon_luce_off");
					}
					else
					{
						myclick.icon.GetComponent<Renderer>().sharedMaterial.mainTexture=Resources.Load<Texture2D>("icone/icon_luce_on");
					}
				}
				else if(target.GetComponentInChildren<AudioSource>())
				{
					if(target.GetComponentInChildren<AudioSource>().isPlaying)
					{
						myclick.icon.GetComponent<Renderer>().sharedMaterial.mainTexture=Resources.Load<Texture2D>("icone/icon_stop");
					}
					else
					{
						myclick.icon.GetComponent<Renderer>().sharedMaterial.mainTexture=Resources.Load<Texture2D>("icone/icon_play");
					}
				}
				else if(vertical>10.0f)
				{
					myclick.icon.GetComponent<Renderer>().sharedMaterial.mainTexture=Resources.Load<Texture2D>("icone/icon_walk");
				}
				else if(target.GetComponent<data>() && target.GetComponent<data>().tipo=="STAIR")
				{
					myclick.icon.GetComponent<Renderer>().sharedMaterial.mainTexture=Resources.Load<Texture2D>("icone/icon_walk");
				}
				else
				{
					count=false;
					myclick.icon.GetComponent<Renderer>().sharedMaterial.mainTexture=Resources.Load<Texture2D>("icone/icon_full");
				}
				// Until the dwell has grown past its base, the full icon with a zero arc overrides
				// the choice above.
				if(scale<(basescale+0.01f))
				{
					myclick.icon.GetComponent<Renderer>().sharedMaterial.mainTexture=Resources.Load<Texture2D>("icone/icon_full");
					myclick.icon.GetComponent<Renderer>().sharedMaterial.SetFloat ("_endang", 0.0f);
				}
									
				myclick.icon.SetActive(true);
				myclick.icon.transform.position=hitinfo.point;				
				// Only exactly vertical normals take the first two branches.
				if(hitinfo.normal==Vector3.up)
				{
					myclick.icon.transform.eulerAngles=new Vector3(90.0f,avatarcam.transform.eulerAngles.y,0);
				}
				else if (hitinfo.normal==Vector3.down)
				{
					myclick.icon.transform.eulerAngles=new Vector3(-90.0f,avatarcam.transform.eulerAngles.y,0);
				}
				else
				{
					// Example: normal (1,0,0) gives angle 90 with positive cross y, so yaw is 270.
					float angle=Vector3.Angle(new Vector3(0.0f,0.0f,1.0f),hitinfo.normal);
					angle *= Mathf.Sign(Vector3.Cross(new Vector3(0.0f,0.0f,1.0f),hitinfo.normal).y);
					myclick.icon.transform.eulerAngles=new Vector3(0,180.0f+angle,0);
				}				
					
				if(hitlist.Count==0)
				{
					hitlist.Add(target);
				}
				else
				{
					if(!hitlist.Contains(hitinfo.collider.gameObject))
					{
						hitlist.Clear();	
						hitlist.Add(hitinfo.collider.gameObject);							
						timing=basetiming;
						scale=basescale;
						arc=0.0f;
					}
					else
					{
						// The squared threshold means movement under 1% of distance; at 5 m, that
						// is 5 cm. Larger movement or count off drains the dwell, and isanimating
						// stops it filling.
						if(((hitinfo.point-oldhit).sqrMagnitude>(0.0001f*distance*distance))||!count)
						{
							timing-=Time.deltaTime;
							scale-=(Time.deltaTime/limittimer)*maxscale;
							arc-=(Time.deltaTime/limittimer);						
						}
						else if(!isanimating && count)
						{							
							timing+=Time.deltaTime;
							scale+=(Time.deltaTime/limittimer)*maxscale;
							arc+=(Time.deltaTime/limittimer);	
						}
						oldhit=hitinfo.point;
					}	
					// Only lower bounds are clamped; timing is capped by the reset below.
					if(timing<basetiming){timing=basetiming;}
					if(scale<basescale){scale=basescale;}
					if(arc<0.0f){arc=0.0f;}
				}
				
				// Dwell values reset before acting, so the next dwell starts fresh; a light wins
				// over an animator, then audio, then a walk.
				if(timing >= limittimer)
				{
					hitlist.Clear();
					timing=basetiming;
					scale=basescale;
					arc=0.0f;
					
					if(target.GetComponentInChildren<Light>())
					{
						target.GetComponentInChildren<Light>().enabled=!target.GetComponentInChildren<Light>().enabled;
					}
					else if(target.GetComponentInChildren<Animator>())
					{
						if(target.layer==13)
						{
							isanimating=true;
						}
						target.GetComponentInChildren<Animator>().SetTrigger("action");
					}
					else if(target.GetComponentInChildren<AudioSource>())
					{
						if(target.GetComponentInChildren<AudioSource>().isPlaying)
						{
							target.GetComponentInChildren<AudioSource>().Stop();
						}
						else
						{
							target.GetComponentInChildren<AudioSource>().Play();
						}
					}
					else if(target)
					{	
						walk=true;
						// Example: distance 3 gives a 3 s move at 1 m/s; distance 8 is clamped to
						// 5 s at 1.6 m/s, still covering 8 m.
						movingtime=Mathf.Clamp(distance,0.5f,5.0f);
						Delta=(DestPoint-StartPoint)/movingtime;
						t=Time.time;
					}
				}
			}
			else
			{
				// No hit, or a running walk: hide the icon and restart the dwell.
				myclick.icon.SetActive(false);
				hitlist.Clear();
				target=null;
				timing=basetiming;
				scale=basescale;
			}
			
			// Alpha is scale+0.1, so 0.2 at rest; size grows with scale and the cube root of
			// distance, e.g. 0.1/2×2 = 0.1 at 8 m.
			myclick.icon.GetComponent<Renderer>().sharedMaterial.color=new Color(1.0f,1.0f,0,scale+0.1f);
			myclick.icon.transform.localScale=Vector3.one*scale/2.0f*Mathf.Pow(distance,1.0f/3.0f);
			myclick.icon.GetComponent<Renderer>().sharedMaterial.SetFloat ("_endang", arc);

			if(walk)
			{
				if((Time.time - t)<movingtime)
				{
					if(cc.enabled)
					{
						cc.SimpleMove(Delta);
					}
				}
				else
				{
					walk=false;
				}
			}
			else
			{
				// A zero SimpleMove still applies gravity while standing.
				if(cc.enabled)
				{
					cc.SimpleMove(Vector3.zero);
				}
			}
		}		
	}
}
