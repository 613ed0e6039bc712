/*
 * Stores the settings of one placed object, from sizes, skew and materials to vertici and the obj_
 * and luce_ fields. ApplyMaterial reads it, and CopyData copies it field by field onto a
 * replacement object.
 */
using UnityEngine;

public class data: MonoBehaviour
{
	public string nome;
	public string tipo;
	public int id;
	public float xsize;
	public float ysize;
	public float zsize;
	public int daterra;
	public Vector3 rotazione;
	public float xskew;
	public float zskew;
	public Vector3 posizione;
	public bool bloccato;
	public string nota = string.Empty;

	public mymat[] mat;

	public int curvatura;
	public bool structural;
	public bool drawquote = true;
	public bool zocleft;
	public bool zocright;

	public string floortype;
	public Vector2[] vertici;
	public float perimetro;
	public float area;
	public bool hasceil;

	public string wdmodel;
	public float yfinsize;
	public float xfinsize;
	public float finsx;
	public float finbasso;
	public Vector3 finrot;
	public Vector3 finscale;

	public string obj_anim;
	public string obj_collider;
	public string obj_resource;
	public bool obj_snaptoobj;
	public bool obj_snaptowall;
	public bool obj_repeatable;
	public int ripetiz;
	public string obj_resizable;

	public bool obj_colorable; 
	public bool obj_texturizable;

	public bool luce; 
	public string luce_type; 
	public Color luce_color;
	public float luce_angle;
	public float luce_intensity;
	public float luce_range;

	public bool obj_hasvariants;
	public int variantnumb;
	public string obj_over;
	public bool obj_anchor;

	public Stair scala;

	void Awake()
	{		
		// Each component starts with six fresh mymat entries, created in Awake rather than at the
		// declaration. CopyData writes into these entries and needs them to exist.
		mat = new mymat[]
		{
			new mymat(),
			new mymat(),
			new mymat(),
			new mymat(),
			new mymat(),
			new mymat()
		};
	}

}
