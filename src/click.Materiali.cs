/*
 * Rebuilds the selected floor, ceiling or wall so that a pending material set takes effect, and
 * switches wall collision between box and mesh colliders. ApplyMaterial works on the shared fields
 * current, currdata and tmpmat. Floors and ceilings are replaced by a new object that gets the old
 * data through CopyData, while walls are regenerated by the builder matching their tipo.
 */
using UnityEngine;

public partial class click : MonoBehaviour
{
	/// <summary>
	/// With setting true, the wall's own BoxCollider and each child BoxCollider tagged COLLIDER are
	/// disabled and a MeshCollider is added; with false, those colliders are re-enabled and the
	/// MeshCollider is destroyed.
	/// </summary>
	public void WallsMeshCollider(GameObject wall, bool setting)
	{
	if (wall.GetComponent<BoxCollider>()) wall.GetComponent<BoxCollider>().enabled = !setting;

	if (setting) wall.AddComponent<MeshCollider>();
	else DestroyImmediate(wall.GetComponent<MeshCollider>());

	BoxCollider[] Colliders = wall.GetComponentsInChildren<BoxCollider>();
	for (int i = 0; i<Colliders.Length ; i++)
	{
		if (Colliders[i].tag == "COLLIDER") 
			Colliders[i].GetComponent<BoxCollider>().enabled = !setting;
	}
	}

    /// <summary>
    /// Precondition: tmpmat holds the new materials. It is committed to currdata.mat and cleared at
    /// the end, so it must be set again before each call.
    /// </summary>
    public void ApplyMaterial()
	{
		currdata.mat = tmpmat;
		mymat[] tmat = currdata.mat;

		if (current.tag == "PAVIMENTO" | current.tag == "SOFFITTO")
		{
			GameObject oldpav = current;
			// The mesh is built fresh from the stored vertici and ysize, so position, rotation,
			// layer, tag and data are copied across before the old object is destroyed.
			GameObject newpav = CreaPavim(oldpav.name, currdata.vertici, currdata.ysize, tmat);

			newpav.transform.position = oldpav.transform.position;
			newpav.transform.rotation = oldpav.transform.rotation;
			newpav.layer = oldpav.layer;
			newpav.tag = oldpav.tag;
			CopyData(currdata, newpav);
			DestroyImmediate(oldpav);

			current = newpav;
			currdata = newpav.GetComponent<data>();

			// Skew is reapplied to the new mesh. When both values are set, x is applied, reset,
			// then z is applied and x is applied again, so z ends up first.
			if (currdata.xskew != 0f)
			{
				func.ResetSkew(current, false);
				func.SkewByX(current, currdata.xskew);
			}
			if (currdata.zskew != 0f)
			{
				func.ResetSkew(current, false);
				func.SkewByZ(current, currdata.zskew);

				if (currdata.xskew != 0f)
				func.SkewByX(current, currdata.xskew);
			}
		}

		if (current.tag == "MURO")
		{
			currdata.mat = tmat;

			// Sizes are divided by 100 before building, so an xsize of 300 becomes 3. curvatura is
			// converted from degrees to radians, so 90 gives π/2.
			if (currdata.tipo == "WALL")
			current = CreaMuro(current, currdata.xsize / 100f, currdata.ysize / 100f, currdata.zsize / 100f, tmat ,currdata.xskew, currdata.zskew);

			if (currdata.tipo == "WDWALL")
			current = CreaWDWall(current, tmat);

			if (currdata.tipo == "ROUNDWALL")
			current = CreaRoundWall(current, currdata.curvatura / 180f * Mathf.PI, currdata.xsize / 100f, currdata.ysize / 100f, currdata.zsize / 100f, tmat);

			if (currdata.tipo == "STAIR")
			current = func.CreaScala(current, "Scala", currdata.id, currdata.scala, tmat, false);
		}

		tmpmat = null;
	}

	public void CopyData(data olddata, GameObject oggetto)
	{
		// The copy starts from a fresh component whose mat array data.Awake fills with six
		// entries.
		if (oggetto.GetComponent<data>()) DestroyImmediate(oggetto.GetComponent<data>());
		data df = oggetto.AddComponent<data>();

		df.nome = olddata.nome;
		df.tipo = olddata.tipo;
		df.id = olddata.id;

		df.xsize = olddata.xsize;
		df.ysize = olddata.ysize;
		df.zsize = olddata.zsize;
		df.daterra = olddata.daterra;
		df.rotazione = olddata.rotazione;

		df.xskew = olddata.xskew;
		df.zskew = olddata.zskew;

		df.posizione = olddata.posizione;
		df.bloccato = olddata.bloccato;
		df.nota = olddata.nota;

		// Materials are copied field by field into the entries created by Awake, so olddata.mat
		// may hold at most six.
		for (int i = 0; i < olddata.mat.Length; i++) 
		{
			df.mat[i].colore = olddata.mat[i].colore;
			df.mat[i].tex_diff = olddata.mat[i].tex_diff;
			df.mat[i].tex_bump = olddata.mat[i].tex_bump;
			df.mat[i].texrot = olddata.mat[i].texrot;
			df.mat[i].texsize = olddata.mat[i].texsize;
		}
			
		df.curvatura = olddata.curvatura;
		df.structural = olddata.structural;
		df.drawquote = olddata.drawquote;
		df.hasceil = olddata.hasceil;

		// vertici is an array, so both components share the same vertex array rather than a copy.
		df.vertici = olddata.vertici;
		df.perimetro = olddata.perimetro;
		df.area = olddata.area;

		df.wdmodel = olddata.wdmodel;
		df.yfinsize = olddata.yfinsize;
		df.xfinsize = olddata.xfinsize;
		df.finsx = olddata.finsx;
		df.finbasso = olddata.finbasso;
		df.finrot = olddata.finrot;
		df.finscale = olddata.finscale;

		df.obj_anim = olddata.obj_anim;
		df.obj_collider = olddata.obj_collider;
		df.obj_resource = olddata.obj_resource;
		df.obj_snaptoobj = olddata.obj_snaptoobj;
		df.obj_snaptowall = olddata.obj_snaptowall;
		df.obj_repeatable = olddata.obj_repeatable;
		df.ripetiz = olddata.ripetiz;
		df.obj_resizable = olddata.obj_resizable;
		df.obj_colorable = olddata.obj_colorable;
		df.obj_texturizable = olddata.obj_texturizable;
		df.luce = olddata.luce;
		df.luce_type = olddata.luce_type;
		df.luce_color = olddata.luce_color;
		df.luce_angle = olddata.luce_angle;
		df.luce_intensity = olddata.luce_intensity;
		df.luce_range = olddata.luce_range;
		df.obj_hasvariants = olddata.obj_hasvariants;
		df.variantnumb = olddata.variantnumb;
		df.obj_over = olddata.obj_over;
		df.obj_anchor = olddata.obj_anchor;

		df.floortype = olddata.floortype;
		df.scala = banana.duplicate(olddata.scala);
	}
}
