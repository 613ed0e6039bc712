/*
 * Builds the whole on-screen interface in Unity's OnGUI, which Unity calls once per GUI event, so
 * every pass redraws all visible controls from the component's shared fields. A group of boolean
 * request flags chooses which popup panels appear, and anyrequester combines them so the toolbar
 * and other background controls can be hidden or disabled while a popup is open. Buttons inside
 * the panels mostly call SetSelector to switch panels, or start coroutines such as DoLoad,
 * newaccount or the preview downloads. Tutorial progress lives in tutlevel and tutmode. Starting a
 * tutorial saves the current ftl into newftl and points ftl at tutfile, and leaving one restores
 * or replaces ftl before calling Initialize, ZapFileList and then DoLoad or the load panel, in
 * that order. Settings toggles change the camera, lights or QualitySettings at once and save the
 * new value through WritePrefs.
 */
using UnityEngine;
using System;
using SimpleJSON;
using Vectrosity;

public partial class click : MonoBehaviour
{   
    /// <summary>
    /// Unity calls this for every GUI event (layout, repaint, mouse, keyboard), not once per frame.
    /// A button's click code therefore runs during the input event's pass. Values computed at the
    /// top, such as anyrequester, still describe the state from before any click handled further
    /// down in the same pass.
    /// </summary>
    void OnGUI()
    {
        // With scaling on, every rect below is laid out in divided units rather than pixels. For
        // example, Screen.width 1920 with resizeRatio.x 2 gives scrw 960. resizeRatio is read
        // before this pass's AutoResize call.
        if(scalegui)
        {
            scrw = Screen.width / resizeRatio.x;
        	scrh = Screen.height / resizeRatio.y;
            // The requested layout size is 960/guifac wide and 960*devscrprop/guifac high, each
            // rounded to an int. For example, guifac 1 and devscrprop 0.5625 ask for 960 by 540.
            AutoResize(Mathf.RoundToInt(960f/guifac), Mathf.RoundToInt(960f*devscrprop/guifac));
        }
        else
        {
            // Without scaling, scrw and scrh are raw screen pixels, so the layout rects below map
            // one to one onto the display.
            scrw = Screen.width;
            scrh = Screen.height;
        }

        // The debug overlay draws the accumulated log text over the whole screen, starting 100
        // units from the left edge, before any other panel, so later controls cover it.
        if(debugmode)
        {
            // The blue tint applies only to this label. cgui is the neutral tint that the rest of
            // the method restores after every temporary colour change.
            GUI.color = Color.blue;
            GUI.Label(new Rect(100,0,Screen.width,Screen.height), mylog, StileIOS);
            GUI.color = cgui;
        }

        // The bitwise | makes every operand get read, with no short-circuit. The result is true
        // when a log message is pending or any popup flag is set. It is computed once per pass,
        // before the panels run, so a popup opened or closed by a click lower down only changes
        // the toolbar and the invite on the next pass.
        anyrequester = logmessage != string.Empty |
                       warnreq |
                       welcomereq |
                       loginreq |
                       signinreq |
                       logorsignreq |
                       logoutreq |
                       loadreq |
                       settingsreq |
                       navireq |
                       sharereq |
                       ratereq |
                       pretutorialreq |
                       microtutreq |
                       changematreq |
                       variantsreq |
                       vrnavireq;
        
        // The HUD is drawn before anything else, so every later control, including popups and the
        // toolbar, stacks on top of it.
        if(HUDString != string.Empty)
        {
            GUIHUD();
        }
        
        // The login invitation appears only in one state: no popup open, no user logged in, the
        // demo file loaded, the main menu collapsed, loading finished and VR off. Any one of these
        // failing hides it.
        if(!anyrequester && !isloggedin && fileid == demofile && !showmain && haveloaded && !vrmode)
        {
            // The half-transparent background lets the scene show through the invite button.
            // backgroundColor is restored to cgui right after the icon.
            GUI.backgroundColor = new Color(1f,1f,1f,0.5f);
            // The button is 500 wide and shifted 20 right of centre. With scrw 960 it starts at x
            // 250, and its height follows nbsize.
            if(GUI.Button(new Rect((scrw-500)/2f+20f,5f,500f,nbsize), (string)Loc["60"], StileInvito))
            {
                // Clicking opens the chooser panel that routes to either login or sign-up.
                SetSelector("logorsign");
            }
            GUI.color = cstandard;
            // The icon starts at (scrw-450)/2, which is 255 for scrw 960, just inside the button's
            // left end. It is inset by margin and sized nbsize-margin so it fits within the button
            // height.
            GUI.DrawTexture(new Rect((scrw-450)/2f,margin,nbsize-margin,nbsize-margin), icon_signin);
            GUI.backgroundColor = cgui;
        }

        // Until initialization completes, a version label sits in the bottom-right 90x30 corner.
        // FeedbackButtonRect keeps that rect for use elsewhere.
        if(!isinitialized)
        {
            FeedbackButtonRect = new Rect(scrw-90,scrh-30,90,30);
            // This enabled state lasts only for the version label, because GUI.enabled and the
            // colours are forced back to defaults immediately after the block.
            GUI.enabled = !anyrequester;
            GUI.skin = squarecirc;
            GUI.contentColor = cgui;
            GUI.color = cgui;
            GUI.backgroundColor = cgui;
            GUI.Label(FeedbackButtonRect, "v"+versione);
        }
        
        // Resets the shared GUI state so the tutorial and popup code below starts from enabled
        // controls and neutral tints, whatever the earlier blocks left behind.
        GUI.enabled = true;
        GUI.contentColor = cgui;
        GUI.backgroundColor = cgui;
        GUI.color = cgui;

        // Any tutorial level above zero shows a 400-wide title centred near the top, drawn before
        // the hints so they can overlap it.
        if(tutlevel > 0)
        {
            GUI.Label(new Rect(scrw/2f-200f,margin*2,400,50), Loc["42"], StileMega);
        }

        GUI.skin = squarecirc;
        // Level 1 points at the scene object named "MIA LUCE", and only after the tutorial file
        // has finished loading. tutmode holds the navigation mode the tutorial was started for (1,
        // 2 or 3).
        if(tutlevel == 1 && haveloaded)
        {
            if(tutmode == 1)
            {
                // GameObject.Find runs on every GUI event. If no object has that name, no
                // highlight or hint is drawn for this level.
                GameObject mylight = GameObject.Find("MIA LUCE");
                if(mylight)
                {
                    Vector3 projpos = Camera.main.WorldToScreenPoint(mylight.transform.position);
                    // A z of zero or less means the point is behind the camera, where the
                    // projected x and y would be mirrored. The hint is skipped until the object is
                    // in front again.
                    if(projpos.z > 0)
                    {
                        ShowEvid(projpos,150f,150f,null);
                        // The hint text sits 85 scaled units right of the projected point. For
                        // example, projpos.x 300 with resizeRatio.x 1.5 puts it at x 427.5. The
                        // last argument names the gesture icon to show.
                        SetHUD(Loc["43"],1000,projpos.x+85f*resizeRatio.x,projpos.y,"doubtap");
                    }
                }
            }

            // Modes 2 and 3 share the same target object but use different text and a single-tap
            // icon instead of a double-tap one.
            if(tutmode == 2 || tutmode == 3)
            {
                GameObject mylight = GameObject.Find("MIA LUCE");
                if(mylight)
                {
                    Vector3 projpos = Camera.main.WorldToScreenPoint(mylight.transform.position);
                    if(projpos.z > 0)
                    {   
                        ShowEvid(projpos,150f,150f,null);
                        SetHUD(Loc["44"],1000,projpos.x+85f*resizeRatio.x,projpos.y,"singtap");
                    }
                }
            }
        }

        // Level 2 moves the hint to the object named "56". In mode 1 the hint is hidden in
        // joystick mode, and the HUD is cleared when the object is missing.
        if(tutlevel == 2)
        {
            if(tutmode == 1)
            {
                GameObject firstobject = GameObject.Find("56");
                if(firstobject && !joymode)
                {
                    // Adds the BoxCollider's center vector to the object's position so the
                    // highlight aims at the box rather than the pivot. The found object must carry
                    // a BoxCollider, or GetComponent returns null and this line throws.
                    Vector3 offs = firstobject.transform.position + firstobject.GetComponent<BoxCollider>().center;
                    Vector3 projpos = MainCam.WorldToScreenPoint(offs);
                    if(projpos.z > 0)
                    {
                        ShowEvid(projpos,150f,150f,null);
                        SetHUD(Loc["45"],1000,projpos.x+85f*resizeRatio.x,projpos.y,"doubtap");
                    }
                }
                else
                {
                    // Clears any hint left over from level 1 when the target is absent or joystick
                    // mode is on, so stale text does not stay on screen.
                    ClearHUD();
                }
            }
            if(tutmode == 2 || tutmode == 3 && !joymode)
            {
                GameObject firstobject = GameObject.Find("56");
                if(firstobject)
                {
                    Vector3 offs = firstobject.transform.position + firstobject.GetComponent<BoxCollider>().center;
                    Vector3 projpos = MainCam.WorldToScreenPoint(offs);
                    if(projpos.z > 0)
                    {
                        ShowEvid(projpos,150f,150f,null);
                        SetHUD(Loc["46"],1000,projpos.x+85f*resizeRatio.x,projpos.y,"singtap");
                    }
                }
            }
        }

        // Level 3 shows two markers at the world points punto1 and punto2 while the avatar is
        // standing still. The hint is cleared while avatarscript.animate is true.
        if(tutlevel == 3)
        {
            if(tutmode == 1 && !joymode)
            {
                if(!player.GetComponent<avatarscript>().animate)
                {
                    // punto1 gets a smaller blue 75-unit marker and punto2 a 90-unit one in the
                    // default colour. Both are projected through MainCam, so the markers follow
                    // camera movement on every pass.
                    Vector3 vp = MainCam.WorldToScreenPoint(punto1);
                    Vector3 sp = MainCam.WorldToScreenPoint(punto2);
                    ShowEvid(sp,90f,90f);
                    ShowEvid(vp,75f,75f,Color.blue);
                    // A fixed position of 200 by 160 scaled units, not tied to either projected
                    // point.
                    SetHUD(Loc["47"],1000,200f*resizeRatio.x,160f*resizeRatio.y,"doubtap");
                }
                else
                {
                    ClearHUD();
                }
            }

            // Mode 2 shows its level-3 text at 0,0 only while the avatar is idle and joystick mode
            // is off. Otherwise the HUD is cleared.
            if(tutmode == 2)
            {
                if(!player.GetComponent<avatarscript>().animate && !joymode)
                {
                    SetHUD(Loc["62"],1000,0f,0f,"singtap");
                }
                else
                {
                    ClearHUD();
                }
            }

            if(tutmode == 3 && !joymode)
            {
                // The hint sits 400 units left of the centre before scaling. For example, scrw 960
                // gives 80, which is then multiplied by resizeRatio.x.
                SetHUD(Loc["49"],1000,(scrw/2f-400f)*resizeRatio.x,scrh/2f*resizeRatio.y,"downleft");
            }
        }

        // Level 4 shows nothing at all in joystick mode. Otherwise the text depends on tutmode: a
        // drag gesture for mode 1, a short show call for mode 2, and a hint right of centre for
        // mode 3.
        if(tutlevel == 4)
        {
            if(joymode)
            {
                ClearHUD();
            }
            else
            {
                if(tutmode == 1)
                {
                    SetHUD(Loc["50"],1000,0f,0f,"singdrag");
                }
                if(tutmode == 2 && !joymode)
                {
                    SetHUD(Loc["63"],2,0f,0f,"show");
                }
                if(tutmode == 3 && !joymode)
                {
                    SetHUD(Loc["52"],1000,(scrw/2f+100f)*resizeRatio.x,scrh/2f*resizeRatio.y,"downright");
                }
            }

        }

        // Level 5 is the final step. It clears the earlier hints and offers the continue button
        // that ends the tutorial.
        if(tutlevel == 5)
        {
            ClearHUD();

            // This condition is the same as navmode != 3 || !joymode, so the final step is hidden
            // only in joystick navigation while joymode is set.
            if(navmode != 3 || (navmode == 3 && !joymode))
            {
                SetHUD(Loc["53"],1000);

                GUI.skin = circular;
                GUI.contentColor = cstandard;
                // The continue button sits in the top-right corner. Its tooltip text is fixed, not
                // looked up in Loc.
                if(GUI.Button(new Rect(scrw-5-nbsize,5,nbsize,nbsize),new GUIContent(Resources.Load<Texture2D>("icone/skip"), "Prosegui")))
                {
                    // Marks the tutorial for the current navigation mode as seen and saves it. The
                    // navigation panel then skips that tutorial unless showtut is set.
                    if(navmode == 1)
                    {
                        tut1viewed = true;
                        WritePrefs("tut1viewed",tut1viewed.ToString());
                    }
                    if(navmode == 2)
                    {
                        tut2viewed = true;
                        WritePrefs("tut2viewed",tut2viewed.ToString());
                    }
                    if(navmode == 3)
                    {
                        tut3viewed = true;
                        WritePrefs("tut3viewed",tut3viewed.ToString());
                    }

                    // Ends the tutorial and picks the next file. It uses the file saved in newftl
                    // when the tutorial began; otherwise nothing for a logged-in user, so the load
                    // panel opens; otherwise the demo file for a guest.
                    tutmode = 0;
                    tutlevel = 0;
                    ClearHUD();
                    if(newftl != string.Empty)
                    {
                        ftl = newftl;
                    }
                    else if(isloggedin)
                    {
                        ftl = string.Empty;
                        newftl = string.Empty;
                    }
                    else
                    {
                        ftl = demofile;
                    }
                    // Initialize and ZapFileList always run before DoLoad starts or the load panel
                    // opens. This is the same order used at every file switch in this method.
                    Initialize();
                    ZapFileList();
                    if(ftl != string.Empty)
                    {
                        StartCoroutine(DoLoad());
                    }
                    else
                    {
                        SetSelector("load");
                    }
                }
                GUI.contentColor = cgui;
            }
        }

        GUI.color = cgui;
        
        // The welcome box sizes itself to its message. It reuses warntitle and warnmessage, and
        // both of its buttons just close it.
        if(welcomereq)
        {
            // This first rect only fixes the 300 width used to measure the text. It is replaced
            // two lines later with the real height.
            req = new Rect( (int)scrw/2-150, (int)scrh/2-150, 300, 300);

            // Measures the wrapped text at width minus both margins, plus 5. With margin 10 and
            // text that wraps to 60 units, txth is 65 and reqh is 65+30+53 = 148, so the box
            // starts 74 above the screen centre.
            float txth = circular.label.CalcHeight(new GUIContent(warnmessage),req.width-margin*2) + 5;
            float reqh = txth + margin*3 + 53;

            req = new Rect( (int)scrw/2-150, (int)scrh/2-reqh/2, 300, reqh);

            GUI.skin = squarecirc;
            GUI.BeginGroup(req);
            GUI.backgroundColor = new Color(cgui.r,cgui.g,cgui.b,alphaval);
            GUI.Box( new Rect(0,0,req.width,req.height),"");
            GUI.backgroundColor = cgui;
            GUI.Label(new Rect(margin,margin,req.width-margin*2,24),warntitle);
            GUI.skin = circular;
            GUI.contentColor = cstandard;
            if(GUI.Button(new Rect(req.width-20-margin,5+margin,14,14),icon_close))
            {
                SetSelector(string.Empty);
            }
            // The OK button sits margin+29 below the end of the text. The title takes y margin to
            // margin+24, and the text starts at 44.
            if(GUI.Button(new Rect(req.width/2-100,txth+margin*2+29,60,24),Loc["95"],squarecirc.button))
            {
                SetSelector(string.Empty);
            }
            GUI.skin = circular;
            GUI.Label(new Rect(margin,44,req.width-margin*2,txth),warnmessage);
            GUI.EndGroup();
        }

        // Same self-sizing layout as the welcome box, but the buttons depend on warntype.
        if(warnreq)
        {
            req = new Rect( (int)scrw/2-150, (int)scrh/2-150, 300, 300);

            float txth = circular.label.CalcHeight(new GUIContent(warnmessage),req.width-margin*2) + 5;
            float reqh = txth + margin*3 + 53;

            req = new Rect( (int)scrw/2-150, (int)scrh/2-reqh/2, 300, reqh);

            GUI.BeginGroup(req);
            GUI.skin = squarecirc;
            GUI.backgroundColor = new Color(cgui.r,cgui.g,cgui.b,alphaval);
            GUI.Box( new Rect(0,0,req.width,req.height),"");
            GUI.backgroundColor = cgui;
            GUI.Label(new Rect(margin,margin,req.width-margin*2,24),warntitle);
            GUI.skin = circular;
            GUI.contentColor = cstandard;
            // A "fatal" warning has no close or OK button, so the user can only quit.
            // Application.Quit does nothing inside the editor, so in the editor the box stays up.
            if(warntype != "fatal")
            {
                if(GUI.Button(new Rect(req.width-20-margin,5+margin,14,14),icon_close))
                {
                    SetSelector(string.Empty);
                }
                if(GUI.Button(new Rect(req.width/2-20,txth+margin*2+29,40,24),(string)Loc["95"],squarecirc.button))
                {
                    SetSelector(string.Empty);
                }
            }
            if(warntype == "fatal" && GUI.Button(new Rect(req.width/2-30,txth+margin*2+29,60,24),"QUIT",squarecirc.button))
            {
                Application.Quit();
            }
            GUI.Label(new Rect(margin,44,req.width-margin*2,txth),warnmessage);
            GUI.EndGroup();
        }

        // The chooser between login and sign-up. Its box is drawn outside the group using screen
        // coordinates, and its contents are drawn inside the group using box-relative coordinates.
        if(logorsignreq)
        {
            req = new Rect( (int)scrw/2-145, (int)scrh/2-80, 290, 160);

            GUI.backgroundColor = new Color(cgui.r,cgui.g,cgui.b,alphaval);
            GUI.Box(req,string.Empty,nuova.box);
            GUI.backgroundColor = cgui;
            GUI.BeginGroup(req);
            GUI.contentColor = cstandard;
            // Closing clears the username, password and error text, so the next login or sign-up
            // panel opens with empty fields.
            if(GUI.Button(new Rect(req.width-37,5,32,32),icon_close,StileEmpty))
            {
                username = string.Empty;
                password = string.Empty;
                wronglogin = string.Empty;
                SetSelector(string.Empty);
            }
            GUI.Label(new Rect(margin,margin,req.width-margin*2,24),Loc["56"].Value.ToUpper(), StileTitolo);
            GUI.skin = circular;
            GUI.contentColor = cstandard;
            // Two 70-unit icon buttons, each inset five margins from its side, lead to the login
            // and sign-up panels. Their captions are drawn below them.
            if(GUI.Button(new Rect(margin*5,req.height-104-margin,70,70),icon_login))
            {
                SetSelector("login");
            }
            if(GUI.Button(new Rect(req.width-70-margin*5,req.height-104-margin,70,70),icon_signin))
            {
                SetSelector("signin");
            }
            GUI.Label(new Rect(margin*5,req.height-24-margin,70,24),(string)Loc["18"],StileCentered);
            GUI.Label(new Rect(req.width-70-margin*5,req.height-24-margin,70,24),(string)Loc["54"],StileCentered);
            GUI.EndGroup();
        }

        // Login form. The text fields write straight back into username and password on every
        // pass, so the typed values persist across events.
        if(loginreq)
        {
            req = new Rect( (int)scrw/2-200, (int)scrh/2-80, 400, 160);

            GUI.skin = squarecirc;
            GUI.backgroundColor = new Color(cgui.r,cgui.g,cgui.b,alphaval);
            GUI.Box(req,string.Empty,nuova.box);
            GUI.backgroundColor = cgui;

            GUI.BeginGroup(req);
            GUI.Label(new Rect(margin,margin,req.width-margin*2,24),Loc["18"].Value.ToUpper(), StileTitolo);
            GUI.skin = circular;
            GUI.contentColor = cstandard;
            GUI.Label(new Rect(margin,44,70,24),(string)Loc["19"]);
            // The field is registered under the name "username". FocusControl at the end of this
            // panel uses the same name to put the cursor here.
            username = GUIAutoSelect.TextArea("username", new Rect(margin+70,44,req.width-70-margin*2,24), username);
            GUI.Label(new Rect(margin,44+29,70,24),(string)Loc["20"]);
            GUI.SetNextControlName("password");
            // The single bullet character masks the password. circular.textArea keeps it styled
            // like the username field.
            password = GUI.PasswordField (new Rect(margin+70,44+29,req.width-70-margin*2,24),password, "•"[0], circular.textArea);
            if(wronglogin != string.Empty)
            {
                GUI.Label(new Rect(margin,44+58,req.width-margin*2,24),wronglogin);
            }
            // When resendemail is set, the login button is swapped for a wider resend button. The
            // normal button starts the getuserinfoandlogin coroutine.
            if(!resendemail)
            {
                // The login button is clickable only when both fields have at least one character.
                GUI.enabled = username.Length > 0 && password.Length > 0 && !resendemail;
                if(GUI.Button(new Rect(margin*3,req.height-24-margin,70,24),(string)Loc["18"],squarecirc.button))
                {
                    StartCoroutine(getuserinfoandlogin());
                }
            }
            else
            {
                GUI.enabled = true;
                // Closes the panel before starting sendverificationmail(true), so the coroutine
                // runs with no popup on screen.
                if(GUI.Button(new Rect(margin*3,req.height-24-margin,140,24),(string)Loc["61"],squarecirc.button))
                {
                    SetSelector(string.Empty);
                    StartCoroutine(sendverificationmail(true));
                }
            }

                GUI.enabled = true;
                // Cancel resets every login field, including resendemail, so the next opening
                // shows the normal login button again.
                if(GUI.Button(new Rect(req.width-margin*3-70,req.height-24-margin,70,24),(string)Loc["17"],squarecirc.button))
                {
                    username = string.Empty;
                    password = string.Empty;
                    wronglogin = string.Empty;
                    resendemail = false;
                    SetSelector(string.Empty);
                }
                // When no control has focus, for example right after the panel opens, the cursor
                // is placed in the username field.
                if(GUI.GetNameOfFocusedControl() == string.Empty)
                {
                    GUI.FocusControl("username");
                }

            GUI.EndGroup();
        }

        // Sign-up form. It asks for an address and its confirmation, and registers through the
        // newaccount coroutine.
        if(signinreq)
        {
            req = new Rect( (int)(scrw/2f-200f), (int)(scrh/2f-80f), 400, 160);

            GUI.skin = squarecirc;
            GUI.backgroundColor = new Color(cgui.r,cgui.g,cgui.b,alphaval);
            GUI.Box(req,string.Empty,nuova.box);
            GUI.backgroundColor = cgui;

            GUI.BeginGroup(req);
            GUI.Label(new Rect(margin,margin,req.width-margin*2,24),Loc["54"].Value.ToUpper(), StileTitolo);
            GUI.skin = circular;
            GUI.contentColor = cstandard;
            GUI.Label(new Rect(margin,44,100,24),(string)Loc["19"]);
            username = GUIAutoSelect.TextArea("username", new Rect(margin+100,44,req.width-100-margin*2,24), username);
            GUI.enabled = username.Length > 0 && username.Contains("@") && username.Contains(".") && username[username.Length-1] != '.';
            GUI.Label(new Rect(margin,44+29,100,24),(string)Loc["57"]);
            username2 = GUIAutoSelect.TextArea("usernamebis", new Rect(margin+100,44+29,req.width-100-margin*2,24), username2);
            if(wronglogin != string.Empty)
            {
                GUI.Label(new Rect(margin,44+58,req.width-margin*2,24),wronglogin);
            }
            // Submitting needs a non-empty username that exactly equals the confirmation, case
            // included.
            GUI.enabled = username.Length > 0 && username == username2;
            if(GUI.Button(new Rect(margin*3,req.height-24-margin,70,24),(string)Loc["54"],squarecirc.button))
            {
                StartCoroutine(newaccount());
            }

                GUI.enabled = true;
                if(GUI.Button(new Rect(req.width-margin*3-70,req.height-24-margin,70,24),(string)Loc["17"],squarecirc.button))
                {
                    username = string.Empty;
                    username2 = string.Empty;
                    wronglogin = string.Empty;
                    SetSelector(string.Empty);
                }
                // movefocus is a one-shot request. It pulls the cursor back to the username field
                // once and is cleared in the same pass.
                if(GUI.GetNameOfFocusedControl() == string.Empty || movefocus)
                {
                    movefocus = false;
                    GUI.FocusControl("username");
                }

            GUI.EndGroup();
        }

        // Logout confirmation. The first button runs logout() and then closes the panel; the
        // second only closes it.
        if(logoutreq)
        {
            req = new Rect( (int)scrw/2-150, (int)scrh/2-70, 300, 140);
            GUI.skin = squarecirc;
            GUI.backgroundColor = new Color(cgui.r,cgui.g,cgui.b,alphaval);
            GUI.Box(req,string.Empty,nuova.box);
            GUI.backgroundColor = cgui;
            GUI.BeginGroup(req);
            GUI.Label(new Rect(margin,margin,req.width-margin*2,24),Loc["16"].Value.ToUpper(), StileTitolo);
            GUI.skin = circular;
            GUI.contentColor = cstandard;
            if(GUI.Button(new Rect(margin*3,req.height-24-margin,70,24),(string)Loc["16"],squarecirc.button))
            {
                logout();
                SetSelector(string.Empty);
            }
            if(GUI.Button(new Rect(req.width-margin*3-70,req.height-24-margin,70,24),(string)Loc["17"],squarecirc.button))
            {
                SetSelector(string.Empty);
            }
            GUI.Label(new Rect(margin,44,req.width-margin*2,24),(string)Loc["15"],StileCentered);
            GUI.EndGroup();
        }

        // Rating prompt with three outcomes. Rate now and never both set rated permanently. Later
        // keeps rated unchanged and schedules the next prompt.
        if(ratereq)
        {
            req = new Rect( (int)scrw/2-210, (int)scrh/2-65, 420, 130);
            GUI.skin = squarecirc;
            GUI.backgroundColor = new Color(cgui.r,cgui.g,cgui.b,alphaval);
            GUI.Box(req,string.Empty,nuova.box);
            GUI.backgroundColor = cgui;
            GUI.BeginGroup(req);
            GUI.Label(new Rect(margin,margin,req.width-margin*2,24),Loc["94"].Value.ToUpper(), StileTitolo);
            GUI.skin = circular;
            GUI.contentColor = cstandard;
            GUI.Label(new Rect(margin,50,req.width-margin*2,24),(string)Loc["96"],StileCentered);
            if(GUI.Button(new Rect(margin*1,req.height-24-margin,120,24),(string)Loc["97"],squarecirc.button))
            {
                // Marks the app as rated, saves the flag, then opens the address held in
                // localisation entry "116" before closing.
                rated = true;
                WritePrefs("rated",rated.ToString());
                Application.OpenURL((string)Loc["116"]);
                SetSelector(string.Empty);
            }
            if(GUI.Button(new Rect((req.width-120)/2,req.height-24-margin,120,24),(string)Loc["98"],squarecirc.button))
            {
                // Postpones the prompt. With Time.time 100 and IntervalForRate 600, TimeForRate
                // becomes 700.
                WritePrefs("rated",rated.ToString());
                TimeForRate = Time.time + IntervalForRate;
                SetSelector(string.Empty);
            }
            if(GUI.Button(new Rect(req.width-margin*1-120,req.height-24-margin,120,24),(string)Loc["114"],squarecirc.button))
            {
                // Sets rated and saves it without opening any page, so the prompt is not scheduled
                // again.
                rated = true;
                WritePrefs("rated",rated.ToString());
                SetSelector(string.Empty);
            }
            GUI.EndGroup();
        }

        // Share panel with three icon buttons and captions. Its close button is drawn inside the
        // group at the top-right corner.
        if(sharereq)
        {
            req = new Rect( (int)scrw/2-180, (int)scrh/2-100, 360, 200);
            GUI.skin = squarecirc;
            GUI.backgroundColor = new Color(cgui.r,cgui.g,cgui.b,alphaval);
            GUI.Box(req,string.Empty,nuova.box);
            GUI.backgroundColor = cgui;
            GUI.BeginGroup(req);
            GUI.contentColor = cstandard;
            if(GUI.Button(new Rect(req.width-37,5,32,32),icon_close,StileEmpty))
            {
                SetSelector(string.Empty);
            }
            GUI.Label(new Rect(margin,margin,req.width-margin*2,24),Loc["91"].Value.ToUpper(), StileTitolo);
            GUI.skin = circular;
            GUI.contentColor = cstandard;
            GUI.enabled = false;
                if(GUI.Button(new Rect(margin*5,50,70,70),icon_photo))
                {
                    SetSelector(string.Empty);
                    StartCoroutine(MakePic());
                }
                if(GUI.Button(new Rect((req.width-70)/2,50,70,70),icon_shareproj))
                {
                    SetSelector(string.Empty);
                    StartCoroutine(ShareLink());
                }
            GUI.enabled = true;
            // The rate icon texture is chosen per language, for example "icone/rate_en" when lang
            // is "en". Clicking it does the same as rate now in the rating prompt.
            if(GUI.Button(new Rect(req.width-70-margin*5,50,70,70),Resources.Load<Texture2D>("icone/rate_"+lang)))
            {
                rated = true;
                WritePrefs("rated",rated.ToString());
                Application.OpenURL((string)Loc["116"]);
                SetSelector(string.Empty);
            }

            GUI.Label(new Rect(margin*5,130,70,60),(string)Loc["92"],StileCentered);
            GUI.Label(new Rect((req.width-70)/2,130,70,60),(string)Loc["93"],StileCentered);
            GUI.Label(new Rect(req.width-70-margin*5,130,70,60),(string)Loc["124"],StileCentered);

            GUI.EndGroup();
        }

        // First-run tutorial invitation. Its title and text are fixed strings, not looked up in
        // Loc.
        if(pretutorialreq)
        {
            req = new Rect( (int)(scrw/2f-200f), (int)(scrh/2f-100f), 400, 200);
            GUI.skin = nuova;
            GUI.backgroundColor = new Color(cgui.r,cgui.g,cgui.b,alphaval);
            GUI.Box(new Rect(req),"");
            GUI.backgroundColor = cgui;
            GUI.BeginGroup(req);
            GUI.Label(new Rect(margin,margin,req.width-margin*2,24), "TUTORIAL INIZIALE", squarecirc.label);
            GUI.skin = circular;
            GUI.contentColor = cstandard;
            GUI.Label(new Rect(margin,44,req.width-margin*2,100), "E' la prima volta che utilizzi l'applicazione.\nTi verrà ora proposto un tutorial,\nper imparare a muoverti e interagire con l'ambiente.\nCompletato il tutorial potrai esplorare i tuoi progetti.", StileCentered);
            GUI.skin = squarecirc;
            // Starting the tutorial forces navigation mode 1, applies and saves it, and enters
            // tutorial level 1 for that mode.
            if(GUI.Button(new Rect((int)(req.width-200f)/2,req.height-24-margin,200,24), "FAI IL TUTORIAL"))
            {
                SetSelector(string.Empty);
                navmode = 1;
                SetupNavigation();
                ResetCam();
                WritePrefs("navmode",navmode);
                tutmode = 1;
                tutlevel = 1;
                // newftl must receive the current ftl before ftl is pointed at tutfile. The skip
                // and finish paths later read newftl to return to the user's file.
                newftl = ftl;
                ftl = tutfile;
                Initialize();
                ZapFileList();
                StartCoroutine(DoLoad());
            }
            GUI.color = cgui;
            GUI.EndGroup();
        }

        // Three-page help carousel chosen by microtutlevel 0, 1 and 2. Each page has a title, a
        // text and a gesture icon drawn at half-transparent black.
        if(microtutreq)
        {
            req = new Rect( (int)(scrw/2f-200f), (int)(scrh/2f-100f), 400, 200);
            GUI.skin = nuova;
            GUI.backgroundColor = new Color(cgui.r,cgui.g,cgui.b,alphaval);
            GUI.Box(new Rect(req),"");
            GUI.backgroundColor = cgui;
            GUI.BeginGroup(req);
            // These are separate ifs, not else-ifs. A click that raises microtutlevel also runs
            // the next page's block in the same event pass.
            if(microtutlevel == 0)
            {
                GUI.Label(new Rect(margin,margin,req.width-margin*2,24), Loc["229"].Value.ToUpper(), StileTitolo);
                GUI.skin = circular;
                GUI.contentColor = cstandard;
                GUI.Label(new Rect(margin+32+margin,44,req.width-margin*3-32,100), (string)Loc["230"], StileCentered);
                GUI.color = new Color(0f,0f,0f,0.5f);
                GUI.DrawTexture(new Rect(margin,64,48,48),Resources.Load<Texture2D>("icone/singdrag"));
                GUI.color = cgui;
                GUI.skin = squarecirc;
                if(GUI.Button(new Rect((int)(req.width-200f)/2,req.height-24-margin,200,24), Loc["231"].Value.ToUpper()))
                {
                    microtutlevel++;
                }
                GUI.color = cgui;
            }
            if(microtutlevel == 1)
            {
                GUI.Label(new Rect(margin,margin,req.width-margin*2,24), Loc["232"].Value.ToUpper(), StileTitolo);
                GUI.skin = circular;
                GUI.contentColor = cstandard;
                GUI.Label(new Rect(margin+32+margin,44,req.width-margin*3-32,100), Loc["233"], StileCentered);
                GUI.color = new Color(0f,0f,0f,0.5f);
                GUI.DrawTexture(new Rect(margin,64,48,48),Resources.Load<Texture2D>("icone/doubtap"));
                GUI.color = cgui;
                GUI.skin = squarecirc;
                if(GUI.Button(new Rect((int)(req.width-200f)/2,req.height-24-margin,200,24), Loc["231"].Value.ToUpper()))
                {
                    microtutlevel++;
                }
                GUI.color = cgui;
            }
            if(microtutlevel == 2)
            {
                GUI.Label(new Rect(margin,margin,req.width-margin*2,24), Loc["66"].Value.ToUpper(), StileTitolo);
                GUI.skin = circular;
                GUI.contentColor = cstandard;
                GUI.Label(new Rect(margin+32+margin,44,req.width-margin*3-32,100), (string)Loc["67"], StileCentered);
                GUI.color = new Color(0f,0f,0f,0.5f);
                GUI.DrawTexture(new Rect(margin,64,48,48),Resources.Load<Texture2D>("icone/doubtap"));
                GUI.color = cgui;
                GUI.skin = squarecirc;
                // The last page saves microtutlevel as 3 and closes. No page matches 3, so the
                // help button resets it to 0 before reopening.
                if(GUI.Button(new Rect((int)(req.width-200f)/2,req.height-24-margin,200,24), Loc["234"].Value.ToUpper()))
                {
                    microtutlevel++;
                    WritePrefs("microtutlevel",microtutlevel);
                    SetSelector(string.Empty);
                }
                GUI.color = cgui;
            }
            GUI.EndGroup();   
        }

        // Navigation mode picker. It has one column per mode, a tutorial toggle and a sensitivity
        // slider.
        if(navireq)
        {
            req = new Rect( (int)(scrw/2f-245f), (int)(scrh/2f-150f), 490, 300);

            GUI.BeginGroup(req);
            GUI.skin = squarecirc;
            GUI.backgroundColor = new Color(cgui.r,cgui.g,cgui.b,alphaval);
            GUI.Box( new Rect(0,0,req.width,req.height),"");
            GUI.backgroundColor = cgui;
            GUI.Label(new Rect(margin,margin,req.width-margin*2,24),(string)Loc["1"]);
            GUI.skin = circular;
            GUI.contentColor = cstandard;
            // The active mode's button is tinted colorset. GUI.color is returned to cgui after
            // each button so only that one is highlighted.
            if(navmode == 1)
            {
                GUI.color = colorset;
            }
            // Each button is centred in its column. With margin 10, column 150 and nbsize 64, the
            // x positions are 53, 213 and 373.
            if(GUI.Button(new Rect(margin+(column-nbsize)/2,44,nbsize,nbsize), icon_dtap))
            {
                navmode = 1;
                SetupNavigation();
                ResetCam();
                WritePrefs("navmode",navmode);
                SetSelector(string.Empty);
                // Picking a mode also starts its tutorial when that mode's tutorial has not been
                // seen or showtut is on. The file swap is the same as in the first-run invitation.
                if(!tut1viewed || showtut)
                {
                    tutmode = 1;
                    tutlevel = 1;
                    newftl = ftl;
                    ftl = tutfile;
                    Initialize();
                    ZapFileList();
                    StartCoroutine(DoLoad());
                }
            }
            GUI.color = cgui;
            if(navmode == 2)
            {
                GUI.color = colorset;
            }
            if(GUI.Button(new Rect(margin*2+column+(column-nbsize)/2,44,nbsize,nbsize), icon_stap))
            {
                navmode = 2;
                SetupNavigation();
                ResetCam();
                WritePrefs("navmode",navmode);
                SetSelector(string.Empty);
                if(!tut2viewed || showtut)
                {
                    tutmode = 2;
                    tutlevel = 1;
                    newftl = ftl;
                    ftl = tutfile;
                    Initialize();
                    ZapFileList();
                    StartCoroutine(DoLoad());
                }
            }
            GUI.color = cgui;
            if(navmode == 3)
            {
                GUI.color = colorset;
            }
            
                if(GUI.Button(new Rect(margin*3+column*2+(column-nbsize)/2,44,nbsize,nbsize), icon_joy))
                {
                    navmode = 3;
                    SetupNavigation();
                    ResetCam();
                    WritePrefs("navmode",navmode);
                    SetSelector(string.Empty);
                    if(!tut3viewed || showtut)
                    {
                        tutmode = 3;
                        tutlevel = 1;
                        // Joystick mode calls SetupNavigation a second time, after tutmode has
                        // been set. The other two modes call it only before their tutorial values
                        // change.
                        SetupNavigation();
                        newftl = ftl;
                        ftl = tutfile;
                        Initialize();
                        ZapFileList();
                        StartCoroutine(DoLoad());
                    }
                }
                GUI.color = cgui;

                GUI.Label(new Rect(margin,115,150,24),(string)Loc["8"],StileCentered);

                GUI.Label(new Rect(margin*2+column,115,150,24),(string)Loc["127"],StileCentered);
                GUI.Label(new Rect(margin*3+column*2,115,150,24),(string)Loc["10"],StileCentered);

                GUI.skin = circular;
                GUI.contentColor = cstandard;
                // The show-tutorial toggle is usable only once the current mode's tutorial has
                // been seen.
                GUI.enabled = (navmode == 1 && tut1viewed || navmode == 2 && tut2viewed || navmode == 3 && tut3viewed);
                GUI.Label(new Rect(margin+48+150+margin,241,200,24), (string)Loc["41"]);
                // The button shows icon_flag when showtut is on and no image when it is off, so it
                // works as a check box. Each click saves showtut and all three seen flags.
                if(GUI.Button(new Rect(margin+150,231,48,48),showtut?icon_flag:null))
                {
                    showtut = !showtut;
                    WritePrefs("showtut",showtut.ToString());
                    WritePrefs("tut1viewed",tut1viewed.ToString());
                    WritePrefs("tut2viewed",tut2viewed.ToString());
                    WritePrefs("tut3viewed",tut3viewed.ToString());
                }
                GUI.enabled = true;
                GUI.Label(new Rect(req.width/2-100,130+nbsize,200,24),(string)Loc["7"],StileCentered);
                // Sensitivity is disabled in mode 2. The slider writes straight into
                // avatarscript.mouseSens within the range 0.5 to 3.
                GUI.enabled = navmode != 2;
                GUI.skin = slider;
                GUI.color = Color.gray;
                player.GetComponent<avatarscript>().mouseSens = GUI.HorizontalSlider(new Rect(req.width/2-120,90+nbsize,240,32), player.GetComponent<avatarscript>().mouseSens, 0.5f, 3f);
                GUI.skin = circular;
                GUI.color = cgui;
                GUI.enabled = true;
            GUI.EndGroup();

            // The close button appears only when the current mode's tutorial has been seen, so
            // this panel cannot be dismissed before then. It is drawn after EndGroup, in screen
            // coordinates overlapping the panel's top-right corner.
            if(navmode == 1 && tut1viewed || navmode == 2 && tut2viewed || navmode == 3 && tut3viewed)
            {
                GUI.skin = circular;
                GUI.contentColor = cstandard;
                if(GUI.Button(new Rect(req.xMax-18,req.yMin-30,48,48),icon_close))
                {
                    SetSelector(string.Empty);
                }
            }
        }

        // VR launch panel with two headset modes and a shop link. Each button closes the panel
        // after acting.
        if(vrnavireq)
        {
            req = new Rect( (int)(scrw/2f-245f), (int)(scrh/2f-125f), 490, 250);

            GUI.skin = squarecirc;
            GUI.backgroundColor = new Color(cgui.r,cgui.g,cgui.b,alphaval);
            GUI.Box(req,string.Empty,nuova.box);
            GUI.backgroundColor = cgui;
            GUI.BeginGroup(req);
            GUI.Label(new Rect(margin,margin,req.width-margin*2,24),(string)Loc["1"],StileTitolo);
            GUI.contentColor = cstandard;
            if(GUI.Button(new Rect(req.width-37,5,32,32),icon_close,StileEmpty))
            {
                SetSelector(string.Empty);
            }

            GUI.skin = circular;
            GUI.contentColor = cgui;
            // First option shows the VR icon, turns off one-button walking, turns on no-button
            // mode, then calls StartVR2.
            if(GUI.Button(new Rect(margin+(column-nbsize)/2,64,nbsize,nbsize), Resources.Load<Texture2D>("icone/cardboardsimple")))
            {
                icon.SetActive(true);
                player.GetComponent<avatarscript>().onebuttonwalk = false;
                player.GetComponent<avatarscript>().nobuttonmode = true;
                StartVR2();
                SetSelector(string.Empty);
            }
	        // Second option is the reverse: one-button walking on, no-button mode off, then
	        // StartVR.
	        if(GUI.Button(new Rect(margin*2+column+(column-nbsize)/2,64,nbsize,nbsize), Resources.Load<Texture2D>("icone/cardboard")))
            {
                player.GetComponent<avatarscript>().onebuttonwalk = true;
                player.GetComponent<avatarscript>().nobuttonmode = false;
                StartVR();
                SetSelector(string.Empty);
            }
	        // Opens the address held in localisation entry "236".
	        if(GUI.Button(new Rect(margin*3+column*2+(column-nbsize)/2,64,nbsize,nbsize), Resources.Load<Texture2D>("icone/cart")))
            {
                Application.OpenURL((string)Loc["236"]);
                SetSelector(string.Empty);
            }

            GUI.contentColor = cstandard;
            GUI.Label(new Rect(margin,160,column,48),(string)Loc["65"],StileCentered);
            GUI.Label(new Rect(margin*2+column,160,column,48),(string)Loc["125"],StileCentered);
            GUI.Label(new Rect(margin*3+column*2,160,column,48),(string)Loc["235"],StileCentered);

            GUI.contentColor = cgui;
            GUI.EndGroup();
        }

        // File browser. Previews are laid out in one horizontal row inside a centred panel of
        // panelw by panelh.
        if(loadreq)
        {
            CheckHorizScroll();
            req = new Rect( (int)((scrw-panelw)/2f),(int)((scrh-panelh)/2f),panelw,panelh);

            // avg is the scroll fraction from 0 at the first file to 1 at the last. With 4 files
            // and prww 300, the divisor is 930, so a scroll of 465 gives 0.5. It is used only when
            // there is more than one file.
            float avg = LoaderScrollPosition.x / ((filelist.Count-1)*(prww+10));
            if(filelist.Count > 1)
            {
                // The right arrow fades out as the list nears its end, and the left arrow fades in
                // as it leaves the start. At avg 0.5 both show at half opacity.
                GUI.color = new Color(1,1,1,1f-avg);
                GUI.DrawTexture(new Rect(req.xMax+30,req.yMin+120,104,104),Resources.Load<Texture2D>("icone/scroll"));
            }
            if(filelist.Count > 1)
            {
                GUI.color = new Color(1,1,1,1f*avg);
                // The negative width draws the same texture mirrored, pointing left.
                GUI.DrawTexture(new Rect(req.xMin-30,req.yMin+120,-104,104),Resources.Load<Texture2D>("icone/scroll"));
            }
            GUI.color = cgui;

            GUI.skin = nuova;
            GUI.Box(req,string.Empty,nuova.box);
            GUI.BeginGroup(req);

            GUI.contentColor = cstandard;
            // The close button exists only once a file is loaded, so a user without a file must
            // choose one.
            if(fileid != string.Empty && GUI.Button(new Rect(req.width-37,5,32,32),icon_close,StileEmpty))
            {
                // StopAllCoroutines cancels every coroutine running on this component, including
                // pending preview and list downloads, before the list is cleared.
                StopAllCoroutines();
                SetSelector(string.Empty);
                ZapFileList();
            }
            GUI.contentColor = cgui;

            GUI.Label(new Rect(margin,margin,req.width-margin*2,24),!LoadRevMode?Loc["241"].Value.ToUpper():Loc["242"].Value.ToUpper(), StileTitolo);
            GUI.skin = squarecirc;

            if(loadreq)
            {
                // In revision mode, filelist is replaced by the revisions of entry revtoview. This
                // must read the old list before anything reloads it. filelistloaded makes the swap
                // happen once.
                if(!filelistloaded && LoadRevMode)
                {
                    filelist = filelist[revtoview]["rev"].AsArray;
                    filelistloaded = true;
                }
                // In normal mode, the list request coroutine is started here. The empty and list
                // branches below draw nothing until filelistloaded becomes true.
                if(!filelistloaded && !LoadRevMode)
                {
                    StartCoroutine(WaitForRequestListFile());
                }

                // A loaded but empty list shows a single message instead of the scroll view.
                if(filelist.Count == 0 && filelistloaded)
                {
                    GUI.Label(new Rect(110,110,200,24),(string)Loc["84"],StileCentered);
                }

                if(filelist.Count > 0  && filelistloaded)
                {
                    GUI.skin = slider;
                    // The content rect is one preview high and (prww+10)*Count-10 wide. For
                    // example, 4 previews of width 300 give 1230.
                    LoaderScrollPosition = GUI.BeginScrollView(new Rect(margin,44,panelw-margin*2,panelh-54),
                                                               LoaderScrollPosition,
                                                               new Rect(0,40,(prww+10)*filelist.Count-10, prwh));
                    GUI.skin = circular;

                    // Previews are requested once per list. Every slot first gets the waiting
                    // texture, and each download coroutine receives its index j so its result can
                    // target that slot.
                    if(!previewcaricate)
                    {
                        pnglist = new Texture2D[filelist.Count];
                        for(int j = 0; j < filelist.Count; j++)
                        {
                            pnglist[j] = waiting;
                            // When nocache is set, a random query value is added so each request
                            // address differs and cached images are bypassed.
                            string url = "https://viewer.example/rest/services.php?m=preview&id=" + filelist[j]["id"].Value + (nocache ? "&rnd=" + UnityEngine.Random.value : string.Empty);
                            WWW www = new WWW (url);
                            StartCoroutine(WaitForRequestPNG(www,j));
                        }
                    }
                    previewcaricate = true;

                    // Friend pictures for revision mode are requested once. The flag is set before
                    // the coroutine starts so later passes do not start it again.
                    if(!friendpicloaded && LoadRevMode)
                    {
                        friendpicloaded = true;
                        StartCoroutine(WaitForRequestFriendPic());
                    }

                    for(int j = 0; j < filelist.Count; j++)
                    {
                        // An entry offers revisions only when its "rev" array is non-empty and it
                        // does not belong to "defaultuser".
                        bool revisionable = filelist[j]["rev"].Count > 0 && filelist[j]["user"].Value != "defaultuser";
                        Rect vpos = new Rect(10+(prww+10)*j,44,prww,prwh);
                        // Entries far outside the visible window are skipped. With prww 300, entry
                        // 2 spans x 630 to 930 and is drawn only for scroll positions from 298 to
                        // 930.
                        if(vpos.xMax >= LoaderScrollPosition.x && vpos.xMin <= LoaderScrollPosition.x+prww+32)
                        {
                            if(GUI.Button(new Rect((prww+10)*j,44,prww,prwh),pnglist[j],StileLoad) && !hasscrolled)
                            {
                            }
                            
                            // Setting ftl to the entry's id stops any scroll glide and sets
                            // StartingFromUrl. No load call is made here.
                            if(GUI.Button(new Rect((prww+10)*j,51+prwh,prww,42),LoadRevMode?Loc["243"].Value.ToUpper():Loc["240"].Value.ToUpper(),squarecirc.button))
                            {
                                scrollVelocity = 0;
                                ftl = filelist[j]["id"].Value;
                                StartingFromUrl = true;
                            }
                            GUI.color = cstandard;
                            // The name label is as wide as the measured name plus 20, drawn in
                            // white using rich-text colour tags.
                            float nw = squarecirc.label.CalcSize(new GUIContent(filelist[j]["name"].Value)).x+20;
                            GUI.Label(new Rect(20+(prww+10)*j,54,nw,24),"<color=white>"+filelist[j]["name"].Value+"</color>",squarecirc.label);
                            GUI.color = cgui;

                            // Revision entries also show a signature, the author's picture looked
                            // up by fbid, and a back button to the normal list.
                            if(LoadRevMode)
                            {
                                GUI.color = cstandard;
                                GUI.Label(new Rect(80+(prww+10)*j,44+prwh-24,230,24),filelist[j]["signature"].Value);
                                GUI.color = cgui;
                                GUI.DrawTexture(new Rect((prww+10)*j,44+prwh-60,60,60),GiveMeFriendPic(filelist[j]["fbid"].Value));
                                GUI.contentColor = cstandard;
                                // Going back reopens the normal list, and ZapFileList clears the
                                // revision list before the next pass.
                                if(GUI.Button(new Rect((prww+10)*j,98+prwh,prww,42),new GUIContent(Loc["239"].Value,Resources.Load<Texture2D>("icone/back")),squarecirc.button))
                                {
                                    SetSelector("load");
                                    ZapFileList();
                                }
                                GUI.contentColor = cgui;
                            }
                            
                            GUI.skin = circular;
                            if(!LoadRevMode)
                            {
                                // The revision button is drawn in its own group, so its contents
                                // use coordinates relative to the 42-unit-high strip below the
                                // preview.
                                Rect revposrect = new Rect((prww+10)*j,98+prwh,prww,42);
                                string revtxt = revisionable ? Loc["237"] : Loc["238"];
                                float revtxtlen = circular.label.CalcSize(new GUIContent(revtxt)).x;

                                GUI.BeginGroup(revposrect);
                                GUI.color = cgui;

                                GUI.enabled = revisionable;
                                // Switching to revisions stops all downloads, resets the three
                                // loaded flags and remembers j. The next pass then takes the
                                // revision branch above.
                                if(GUI.Button(new Rect(0,0,revposrect.width,42),revtxt,squarecirc.button))
                                {
                                    StopAllCoroutines();
                                    SetSelector("loadrev");
                                    friendpicloaded = false;
                                    filelistloaded = false;
                                    previewcaricate = false;
                                    revtoview = j;
                                    scrollVelocity = 0;
                                }
                                if(revisionable)
                                {
                                    // The revision count badge sits left of the centred caption.
                                    // With prww 300 and a text width of 80, it lands at 150-40-42
                                    // = 68.
                                    GUI.Label(new Rect(prww/2-revtxtlen/2f-42,5,32,32),filelist[j]["rev"].Count.ToString(),BulletStyle);
                                }
                                GUI.enabled = true;
                                GUI.EndGroup();
                            }
                        }
                    }
                    GUI.enabled = true;
                    GUI.EndScrollView();
                }
            }
            GUI.enabled = true;
            GUI.skin = circular;
            GUI.backgroundColor = cgui;
            GUI.contentColor = cgui;
            GUI.EndGroup();
        }

        // Settings panel. It is a 300-wide column on the right of the screen with a scrolling list
        // of toggles.
        if(settingsreq)
        {
            CheckVertScroll(ref SettingsScrollPosition);

            GUI.enabled = true;
            req = new Rect( (int)scrw-300, 0, 300, scrh);
            // An invisible button covering the rest of the screen closes the panel when the user
            // clicks outside it.
            if(GUI.Button(new Rect(0,0,scrw-300,scrh),string.Empty,StileEmpty))
            {
                SetSelector(string.Empty);
            }
            GUI.BeginGroup(req);
            GUI.skin = nuova;
            GUI.Box( new Rect(0,0,req.width,req.height),"");
            GUI.Label(new Rect(margin,margin,req.width-margin*2,24),(string)Loc["110"]);

            GUI.skin = slider;
            GUI.backgroundColor = cgui;
            // Scroll content is 850 high for a superadmin, to fit the extra rows, and 700
            // otherwise.
            SettingsScrollPosition = GUI.BeginScrollView(new Rect(margin,44,req.width-margin*2,req.height-24-margin*3),
                                                         SettingsScrollPosition,
                                                         new Rect(margin,44,req.width-16-margin*2,superadmin?850:700));

            GUI.skin = circular;
            GUI.contentColor = cstandard;
            // Rows are spaced sbsize+5 apart. Each section header adds a fixed offset (76, 108,
            // 140, 172) so the toggles below line up with their labels at the same multiplier.
            GUI.Label(new Rect(margin,44+(sbsize+5)*0,req.width-margin*4,sbsize/2),(string)Loc["111"],StileCentered);
            GUI.Label(new Rect(margin,76+(sbsize+5)*0,180,sbsize),(string)Loc["22"],StileSetting);
            GUI.Label(new Rect(margin,76+(sbsize+5)*1,180,sbsize),(string)Loc["23"],StileSetting);
            GUI.Label(new Rect(margin,76+(sbsize+5)*2,180,sbsize),(string)Loc["24"],StileSetting);
            GUI.Label(new Rect(margin,76+(sbsize+5)*3,180,sbsize),(string)Loc["25"],StileSetting);
            GUI.Label(new Rect(margin,76+(sbsize+5)*4,180,sbsize),(string)Loc["26"],StileSetting);
            GUI.Label(new Rect(margin,76+(sbsize+5)*5,180,sbsize),(string)Loc["27"],StileSetting);
            GUI.Label(new Rect(margin,76+(sbsize+5)*6,180,sbsize),(string)Loc["28"],StileSetting);
            GUI.Label(new Rect(margin,76+(sbsize+5)*7,180,sbsize),(string)Loc["29"],StileSetting);
            GUI.Label(new Rect(margin,76+(sbsize+5)*8,180,sbsize),(string)Loc["30"],StileSetting);
            GUI.Label(new Rect(margin,76+(sbsize+5)*9,180,sbsize),(string)Loc["31"],StileSetting);
            GUI.Label(new Rect(margin,76+(sbsize+5)*10,180,sbsize),(string)Loc["32"],StileSetting);

            GUI.Label(new Rect(margin,120+(sbsize+5)*10,req.width-margin*4,sbsize/2),(string)Loc["112"],StileCentered);
            GUI.Label(new Rect(margin,108+(sbsize+5)*11,180,sbsize),(string)Loc["108"],StileSetting);
            GUI.Label(new Rect(margin,108+(sbsize+5)*12,180,sbsize),(string)Loc["109"],StileSetting);
            GUI.Label(new Rect(margin,108+(sbsize+5)*13,180,sbsize),(string)Loc["33"],StileSetting);

            GUI.Label(new Rect(margin,152+(sbsize+5)*13,req.width-margin*4,sbsize/2),(string)Loc["119"],StileCentered);
            if(superadmin)
            {
                GUI.Label(new Rect(margin,184+(sbsize+5)*14,req.width-margin*4,sbsize/2),(string)Loc["113"],StileCentered);
                GUI.Label(new Rect(margin,172+(sbsize+5)*15,180,sbsize),(string)Loc["107"],StileSetting);
                GUI.Label(new Rect(margin,172+(sbsize+5)*16,180,sbsize),(string)Loc["34"],StileSetting);
                GUI.Label(new Rect(margin,172+(sbsize+5)*18,180,sbsize),"Abilita scelta navigazione",StileSetting);
            }

            // Only a superadmin can change candela. Everyone else sees it greyed out.
            GUI.enabled = superadmin;
            GUI.contentColor = candela?maincol:cgui;
            if(GUI.Button(new Rect(req.width-80,76+(sbsize+5)*0,50,28), candela?togon:togoff, nuova.toggle))
            {
                candela = !candela;
                WritePrefs("candela",candela.ToString());
            }
            GUI.enabled = true;
            GUI.contentColor = sunshadow?maincol:cgui;
            if(GUI.Button(new Rect(req.width-80,76+(sbsize+5)*1,50,28), sunshadow?togon:togoff, nuova.toggle))
            {
                sunshadow = !sunshadow;
                // The sun light's shadows switch between hard and none together with the flag.
                sole.GetComponent<Light>().shadows = sunshadow?UnityEngine.LightShadows.Hard:UnityEngine.LightShadows.None;
                WritePrefs("sunshadow",sunshadow.ToString());
            }
            GUI.enabled = true;
            GUI.contentColor = enhanced?maincol:cgui;
            // Enhanced mode saves the hardware anti-aliasing level, sets it to 0 and switches to
            // FXAA. Turning it off restores the saved level, and a non-zero level switches both
            // post-process filters off.
            if(GUI.Button(new Rect(req.width-80,76+(sbsize+5)*2,50,28), enhanced?togon:togoff, nuova.toggle))
            {
                enhanced = !enhanced;
                if(enhanced)
                {
                    tmphwaa = HWAA;
                    HWAA = 0;
                    this.FXAA = true;
                    this.SMAA = false;
                }
                else
                {
                    MainCam.hdr = false;
                    HWAA = tmphwaa;
                    if(HWAA != 0)
                    {
                        FXAA = false;
                        SMAA = false;
                    }
                }
                // Enhanced mode uses deferred lighting with HDR. Otherwise forward rendering is
                // used without HDR. All four related values are saved together.
                MainCam.renderingPath = enhanced?RenderingPath.DeferredLighting:RenderingPath.Forward;
                MainCam.hdr = enhanced;
                MainCam.GetComponent<FXAA>().enabled = this.FXAA;
                MainCam.GetComponent<SMAA>().enabled = this.SMAA;
                QualitySettings.antiAliasing = HWAA;
                WritePrefs("enhanced",enhanced.ToString());
                WritePrefs("HWAA",HWAA);
                WritePrefs("FXAA",this.FXAA.ToString());
                WritePrefs("SMAA",this.SMAA.ToString());
            }
            GUI.enabled = true;
            // The toggle's look comes from the SSAOEffect component's enabled state. A click flips
            // the SSAO field and copies it onto the component.
            GUI.contentColor = MainCam.GetComponent<SSAOEffect>().enabled?maincol:cgui;
            if(GUI.Button(new Rect(req.width-80,76+(sbsize+5)*3,50,28), MainCam.GetComponent<SSAOEffect>().enabled?togon:togoff, nuova.toggle))
            {
                SSAO = !SSAO;
                MainCam.GetComponent<SSAOEffect>().enabled = SSAO;
                WritePrefs("SSAO",SSAO.ToString());
            }
            GUI.enabled = true;
            GUI.contentColor = movingsky?maincol:cgui;
            if(GUI.Button(new Rect(req.width-80,76+(sbsize+5)*4,50,28), movingsky?togon:togoff, nuova.toggle))
            {
                movingsky = !movingsky;
                WritePrefs("movingsky",movingsky.ToString());
            }
            GUI.contentColor = aniso?maincol:cgui;
            if(GUI.Button(new Rect(req.width-80,76+(sbsize+5)*5,50,28), aniso?togon:togoff, nuova.toggle))
            {
                aniso = !aniso;
                // Anisotropic filtering is either forced on for all textures or turned off.
                QualitySettings.anisotropicFiltering = aniso?AnisotropicFiltering.ForceEnable:AnisotropicFiltering.Disable;
                WritePrefs("aniso",aniso.ToString());
            }
            // Hardware anti-aliasing is locked while enhanced mode is on. Each click steps 0 → 2 →
            // 4 → 8 → 0.
            GUI.enabled = !enhanced;
            GUI.contentColor = cgui;
            if(GUI.Button(new Rect(req.width-40-sbsize,76+(sbsize+5)*6,sbsize,sbsize), HWAA == 0 ? "Off" : HWAA.ToString()+"x"))
            {
                if(HWAA == 0 || HWAA == 2)
                {
                    HWAA += 2;
                }
                else if(HWAA == 8)
                {
                    HWAA = 0;
                }
                else if(HWAA == 4)
                {
                    HWAA = 8;
                }
                tmphwaa = HWAA;
                QualitySettings.antiAliasing = HWAA;

                // Any non-zero hardware level turns both post-process filters off, so they never
                // run alongside it.
                if(tmphwaa != 0)
                {
                    FXAA = false;
                    SMAA = false;
                    MainCam.GetComponent<FXAA>().enabled = this.FXAA;
                    MainCam.GetComponent<SMAA>().enabled = this.SMAA;
                }
                WritePrefs("HWAA",HWAA);
                WritePrefs("FXAA",this.FXAA.ToString());
                WritePrefs("SMAA",this.SMAA.ToString());
            }

            // FXAA and SMAA can be chosen only while hardware anti-aliasing is off. Turning either
            // one on turns the other off.
            GUI.enabled = HWAA == 0;
            GUI.contentColor = MainCam.GetComponent<FXAA>().enabled?maincol:cgui;
            if(GUI.Button(new Rect(req.width-80,76+(sbsize+5)*7,50,28), MainCam.GetComponent<FXAA>().enabled?togon:togoff, nuova.toggle))
            {
                FXAA = !FXAA;
                SMAA = false;
                MainCam.GetComponent<FXAA>().enabled = this.FXAA;
                MainCam.GetComponent<SMAA>().enabled = this.SMAA;
                WritePrefs("FXAA",this.FXAA.ToString());
                WritePrefs("SMAA",this.SMAA.ToString());
            }
            GUI.enabled = HWAA == 0;
            GUI.contentColor = MainCam.GetComponent<SMAA>().enabled?maincol:cgui;
            if(GUI.Button(new Rect(req.width-80,76+(sbsize+5)*8,50,28), MainCam.GetComponent<SMAA>().enabled?togon:togoff, nuova.toggle))
            {
                SMAA = !SMAA;
                FXAA = false;
                MainCam.GetComponent<FXAA>().enabled = this.FXAA;
                MainCam.GetComponent<SMAA>().enabled = this.SMAA;
                WritePrefs("FXAA",this.FXAA.ToString());
                WritePrefs("SMAA",this.SMAA.ToString());
            }
            GUI.enabled = true;
            GUI.contentColor = cgui;
            // The pixel light count steps up by one until 8, then wraps to 2. From 8 the next
            // value is 2, and a value below 2 climbs by one.
            if(GUI.Button(new Rect(req.width-40-sbsize,76+(sbsize+5)*9,sbsize,sbsize), PLN.ToString()))
            {
                if(PLN < 8)
                {
                    PLN++;
                }
                else
                {
                    PLN = 2;
                }
                QualitySettings.pixelLightCount = PLN;
                WritePrefs("PLN",PLN);
            }
            GUI.enabled = true;
            // The display is inverted: the toggle reads "on" when the frame limit is off. The
            // limit sets a 30 FPS target, and off sets 60.
            GUI.contentColor = fpslimit?cgui:maincol;
            if(GUI.Button(new Rect(req.width-80,76+(sbsize+5)*10,50,28), fpslimit?togoff:togon, nuova.toggle))
            {
                fpslimit = !fpslimit;
                Application.targetFrameRate = fpslimit?30:60;
                WritePrefs("fpslimit",fpslimit.ToString());
            }

            GUI.enabled = true;
            GUI.contentColor = joyhaxis<0?maincol:cgui;
            if(GUI.Button(new Rect(req.width-80,108+(sbsize+5)*11,50,28), joyhaxis<0?togon:togoff, nuova.toggle))
            {
                // Flipping the sign inverts the joystick axis. A negative value is shown as on.
                joyhaxis *= -1;
                WritePrefs("joyhaxis",joyhaxis);
            }
            GUI.enabled = true;
            GUI.contentColor = joyvaxis<0?maincol:cgui;
            if(GUI.Button(new Rect(req.width-80,108+(sbsize+5)*12,50,28), joyvaxis<0?togon:togoff, nuova.toggle))
            {
                joyvaxis *= -1;
                WritePrefs("joyvaxis",joyvaxis);
            }
            // Swapping the joystick hand only applies in navigation mode 3. InvertJoystick acts on
            // the change immediately.
            GUI.enabled = navmode == 3;
            GUI.contentColor = inverthand?maincol:cgui;
            if(GUI.Button(new Rect(req.width-80,108+(sbsize+5)*13,50,28), inverthand?togon:togoff, nuova.toggle))
            {
                inverthand = !inverthand;
                InvertJoystick(inverthand);
                WritePrefs("inverthand",inverthand.ToString());
            }
            // Each flag is disabled for the language already in use. Choosing the other one
            // reloads the strings through the LoadLang coroutine and saves the choice.
            GUI.enabled = lang != "it";
            GUI.contentColor = cgui;
            if(GUI.Button(new Rect(margin,140+(sbsize+5)*14,sbsize,sbsize), Resources.Load<Texture2D>("icone/flag_ita")))
            {
                lang = "it";
                StartCoroutine(LoadLang(lang));
                WritePrefs("lang",lang);
            }
            GUI.enabled = lang != "en";
            if(GUI.Button(new Rect(margin+sbsize+margin,140+(sbsize+5)*14,sbsize,sbsize), Resources.Load<Texture2D>("icone/flag_eng")))
            {
                lang = "en";
                StartCoroutine(LoadLang(lang));
                WritePrefs("lang",lang);
            }
            GUI.contentColor = cstandard;

            // Superadmin-only rows: the FPS counter, the debug overlay and the navigation-choice
            // button.
            if(superadmin)
            {
                GUI.enabled = true;
                GUI.contentColor = FPS?maincol:cgui;
                if(GUI.Button(new Rect(req.width-80,172+(sbsize+5)*15,50,28), FPS?togon:togoff, nuova.toggle))
                {
                    FPS = !FPS;
                    CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.OperationMode = FPS?CodeStage.AdvancedFPSCounter.OperationMode.Normal:CodeStage.AdvancedFPSCounter.OperationMode.Disabled;
                    WritePrefs("FPS",FPS.ToString());
                }
                GUI.enabled = true;
                GUI.contentColor = debugmode?maincol:cgui;
                if(GUI.Button(new Rect(req.width-80,172+(sbsize+5)*16,50,28), debugmode?togon:togoff, nuova.toggle))
                {
                    debugmode = !debugmode;
                    // The debug flag is saved as 1 or 0, while the other toggles here are saved as
                    // their string form.
                    WritePrefs("debugmode",debugmode?1:0);
                }
                GUI.contentColor = cgui;
                GUI.enabled = true;
                GUI.contentColor = navchoiceenabled?maincol:cgui;
                if(GUI.Button(new Rect(req.width-80,172+(sbsize+5)*18,50,28), navchoiceenabled?togon:togoff, nuova.toggle))
                {
                    navchoiceenabled = !navchoiceenabled;
                    // Disabling the navigation choice resets navmode to 1, because the toolbar no
                    // longer shows the button to change it.
                    if(!navchoiceenabled)
                    {
                        navmode = 1;
                    }
                    WritePrefs("navchoiceenabled",navchoiceenabled.ToString());
                }
                GUI.contentColor = cgui;
            }

            GUI.EndScrollView();
            GUI.EndGroup();

            GUI.enabled = true;
            GUI.contentColor = cstandard;
            // The close button is drawn after EndGroup, so its position is in screen coordinates
            // at the panel's top-right corner.
            if(GUI.Button(new Rect(req.xMax-42,req.yMin+5,32,32),icon_close))
            {
                SetSelector(string.Empty);
            }

        }

        // Material variant panel for the selected face. tmpmat holds a working copy of the current
        // object's materials.
        if(changematreq)
        {
            CheckVertScroll(ref MatChangeScrollPos);

            // The copy is rebuilt when it is missing or its length no longer matches currdata.mat.
            // Diffuse, bump, colour, rotation and size are copied, but shadername is not.
            if(tmpmat == null || tmpmat.Length != currdata.mat.Length)
            {
                tmpmat = new mymat[currdata.mat.Length];
                for(int i = 0; i < tmpmat.Length; i++)
                {
                    tmpmat[i] = new mymat();
                    tmpmat[i].tex_diff = currdata.mat[i].tex_diff;
                    tmpmat[i].tex_bump = currdata.mat[i].tex_bump;
                    tmpmat[i].colore = currdata.mat[i].colore;
                    tmpmat[i].texrot = currdata.mat[i].texrot;
                    tmpmat[i].texsize = currdata.mat[i].texsize;
                }
            }

            GUI.enabled = true;
            req = new Rect( (int)scrw-300, 0, 300, scrh);
            // Closing by clicking outside hides the long-press icon, discards the working copy and
            // destroys the main camera's GUILayer. The close button below does the same.
            if(GUI.Button(new Rect(0,0,scrw-300,scrh),string.Empty,StileEmpty))
            {
                SetSelector(string.Empty);
                longpressicon.SetActive(false);
                tmpmat = null;
                DestroyImmediate(Camera.main.GetComponent<GUILayer>());
            }

            GUI.BeginGroup(req);
            GUI.skin = nuova;
            GUI.Box( new Rect(0,0,req.width,req.height),"");
            GUI.Label(new Rect(margin,margin,req.width-margin*2,24),Loc["68"].Value.ToUpper());

            GUI.skin = slider;
            GUI.backgroundColor = cgui;
            prwsize = 40;

            req2 = new Rect(margin,44,req.width-margin*2, req.height-44-margin);
            GUI.BeginGroup(req2);
            
                // Content height is one row of prwsize per variant. For example, 12 variants give
                // 480.
                MatChangeScrollPos = GUI.BeginScrollView(new Rect(0,0,req2.width, req2.height),
                                                     MatChangeScrollPos,
                                                     new Rect(0,0,req2.width-margin-6,Variants.Count*prwsize));
                GUI.skin = circular;

                for(int k = 0; k < Variants.Count; k++)
                {
                    // The active variant gets a filled radio icon in the highlight colour. The
                    // others get the base icon.
                    if(currdata.variantnumb == k)
                    {
                        GUI.contentColor = maincol;
                        GUI.Label(new Rect(0,8+prwsize*k,24,24),Resources.Load<Texture2D>("guielem/radio_on"));
                    }
                    else
                    {
                        GUI.contentColor = cstandard;
                        GUI.Label(new Rect(0,8+prwsize*k,24,24),Resources.Load<Texture2D>("guielem/flagbase"));
                    }

                    // Clicking a row writes variant k's colour, texture, rotation, size and shader
                    // into the working copy of face currface, records k, and calls ApplyMaterial.
                    if(GUI.Button(new Rect(0,prwsize*k,prwsize+24,prwsize),new GUIContent("",Variants[k]["title_"+lang].Value),StileVariants))
                    {
                        tmpmat[currface].colore = getcapcolor(Variants,k);
                        tmpmat[currface].tex_diff = Variants[k]["tex"].Value;
                        tmpmat[currface].texrot = getcaprotation(Variants,k);
                        tmpmat[currface].texsize = getcapsize(Variants,k);
                        tmpmat[currface].shadername = getcapshader(Variants,k);
                        currdata.variantnumb = k;
                        ApplyMaterial();
                        // Clearing the copy makes the next pass rebuild it from currdata.mat.
                        tmpmat = null;
                    }

                    // The swatch is tinted with the variant's colour for display.
                    GUI.color = getcapcolorforGUI(Variants,k);
                    GUI.DrawTexture(new Rect(24,prwsize*k+1,prwsize-2,prwsize-2),getcaptex(Variants,k));
                    GUI.color = cgui;

                    GUI.Label(new Rect(24+prwsize+5,prwsize*k+4,req2.width-prwsize-5-margin,prwsize-4), Variants[k]["title_"+lang].Value, StileVariants);
                }

                GUI.EndScrollView();
            GUI.EndGroup();
            GUI.EndGroup();
            GUI.enabled = true;
            GUI.contentColor = cstandard;
                if(GUI.Button(new Rect(req.xMax-42,req.yMin+5,32,32),icon_close))
                {
                    SetSelector(string.Empty);
                    longpressicon.SetActive(false);
                    tmpmat = null;
                    DestroyImmediate(Camera.main.GetComponent<GUILayer>());
                }
        }

        // Same list layout as the material panel, but clicking applies a whole-object variant
        // chosen by the object's type.
        if(variantsreq)
        {
            CheckVertScroll(ref VariScrollPos);
            GUI.enabled = true;
            req = new Rect( (int)scrw-300, 0, 300, scrh);
            if(GUI.Button(new Rect(0,0,scrw-300,scrh),string.Empty,StileEmpty))
            {
                SetSelector(string.Empty);
                longpressicon.SetActive(false);
                tmpmat = null;
                DestroyImmediate(Camera.main.GetComponent<GUILayer>());
            }

            GUI.BeginGroup(req);
            GUI.skin = nuova;
            GUI.Box( new Rect(0,0,req.width,req.height),"");
            GUI.Label(new Rect(margin,margin,req.width-margin*2,24),Loc["69"].Value.ToUpper());
            GUI.skin = slider;
            GUI.backgroundColor = cgui;
            prwsize = 40;
            req2 = new Rect(margin,44,req.width-margin*2, req.height-44-margin);
            GUI.BeginGroup(req2);
                VariScrollPos = GUI.BeginScrollView(new Rect(0,0,req2.width, req2.height),
                                                     VariScrollPos,
                                                     new Rect(0,0,req2.width-margin-6,Variants.Count*prwsize));
                GUI.skin = circular;
                for(int k = 0; k < Variants.Count; k++)
                {
                    if(currdata.variantnumb == k)
                    {
                        GUI.contentColor = maincol;
                        GUI.Label(new Rect(0,8+prwsize*k,24,24),Resources.Load<Texture2D>("guielem/radio_on"));
                    }
                    else
                    {
                        GUI.contentColor = cstandard;
                        GUI.Label(new Rect(0,8+prwsize*k,24,24),Resources.Load<Texture2D>("guielem/flagbase"));
                    }

                    if(GUI.Button(new Rect(0,prwsize*k,prwsize+24,prwsize),new GUIContent("",Variants[k]["title_"+lang].Value),StileVariants))
                    {
                        // Only the types "ARREDO" and "WDWALL" have a variant applier. For any
                        // other type, the click only refreshes colname.
                        if(currdata.tipo == "ARREDO")
                        {
                            ApplyArredoVariant(current,Variants,k);
                        }
                        
                        if(currdata.tipo == "WDWALL")
                        {
                            ApplyWDVariant(currinfiss,Variants,k);
                        }
                        
                        // The title is read from currdata.variantnumb after the apply call, so it
                        // names whatever variant number that call left in currdata.
                        colname = Variants[currdata.variantnumb]["title_"+lang].Value;
                    }

                    GUI.color = getvarcolorforGUI(Variants,k);
                    GUI.DrawTexture(new Rect(24,prwsize*k+1,prwsize-2,prwsize-2),getvartex(Variants,k));
                    GUI.color = cgui;
                    GUI.Label(new Rect(24+prwsize+5,prwsize*k+4,req2.width-prwsize-5-margin,prwsize-4), Variants[k]["title_"+lang].Value, StileVariants);
                }
                GUI.EndScrollView();
            GUI.EndGroup();
            GUI.EndGroup();
            GUI.enabled = true;
            GUI.contentColor = cstandard;
                if(GUI.Button(new Rect(req.xMax-42,req.yMin+5,32,32),icon_close))
                {
                    SetSelector(string.Empty);
                    longpressicon.SetActive(false);
                    tmpmat = null;
                    DestroyImmediate(Camera.main.GetComponent<GUILayer>());
                }
        }

        GUI.skin = null;
        GUI.contentColor = cgui;

        // The log message, step gear and progress overlays are drawn after every panel so they sit
        // on top of them.
        DisplayLogMessage();
        DisplayStepGear();

        DisplayProgress();
        
        GUI.skin = circular;
        GUI.contentColor = cgui;
        
        GUI.backgroundColor = cgui;

        if(GvrViewer.Instance.BackButtonPressed && Event.current.type == EventType.Repaint)	// OnGUI gira a ogni evento: una volta sola a frame
        {
            // Whichever way vrmode flips, the frame rate, vSync, walk flags and icon are then
            // reset to the values the normal interface uses.
            vrmode = !vrmode;
	        SetVRMode(vrmode);
            ResetCam();

            Application.targetFrameRate = fpslimit?30:60;
            QualitySettings.vSyncCount = 1;
            player.GetComponent<avatarscript>().onebuttonwalk = false;
            player.GetComponent<avatarscript>().nobuttonmode = false;
            icon.SetActive(false);
        }

        // The toolbar appears only outside VR and while no popup is open.
        if(!vrmode && !anyrequester)
        {
            // The logo button is locked during any tutorial. It expands or collapses the toolbar
            // and always turns material-change mode off.
            GUI.enabled = !anyrequester && tutlevel == 0;
            if(GUI.Button( new Rect( 5, 5, nbsize, nbsize), Resources.Load<Texture2D>("gear/logocirc")))
            {
                showmain = !showmain;
                changemat = false;
                longpressicon.SetActive(changemat);
            }
            GUI.contentColor = cstandard;
            GUI.enabled = !anyrequester;
	
            // When collapsed, only the day/night switch appears next to the logo.
            if(!showmain)
            {
                if(GUI.Button( new Rect( 5+(nbsize+5)*1, 5, nbsize, nbsize), sunlight?icon_giorno:icon_notte))
                {
                    // Day/night swaps the sun's colour and intensity, the skybox and the ambient
                    // light together. Unlike the avatar light, this choice is not saved.
                    sunlight = !sunlight;
                    if(!sunlight)
                    {
                        sole.GetComponent<Light>().color = csun_night;
                        RenderSettings.skybox = night;
                        RenderSettings.ambientLight = cambientnight;
                        sole.GetComponent<Light>().intensity = moonlightintens;
                    }
                    else
                    {
                        sole.GetComponent<Light>().color = csun_day;
                        RenderSettings.skybox = sunny;
                        RenderSettings.ambientLight = cambientday;
                        sole.GetComponent<Light>().intensity = sunlightintens;
                    }
                    SetHUD(sunlight?Loc["12"]:Loc["11"],2);
                }
            }
            {
                if(showmain)
                {
                    GUI.enabled = !anyrequester;
                    // Shows login when logged out and logout when logged in, each opening the
                    // matching panel.
                    if(GUI.Button( new Rect( 5+(nbsize+5)*1, 5, nbsize, nbsize), !isloggedin?icon_login:icon_logout))
                    {
                        if(!isloggedin)
                        {
                            SetSelector("logorsign");
                        }
                        else
                        {
                            SetSelector("logout");
                        }
                    }
                    // The load button needs a logged-in user.
                    GUI.enabled = isloggedin && !loadreq;
                    if(GUI.Button( new Rect( 5+(nbsize+5)*2, 5, nbsize, nbsize), icon_load))
                    {
                        SetSelector("load");
                    }

                    GUI.enabled = !anyrequester;
                    if(GUI.Button( new Rect( 5+(nbsize+5)*3, 5, nbsize, nbsize), sunlight?icon_giorno:icon_notte))
                    {
                        sunlight = !sunlight;
                        if(!sunlight)
                        {
                            sole.GetComponent<Light>().color = csun_night;
                            RenderSettings.skybox = night;
                            RenderSettings.ambientLight = cambientnight;
                            sole.GetComponent<Light>().intensity = moonlightintens;
                        }
                        else
                        {
                            sole.GetComponent<Light>().color = csun_day;
                            RenderSettings.skybox = sunny;
                            RenderSettings.ambientLight = cambientday;
                            sole.GetComponent<Light>().intensity = sunlightintens;
                        }
                        SetHUD(sunlight?Loc["12"]:Loc["11"],2);
                    }

                    GUI.enabled = !anyrequester;
                    if(GUI.Button( new Rect( 5+(nbsize+5)*4, 5, nbsize, nbsize), Resources.Load<Texture2D>(avatarlight?"icone/avlight_on":"icone/avlight_off")))
                    {
                        avatarlight = !avatarlight;
                        GameObject.Find("avatarlight").GetComponent<Light>().enabled = avatarlight;
                        SetHUD(avatarlight?Loc["13"]:Loc["14"],2);
                        WritePrefs("avatarlight",avatarlight.ToString());
                    }

                    GUI.enabled = !anyrequester;
                    // The avatar type cycles 0 → 1 → 2 → 0, and the icon texture is chosen by the
                    // current type.
                    if(GUI.Button( new Rect( 5+(nbsize+5)*5, 5, nbsize, nbsize), Resources.Load<Texture2D>("icone/avatar"+avatartype.ToString())))
                    {
                        if(avatartype < 2)
                        {
                            avatartype++;
                        }
                        else
                        {
                            avatartype = 0;
                        }

                        // The heights are 1.7, 1 and 0.5. For type 1, the controller's center is
                        // 0.5 and its height 1, so the capsule's base stays at the player's
                        // origin, and the first child sits at 0.9.
                        float h = 0;
                        if(avatartype == 0)
                        {
                            h = 1.7f;
                        }
                        if(avatartype == 1)
                        {
                            h = 1f;
                        }
                        if(avatartype == 2)
                        {
                            h = 0.5f;
                        }
                        player.GetComponent<CharacterController>().center = new Vector3(0,h/2,0);
                        player.GetComponent<CharacterController>().height = h;
                        player.transform.GetChild(0).transform.localPosition = new Vector3(0,h - 0.1f,0);
                        // Puts the camera at the new height above the player at once, keeping its
                        // x and z.
                        MainCam.transform.position = new Vector3(MainCam.transform.position.x,player.transform.position.y+h,MainCam.transform.position.z);
                    }
                    
                    // Slots after the navigation button shift left by one when it is hidden.
                    if(navchoiceenabled)
                    {
                        GUI.enabled = !anyrequester;
                        if(GUI.Button( new Rect( 5+(nbsize+5)*6, 5, nbsize, nbsize), navmode==1?icon_dtap:navmode==2?icon_stap:icon_joy))
                        {
                            SetSelector("shownavi");
                        }
                    }
                    
                    GUI.enabled = !anyrequester;
                    if(GUI.Button( new Rect( 5+(nbsize+5)*(navchoiceenabled?7:6), 5, nbsize, nbsize), icon_share))
                    {
                        SetSelector("share");
                    }

                    if(haveplants)
                    {
                        GUI.enabled = !anyrequester && haveplants;
                        GUI.contentColor = showplants?maincol:cstandard;
                        if(GUI.Button( new Rect( 5+(nbsize+5)*(navchoiceenabled?8:7), 5, nbsize, nbsize), icon_plants_on))
                        {
                            showplants = !showplants;
                            SetPlantsVisible(showplants);
                        }
                        GUI.contentColor = cstandard;
                    }

                    GUI.enabled = !anyrequester;
                    // The settings slot index depends on the two optional buttons. For example,
                    // navchoiceenabled true with no plants puts share at 7 and settings at 8, and
                    // the VR button then goes to 9.
                    if(GUI.Button( new Rect( 5+(nbsize+5)*(navchoiceenabled?haveplants?9:8:haveplants?8:7), 5, nbsize, nbsize), icon_settings))
                    {
                        SetSelector("showsettings");
                    }

                    if(isphone)
                    {
                        GUI.enabled = !anyrequester;
                        // The VR button appears only on phones and opens the VR launch panel.
                        if(GUI.Button(new Rect(5+(nbsize+5)*(navchoiceenabled?haveplants?10:9:haveplants?9:8),5,nbsize,nbsize), Resources.Load<Texture2D>(!vrmode?"icone/cardboardon":"icone/cardboardoff")))
	                    {
		                    SetSelector("vrnavi");
	                    }
                    }
                }
            }
        }
        
        GUI.skin = null;
        GUI.contentColor = cgui;
        GUI.enabled = true;

        // The skip button appears during a tutorial only when no popup is open and the current
        // mode's tutorial was seen before.
        if(!anyrequester && tutlevel > 0 && (navmode == 1 && tut1viewed || navmode == 2 && tut2viewed || navmode == 3 && tut3viewed))
        {
            GUI.skin = circular;
            GUI.contentColor = cstandard;
            if(GUI.Button(new Rect(scrw-5-nbsize,5,nbsize,nbsize), Resources.Load<Texture2D>("icone/skip")))
            {
                ClearHUD();
                tutmode = 0;
                tutlevel = 0;
                // Returns to the file saved in newftl. If that is empty, the load panel opens
                // instead. Unlike the final-step button, it marks nothing as seen and never falls
                // back to the demo file.
                ftl = newftl;
                Initialize();
                ZapFileList();
                if(ftl != string.Empty)
                {
                    StartCoroutine(DoLoad());
                }
                else
                {
                    SetSelector("load");
                }
            }
            GUI.contentColor = cgui;
        }
        GUI.enabled = true;
        // While a user's own file is loading, a close button aborts it. It stops every coroutine,
        // resets, clears the list and empties ftl. It shares the top-right slot with the tutorial
        // and help buttons.
        if(inload && fileid != demofile && fileid != tutfile && isloggedin) 
        {
            {
                GUI.skin = circular;
                GUI.contentColor = cstandard;
                if(GUI.Button(new Rect(scrw-5-nbsize,5,nbsize,nbsize), icon_close))
                {
                    StopAllCoroutines();
                    Initialize();
                    ZapFileList();
                    inload = false;
                    ftl = string.Empty;
                }
                GUI.contentColor = cgui;
            }
        }

        GUI.enabled = !anyrequester;
        // Help appears when nothing is loading, no popup is open, VR is off and no tutorial is
        // running. It always reopens the help carousel at page 0.
        if(!inload && !anyrequester && !vrmode && tutlevel == 0)
        {
            GUI.skin = circular;
            GUI.contentColor = cstandard;

            if(GUI.Button(new Rect(scrw-5-nbsize,5,nbsize,nbsize), Resources.Load<Texture2D>("icone/help")))
            {
                microtutlevel = 0;
                SetSelector("microtutorial");
            }

            GUI.contentColor = cgui;
        }
    }
}
