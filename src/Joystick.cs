using UnityEngine;
using System.Collections;

// Navigazione che avatarscript non fa: trascinamento per guardarsi intorno (navmode 1 e 2),
// i due stick MoveJoy e RotJoy (navmode 3) e i passi del tutorial che ne dipendono
public class Joystick : MonoBehaviour
{
	const float lato = 200f;		// lato degli stick in pixel
	const float velocita = 1f;		// m/s a stick tutto spostato
	const float gradipx = 0.2f;		// gradi per pixel trascinato, per mouseSens

	click myclick;
	avatarscript avatar;
	CharacterController cc;

	// gesto in corso: dove è il dito, se è cominciato sulla GUI, quale stick tiene (0 nessuno, 1 MoveJoy, 2 RotJoy)
	Vector3 ultimo;
	bool sullagui;
	int stick;
	// quanto ha fatto il gesto, per il tutorial
	float girato, tenuto, camminato;

	void Start()
	{
		myclick = GameObject.Find("MainObject").GetComponent<click>();
		avatar = GetComponent<avatarscript>();
		cc = GetComponent<CharacterController>();
	}

	// Dopo l'attesa, il passo successivo del tutorial (una volta sola per passo)
	public IEnumerator advancetut(float seconds)
	{
		int livello = myclick.tutlevel;
		yield return new WaitForSeconds(seconds);
		if (myclick.tutlevel == livello)
		{
			myclick.tutlevel++;
			myclick.joymode = false;
			myclick.SetupNavigation();
		}
	}

	void Update()
	{
		bool libero = !myclick.vrmode && !myclick.anyrequester;
		if (Input.GetMouseButtonDown(0))
		{
			sullagui = myclick.IsInGuiVirtual();
			ultimo = Input.mousePosition;
			girato = 0f;
			tenuto = 0f;
			camminato = 0f;
			stick = 0;
			if (libero && !sullagui && myclick.navmode == 3 && myclick.movejoy.activeInHierarchy)
			{
				if (Stick(myclick.movejoy).Contains(ultimo))
				{
					stick = 1;
				}
				else if (Stick(myclick.rotjoy).Contains(ultimo))
				{
					stick = 2;
				}
			}
		}
		if (!Input.GetMouseButton(0) || !libero)
		{
			stick = 0;
		}
		myclick.activejoystick = stick != 0;
		if (!Input.GetMouseButton(0) || !libero || sullagui)
		{
			return;
		}

		Vector2 delta = Input.mousePosition - ultimo;
		ultimo = Input.mousePosition;
		tenuto += Time.deltaTime;
		if (myclick.navmode == 1 || myclick.navmode == 2 || stick == 2)
		{
			Ruota(delta);
		}
		if (stick == 1)
		{
			// MoveJoy: spostamento dal centro, al massimo mezzo lato
			Rect r = Stick(myclick.movejoy);
			Vector2 dev = new Vector2(ultimo.x - r.x - lato / 2f, ultimo.y - r.y - lato / 2f) / (lato / 2f);
			if (dev.magnitude > 1f)
			{
				dev = dev / dev.magnitude;
			}
			if (cc.enabled)
			{
				cc.SimpleMove(Quaternion.Euler(0f, transform.eulerAngles.y, 0f) * new Vector3(dev.x, 0f, dev.y) * velocita);
				camminato += dev.magnitude * velocita * Time.deltaTime;
			}
		}
		Tutorial();
	}

	// Trascinamento: l'avatar gira (orizzontale), la camera alza o abbassa lo sguardo entro ±80°
	void Ruota(Vector2 delta)
	{
		float k = gradipx * avatar.mouseSens;
		transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y + delta.x * k * myclick.joyhaxis, 0f);
		Transform cam = myclick.MainCam.transform;
		float su = cam.localEulerAngles.x > 180f ? cam.localEulerAngles.x - 360f : cam.localEulerAngles.x;
		su = Mathf.Clamp(su - delta.y * k * myclick.joyvaxis, -80f, 80f);
		cam.localEulerAngles = new Vector3(su, cam.localEulerAngles.y, cam.localEulerAngles.z);
		girato += (Mathf.Abs(delta.x) + Mathf.Abs(delta.y)) * k;
	}

	// I passi del tutorial lasciati a questa navigazione: fatto il gesto, si va avanti
	void Tutorial()
	{
		int modo = myclick.tutmode, livello = myclick.tutlevel;
		bool fatto = (livello == 4 && (modo == 1 || modo == 2) && girato > 20f)
			|| (livello == 3 && modo == 2 && tenuto > 1f)
			|| (livello == 3 && modo == 3 && camminato > 0.5f)
			|| (livello == 4 && modo == 3 && stick == 2 && girato > 20f);
		if (fatto && !myclick.joymode)
		{
			myclick.ClearHUD();
			myclick.joymode = true;
			StartCoroutine(advancetut(1f));
		}
	}

	// Area dello stick sullo schermo (origine in basso a sinistra), all'ancora della sua RectTransform
	Rect Stick(GameObject joy)
	{
		RectTransform rt = joy.GetComponent<RectTransform>();
		return new Rect(rt.anchorMin.x * Screen.width + rt.anchoredPosition3D.x, rt.anchorMin.y * Screen.height + rt.anchoredPosition3D.y, lato, lato);
	}
}
