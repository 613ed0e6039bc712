/*
 * Shows an intro overlay until the player opts out through a stored skipintro preference, then
 * loads the Viewer scene. The startload flag makes the scene load happen only once, whichever path
 * asks for it first. WakeupFromURL also stores the data it receives as a preference, for the next
 * scene to read.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class intro : MonoBehaviour {
	
	private GUIStyle vuoto;
	private int skipintro;
	private bool startload;
	private click myclick;
	
	void Awake(){
		vuoto = new GUIStyle();
		vuoto.BaseTextColor(Color.white);
		vuoto.alignment = TextAnchor.MiddleCenter;
		// Seeding 0 on first run makes the overlay show until the player opts out.
		if(!PlayerPrefs.HasKey("skipintro")) PlayerPrefs.SetInt("skipintro", 0);
		PlayerPrefs.Save();
		skipintro = PlayerPrefs.GetInt("skipintro");
		Debug.Log(skipintro);
		
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnGUI () {
	
		if(skipintro == 0){
			GUI.DrawTexture( new Rect(100,100,Screen.width-200,Screen.height-200), Resources.Load<Texture2D>("mytextures/overlay"), ScaleMode.ScaleToFit);
			// Opting out saves skipintro as 1 before loading, so later launches go straight to
			// Viewer.
			if(GUI.Button(new Rect(10,Screen.height-34,200,24),"Non mostrare più",vuoto)){
				skipintro = 1;
				PlayerPrefs.SetInt("skipintro", skipintro);
				PlayerPrefs.Save();
				LoadViewer();
			}
			if(GUI.Button(new Rect(0,0,Screen.width,Screen.height-50),"SPIEGAZIONI DIFFERENZA EDITOR - APP MOBILE",vuoto)){
				LoadViewer();
			}
		}else{
			// OnGUI runs repeatedly, so this call depends on startload to avoid queuing repeated
			// scene loads.
			LoadViewer();
		}
		
	}
	
	void LoadViewer(){
		if(!startload){
			Debug.Log("CARICO!!");
			startload = true;
			SceneManager.LoadScene("Viewer");
		}
	}
	
	IEnumerator waitandjump(){
		yield return new WaitForSeconds(5);
	}
	
	public void WakeupFromURL(string data){
		if(!startload){
			Debug.Log("CARICO!!");
			startload = true;
			SceneManager.LoadScene("Viewer");
		}
		PlayerPrefs.SetString("url", data);	// click.Awake lo legge nella scena Viewer
		PlayerPrefs.Save();
	}
}
