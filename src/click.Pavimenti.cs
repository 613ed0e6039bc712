/*
 * Builds procedural meshes, toggles colliders by tag and catalogue data, drives GUI panel flags,
 * and downloads and decodes remote data. CreaPavim turns a 2D outline into a centred slab object,
 * using CalcArea, IsClockwise and CalcPerim for orientation and metadata. The collider methods
 * find objects by tag, and for INFISSO and ARREDO objects they read each catalogue entry through
 * GiveMeModelJson; PulsanteVirtual calls several of them in sequence. Coroutines fetch
 * localisation, plant lists and LZMA-compressed models, caching models in libreria. All results
 * are written into shared fields of the partial class rather than returned.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using SevenZip.Compression;
using System.Security.Cryptography;

using Vectrosity;
using SimpleJSON;

public partial class click : MonoBehaviour
{

    /// <summary>
    /// Builds a flat l-by-h rectangle in the XZ plane, centred on the new object's origin, with the
    /// given name, tag and layer. The four corners are stored twice (0-3 and 4-7), so each face
    /// gets its own normals when RecalculateNormals runs. With shared vertices, the two opposite
    /// faces would average their normals away. The returned object is neither parented nor moved.
    /// </summary>
    public GameObject CreaPiano(float l, float h, string nome, string tag, int layer, bool collid)
    {

        GameObject newobj = new GameObject(); newobj.name = nome; newobj.tag = tag; newobj.layer = layer;
        MeshRenderer meshRenderer = newobj.AddComponent<MeshRenderer>();
        meshRenderer.receiveShadows = true; meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        meshRenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        meshRenderer.motionVectors = false;
        MeshFilter meshFilter = newobj.AddComponent<MeshFilter>();

        Vector3[] newVertices = new Vector3[8];
        int[] newTriangles = new int[12];
        Vector2[] newUVs = new Vector2[8];

        // Corners run (-x,-z), (-x,+z), (+x,+z), (+x,-z); for example l=2 and h=4 give x in ±1 and
        // z in ±2, with y always 0.
        newVertices[0] = new Vector3(-0.5f * l, 0, -0.5f * h);
        newVertices[1] = new Vector3(-0.5f * l, 0, +0.5f * h);
        newVertices[2] = new Vector3(+0.5f * l, 0, +0.5f * h);
        newVertices[3] = new Vector3(+0.5f * l, 0, -0.5f * h);
        newVertices[4] = new Vector3(-0.5f * l, 0, -0.5f * h);
        newVertices[5] = new Vector3(-0.5f * l, 0, +0.5f * h);
        newVertices[6] = new Vector3(+0.5f * l, 0, +0.5f * h);
        newVertices[7] = new Vector3(+0.5f * l, 0, -0.5f * h);

        // The first two triangles wind one way over vertices 0-3, and the last two (6,5,4 and
        // 4,7,6) wind the other way over the copies, so the quad shows from both sides.
        newTriangles[0] = 0;
        newTriangles[1] = 1;
        newTriangles[2] = 2;
        newTriangles[3] = 2;
        newTriangles[4] = 3;
        newTriangles[5] = 0;
        newTriangles[6] = 6;
        newTriangles[7] = 5;
        newTriangles[8] = 4;
        newTriangles[9] = 4;
        newTriangles[10] = 7;
        newTriangles[11] = 6;

        // Each copy maps its corners to the full 0..1 range, so one texture repeat is stretched
        // over the whole quad whatever l and h are.
        newUVs[0] = new Vector2(0, 0);
        newUVs[1] = new Vector2(0, 1);
        newUVs[2] = new Vector2(1, 1);
        newUVs[3] = new Vector2(1, 0);
        newUVs[4] = new Vector2(0, 0);
        newUVs[5] = new Vector2(0, 1);
        newUVs[6] = new Vector2(1, 1);
        newUVs[7] = new Vector2(1, 0);

        meshFilter.mesh.vertices = newVertices;
        meshFilter.mesh.uv = newUVs;
        meshFilter.mesh.triangles = newTriangles;
        meshFilter.mesh.RecalculateNormals();
        meshFilter.mesh.RecalculateBounds();

        // The box takes the mesh bounds, so its Y size is 0; collid only enables or disables it,
        // and the component is added in every case.
        BoxCollider collider = newobj.AddComponent<BoxCollider>();
        collider.size = meshFilter.mesh.bounds.size;
        collider.center = meshFilter.mesh.bounds.center;
        collider.enabled = collid;
        CalculateMeshTangents(meshFilter.mesh);
        return newobj;
    }

    /// <summary>
    /// For each INFISSO-tagged object, looks up its catalogue entry by object name and sets
    /// colliders from the entry's "collision" value. "M" switches between per-mesh child boxes
    /// (setting true) and the root box (setting false). "B" keeps the root box on. An empty or
    /// "null" value turns the object's collider off when setting is true and on when it is false.
    /// Any other value leaves the object untouched.
    /// </summary>
    public void InfissiMeshColl(bool setting)
    {
        GameObject[] allInfissi = GameObject.FindGameObjectsWithTag("INFISSO"); //Find All infissi
        for (int o = 0; o < allInfissi.Length; o++) //Foreach infisso
        {
            JSONNode def = GiveMeModelJson(allInfissi[o].name);
            if (def["collision"].Value == "M")
            {
                MeshFilter[] childmeshfilters = allInfissi[o].GetComponentsInChildren<MeshFilter>(); //Collect all meshes of the infisso
                if (setting) //In [setting] I want to Mesh coll the infissi
                {
                    for (int i = 0; i < childmeshfilters.Length; i++) //For each mesh in infisso
                    {
                        // Meshes that already have a box are skipped, so a second call with true
                        // adds no duplicates; ICONA-tagged meshes and meshes named "cornice" are
                        // never given one.
                        if (childmeshfilters[i].GetComponent<BoxCollider>() == false && childmeshfilters[i].tag != "ICONA" && childmeshfilters[i].gameObject.name != "cornice") //If it hasn't got already a box and it isn't an icon
                        {
                            childmeshfilters[i].gameObject.AddComponent<BoxCollider>(); //Add a box on it
                            // Sign returns -1 for a mirrored root; for example, a root x scale of
                            // -2 turns a new box size of (0.4, 1, 1) into (-0.4, 1, 1).
                            float parentscale = Mathf.Sign(allInfissi[o].transform.localScale.x); //Check the global parent sign of scale
                            if (parentscale < 0) //If is negative
                            {
                                Vector3 sizez = childmeshfilters[i].GetComponent<BoxCollider>().size; //Collect Size of the box
                                childmeshfilters[i].GetComponent<BoxCollider>().size = new Vector3(sizez.x * parentscale, sizez.y, sizez.z); //Set the size * -1
                            }
                        }
                    }
                }
                else //I WANT TO REMOVE the colliders
                {
                    for (int i = 0; i < childmeshfilters.Length; i++) //Foreach mesh child of infissi
                    {
                        // Removes the box on every child mesh found, including boxes that the
                        // branch above did not add.
                        DestroyImmediate(childmeshfilters[i].GetComponent<BoxCollider>()); //DestroyImmediate if present
                    }
                }
                // Runs after the child loop, so the root box is off while child boxes are in use
                // and back on once they are removed; the root must carry a BoxCollider.
                allInfissi[o].GetComponent<BoxCollider>().enabled = !setting; //Enabled or disabled the main box collider (just if we mesh coll)
            }
            else if (def["collision"].Value == "B")
            {
                allInfissi[o].GetComponent<BoxCollider>().enabled = true;
            }
            else if (def["collision"].Value == string.Empty || def["collision"].Value == "null")
            {
                if (setting)
                {
                    // Uses the first Collider component on the root, whatever its type.
                    allInfissi[o].GetComponent<Collider>().enabled = false;
                }
                else
                {
                    allInfissi[o].GetComponent<Collider>().enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Sets enabled on the first Collider of each INFISSO-tagged object without consulting
    /// catalogue data; every such object must have a collider.
    /// </summary>
    public void OpeningColl(bool setting)
    {
        GameObject[] allopenings = GameObject.FindGameObjectsWithTag("INFISSO");
        foreach (GameObject opening in allopenings)
        {
            opening.GetComponent<Collider>().enabled = setting;
        }
    }

    /// <summary>
    /// Enables or disables the first Collider of each PAVIMENTO-tagged object; each one must have a
    /// collider.
    /// </summary>
    public void PavimCollider(bool setting)
    {
        GameObject[] allpavim = GameObject.FindGameObjectsWithTag("PAVIMENTO");
        foreach (GameObject pavim in allpavim)
        {
            pavim.GetComponent<Collider>().enabled = setting;
        }
    }

    /// <summary>
    /// Same as the PAVIMENTO case, for SOFFITTO-tagged objects.
    /// </summary>
    public void CeilingCollider(bool setting)
    {
        GameObject[] allceiling = GameObject.FindGameObjectsWithTag("SOFFITTO");
        foreach (GameObject ceiling in allceiling)
        {
            ceiling.GetComponent<Collider>().enabled = setting;
        }
    }

    /// <summary>
    /// Searches JSONModelAssets, JSONInfissiAssets and JSONZoccAssets in that order by "RecId" and
    /// returns the first match, so an id present in two arrays resolves to the earlier one. It then
    /// tries the first entry of JSONZoccDef and finally returns null. JSONZoccDef must hold at
    /// least one entry whenever the earlier arrays miss.
    /// </summary>
    public JSONNode GiveMeModelJson(string id)
    {
        for (int i = 0; i < JSONModelAssets.Count; i++)//foreach vocecatalogo
        {
            if (JSONModelAssets[i]["RecId"].Value == id)
            {
                return JSONModelAssets[i];
            }
        }

        for (int i = 0; i < JSONInfissiAssets.Count; i++)//foreach vocecatalogo
        {
            if (JSONInfissiAssets[i]["RecId"].Value == id)
            {
                return JSONInfissiAssets[i];
            }
        }

        for (int i = 0; i < JSONZoccAssets.Count; i++)//foreach vocecatalogo
        {
            if (JSONZoccAssets[i]["RecId"].Value == id)
            {
                return JSONZoccAssets[i];
            }
        }

        if (JSONZoccDef[0]["RecId"].Value == id)
        {
            return JSONZoccDef[0];
        }

        return null;
    }

    /// <summary>
    /// Clears every selection field, so no stale current object, data, material or variant list
    /// survives a deselection.
    /// </summary>
    public void SelectNone()
    {
        current = null;
        currdata = null;
        currinfiss = null;
        ismatchangeable = false;
        isvariantable = false;
        Variants = null;
        tmpmat = null;
    }

    /// <summary>
    /// Only root-level ARREDO objects (those with no parent) are considered. Of those, only objects
    /// whose catalogue entry has an empty or "null" collision value are switched; the others keep
    /// their collider state. Each considered object needs a data component whose obj_resource holds
    /// its catalogue id.
    /// </summary>
    public void NoCollisionObjects(bool setting)
    {
        GameObject[] allarredi = GameObject.FindGameObjectsWithTag("ARREDO");
        foreach (GameObject arredo in allarredi)
        {
            // This empty node is replaced by the lookup result before it is read.
            JSONNode def = new JSONNode();
            if (!arredo.transform.parent)
            {
                def = GiveMeModelJson(arredo.GetComponent<data>().obj_resource);
                if (def["collision"].Value == string.Empty || def["collision"].Value == "null")
                {
                    arredo.GetComponent<Collider>().enabled = setting;
                }
            }
        }
    }
    /// <summary>
    /// Builds a slab from a 2D outline: a top face at height/100, a bottom face at 0 and, when
    /// height is not 0, side walls, each on its own submesh and material. The object sits at the
    /// outline's bounds centre, with the mesh recentred around it, and gets a MeshCollider plus a
    /// data component. If the top normal does not point straight up, the object is destroyed and
    /// null is returned. punti is changed in place: reversed when counter-clockwise and shifted to
    /// the centre.
    /// </summary>
    public GameObject CreaPavim(string nome, Vector2[] punti, float height, mymat[] themat = null)
    {
        // With no materials given, three defaults are made and only the top one is filled from
        // texture "4"; a caller-supplied themat must hold at least three entries, because all
        // three are read below.
        if (themat == null)
        {
            themat = new mymat[3] { new mymat(), new mymat(), new mymat() };
            themat[0].tex_diff = "4";
            themat[0].colore = new Color32(255, 255, 255, (byte)FindReflectTexture(themat[0].tex_diff));
            themat[0].texrot = FindRotationTexture(themat[0].tex_diff);
            themat[0].texsize = FindSizeTexture(themat[0].tex_diff);
        }

        // Top and bottom rotate by minus texrot degrees and the sides by plus texrot; for example,
        // texrot 90 gives sine -1 and cosine about 0 for the top.
        float newtexRot_sine1 = Mathf.Sin((-Mathf.PI * themat[0].texrot) / 180);
        float newtexRot_cosine1 = Mathf.Cos((-Mathf.PI * themat[0].texrot) / 180);
        float newtexRot_sine2 = Mathf.Sin((-Mathf.PI * themat[1].texrot) / 180);
        float newtexRot_cosine2 = Mathf.Cos((-Mathf.PI * themat[1].texrot) / 180);
        float newtexRot_sine3 = Mathf.Sin((+Mathf.PI * themat[2].texrot) / 180);
        float newtexRot_cosine3 = Mathf.Cos((+Mathf.PI * themat[2].texrot) / 180);

        // texsize is divided by 100; for example (100, 200) becomes (1, 2), so the texture repeats
        // half as often along V.
        Vector2 texsize1 = themat[0].texsize / 100;
        Vector2 texsize2 = themat[1].texsize / 100;
        Vector2 texsize3 = themat[2].texsize / 100;

        // Reverses counter-clockwise outlines in place by swapping i with Length-1-i over the
        // first half, so [a,b,c,d] becomes [d,c,b,a]. Every outline therefore reaches the
        // triangulation and wall indexing in clockwise order.
        if (!IsClockwise(punti)) //Invert them
        {
            for (int i = 0; i < punti.Length / 2; i++)
            {
                Vector2 tmp = punti[punti.Length - 1 - i];
                punti[punti.Length - 1 - i] = punti[i];
                punti[i] = tmp;
            }
        }

        // allx and ally keep the uncentred coordinates, which is why the minimum and maximum are
        // recomputed below by subtracting boundcenter from them.
        float[] allx = new float[punti.Length], ally = new float[punti.Length];
        for (int i = 0; i < punti.Length; i++)
        {
            allx[i] = punti[i].x;
            ally[i] = punti[i].y;
        }
        float minx = Mathf.Min(allx);
        float miny = Mathf.Min(ally);

        float maxx = Mathf.Max(allx);
        float maxy = Mathf.Max(ally);

        // width and length are the outline's bounding extent; they are stored ×100 in data.
        float width = maxx - minx;
        float length = maxy - miny;
        float uv_width = floortile;
        float uv_length = floortile;

        // Recentring puts the pivot at the bounds centre; for example, x from 2 to 6 gives a
        // centre of 4, so the points span -2..2 and the object is moved by +4.
        Vector2 boundcenter = new Vector2((maxx + minx) / 2, (maxy + miny) / 2);
        for (int i = 0; i < punti.Length; i++)
        {
            punti[i] = punti[i] - boundcenter;
        }

        minx = Mathf.Min(allx) - boundcenter.x;
        miny = Mathf.Min(ally) - boundcenter.y;
        maxx = Mathf.Max(allx) - boundcenter.x;
        maxy = Mathf.Max(ally) - boundcenter.y;



        // Vertex layout for n points: [0,n) is the top and [n,2n) the bottom. With height, [2n,4n)
        // holds two copies of each top point and [4n,6n) two copies of each bottom point, 6n in
        // all. The copies give every wall its own normals and UVs.
        List<Vector3> allvertices = new List<Vector3>();

        for (int i = 0; i < punti.Length; i++)
        {
            allvertices.Add(new Vector3(punti[i].x, height / 100, punti[i].y)); //TOP
        }

        for (int i = 0; i < punti.Length; i++)//sotto
        {
            allvertices.Add(new Vector3(punti[i].x, 0, punti[i].y));
        }

        if (height != 0)
        {
            for (int i = 0; i < punti.Length; i++)//TOP Side
            {
                allvertices.Add(new Vector3(punti[i].x, height / 100, punti[i].y));
                allvertices.Add(new Vector3(punti[i].x, height / 100, punti[i].y));
            }

            for (int i = 0; i < punti.Length; i++)//Bottom Side
            {
                allvertices.Add(new Vector3(punti[i].x, 0, punti[i].y));
                allvertices.Add(new Vector3(punti[i].x, 0, punti[i].y));
            }

        }
        Vector3[] vertices = allvertices.ToArray();

        // Triangulates the clockwise, recentred outline; its indices refer to the first n
        // vertices, which form the top face and become submesh 0.
        Triangulator triangulator = new Triangulator(punti);
        int[] indices = triangulator.Triangulate();

        // Create the mesh
        Mesh msh = new Mesh();
        msh.vertices = vertices;
        // Two submeshes (top, bottom) for a flat outline and three with walls; the material array
        // below uses the same count.
        msh.subMeshCount = height == 0 ? 2 : 3;


        msh.SetTriangles(indices, 0);
        // Shifts each triangle onto the bottom copy (+n) and swaps its second and third index so
        // the bottom faces the opposite way; for n=4, (0,1,2) becomes (4,6,5).
        for (int i = 0; i < indices.Length; i += 3)
        {
            indices[i] = indices[i] + punti.Length;
            indices[i + 1] = indices[i + 1] + punti.Length;
            indices[i + 2] = indices[i + 2] + punti.Length;
            var tmp = indices[i + 1];
            indices[i + 1] = indices[i + 2];
            indices[i + 2] = tmp;
        }
        msh.SetTriangles(indices, 1);

        if (height != 0)
        {
            int basevalue = 0;

            // Each wall takes two triangles. Wall k, from point k to point k+1, uses the second
            // copy of point k and the first copy of point k+1. For n=4, wall 0 is (9,17,18) and
            // (9,18,10).
            indices = new int[punti.Length * 6];
            for (int i = 0; i < (punti.Length - 1) * 6; i += 6)
            {
                indices[i] = basevalue + punti.Length * 2 + 1;
                indices[i + 1] = basevalue + punti.Length * 4 + 1;
                indices[i + 2] = basevalue + punti.Length * 4 + 2;
                indices[i + 3] = basevalue + punti.Length * 2 + 1;
                indices[i + 4] = basevalue + punti.Length * 4 + 2;
                indices[i + 5] = basevalue + punti.Length * 2 + 2;
                basevalue = basevalue + 2;
            }

            // The closing wall from point n-1 back to point 0 fills the last six slots; for n=4
            // these are (8,23,16) and (8,15,23).
            indices[indices.Length - 6] = punti.Length * 2;
            indices[indices.Length - 5] = punti.Length * 6 - 1;
            indices[indices.Length - 4] = punti.Length * 4;
            indices[indices.Length - 3] = punti.Length * 2;
            indices[indices.Length - 2] = punti.Length * 4 - 1;
            indices[indices.Length - 1] = punti.Length * 6 - 1;

            msh.SetTriangles(indices, 2);
        }

        Vector2[] uvs = new Vector2[vertices.Length];

        // Top and bottom UVs start as the offset from the bounds' minimum corner. Each is then
        // rotated by its own angle and divided by floortile and its texsize. For example, texrot
        // 0, texsize 100 and floortile 1 leave the UV equal to the offset in world units.
        for (int i = 0; i < punti.Length; i++)
        {
            uvs[i] = new Vector2(vertices[i].x - minx, vertices[i].z - miny);
            uvs[i + punti.Length] = uvs[i];
            uvs[i] = new Vector2((uvs[i].x * newtexRot_cosine1 - uvs[i].y * newtexRot_sine1) / uv_width / texsize1.x, (uvs[i].x * newtexRot_sine1 + uvs[i].y * newtexRot_cosine1) / uv_length / texsize1.y);
            uvs[i + punti.Length] = new Vector2((uvs[i + punti.Length].x * newtexRot_cosine2 - uvs[i + punti.Length].y * newtexRot_sine2) / uv_width / texsize2.x, (uvs[i + punti.Length].x * newtexRot_sine2 + uvs[i + punti.Length].y * newtexRot_cosine2) / uv_length / texsize2.y);

        }

        float Perim = CalcPerim(punti);

        if (height != 0) //Uv SIDE
        {

            float dist = 0;
            float val = 0;

            // U runs along the perimeter: both copies of point k get the previous wall's u plus
            // the edge length, while V is height/100 on the top row and 0 on the bottom. For a 2×2
            // square, the walls start at u 0, 2, 4 and 6.
            for (int i = 0; i < punti.Length * 2; i = i + 2)
            {
                if (i == 0)
                {
                    uvs[i + 1 + punti.Length * 2] = new Vector2(0, height / 100);
                    uvs[i + 1 + punti.Length * 4] = new Vector2(0, 0);
                }
                else
                {
                    dist = Vector2.Distance(punti[i / 2], punti[i / 2 - 1]);
                    val = uvs[i - 1 + punti.Length * 2].x + dist;
                    uvs[i + punti.Length * 2] = new Vector2(val, height / 100);
                    uvs[i + 1 + punti.Length * 2] = uvs[i + punti.Length * 2];
                    uvs[i + punti.Length * 4] = new Vector2(val, 0);
                    uvs[i + 1 + punti.Length * 4] = uvs[i + punti.Length * 4];
                }
            }
            // The first copies of point 0 close the last wall at the full perimeter instead of 0
            // (8 for that square), so its u rises like the others.
            dist = Vector2.Distance(punti[0], punti[punti.Length - 1]);
            uvs[punti.Length * 2] = uvs[punti.Length * 4 - 1] + new Vector2(dist, 0);
            uvs[punti.Length * 4] = uvs[punti.Length * 6 - 1] + new Vector2(dist, 0);

            // Wall UVs are then rotated by the side angle and scaled in the same way as the top.
            for (int i = punti.Length * 2; i < punti.Length * 6; i++)
            {
                uvs[i] = new Vector2((uvs[i].x * newtexRot_cosine3 - uvs[i].y * newtexRot_sine3) / uv_width / texsize3.x, (uvs[i].x * newtexRot_sine3 + uvs[i].y * newtexRot_cosine3) / uv_length / texsize3.y);
            }
        }

        msh.uv = uvs;

        msh.RecalculateBounds();
        msh.RecalculateNormals();
        CalculateMeshTangents(msh);

        // Create the mesh object
        // Create one floor mesh

        int tmpid = int.Parse(nome.Split("_"[0])[1]);

        // nome must have an integer as its second underscore-separated part, for example "P_12"
        // gives id 12; otherwise the parse just above throws.
        GameObject floorobj = new GameObject(nome);
        Material[] materials = new Material[height == 0 ? 2 : 3];

        // Add a few components
        floorobj.transform.position += new Vector3(boundcenter.x, 0, boundcenter.y);
        MeshFilter mf = floorobj.AddComponent<MeshFilter>();
        mf.sharedMesh = msh;

        floorobj.AddComponent<MeshCollider>();
        floorobj.AddComponent<data>();
        // Sizes are stored ×100, the same scale as height. area is the unsigned shoelace area of
        // the recentred outline; moving the points does not change it.
        floorobj.GetComponent<data>().xsize = width * 100;
        floorobj.GetComponent<data>().zsize = length * 100;
        floorobj.GetComponent<data>().ysize = height;
        floorobj.GetComponent<data>().id = tmpid;
        floorobj.GetComponent<data>().area = CalcArea(punti, false);
        floorobj.GetComponent<data>().perimetro = CalcPerim(punti);
        floorobj.GetComponent<data>().vertici = punti;

        // Each submesh gets its own instance of FloorMat, so colour and texture changes here leave
        // the shared asset and other slabs alone.
        materials[0] = Instantiate(FloorMat);
        materials[0].color = themat[0].colore;
        materials[0].mainTexture = FindTexture(themat[0].tex_diff);
        materials[0].name = "TOP";

        materials[1] = Instantiate(FloorMat);
        materials[1].mainTexture = FindTexture(themat[1].tex_diff);
        materials[1].color = themat[1].colore;
        materials[1].name = "BOTTOM";
        floorobj.GetComponent<data>().mat = themat;

        if (height != 0)
        {
            materials[2] = Instantiate(FloorMat);
            materials[2].mainTexture = FindTexture(themat[2].tex_diff);
            materials[2].mainTextureScale = new Vector2(Perim, height / 100);
            materials[2].mainTextureScale = Vector2.one;
            materials[2].color = themat[2].colore;
            materials[2].name = "SIDE";
        }
        // colore.a carries shininess: 0 selects the Diffuse shader, and any other value selects
        // Specular with _Shininess set to a/255, so 128 gives about 0.50.
        for (int o = 0; o < (height == 0 ? 2 : 3); o++) //0==top 1==bottom
        {
            if(themat[o].colore.a == 0)//Use Diffuse Shader
            {
                materials[o].shader = Shader.Find("Diffuse");
            }
            else//Use specular shader and convert colore.a in Shininess
            {
                materials[o].shader = Shader.Find("Specular");
                materials[o].SetFloat("_Shininess", themat[o].colore.a / 255f);
            }
        }
        // Renderer component
        floorobj.AddComponent<MeshRenderer>();
        floorobj.GetComponent<Renderer>().sharedMaterials = materials;
        floorobj.GetComponent<Renderer>().reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        floorobj.GetComponent<Renderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        floorobj.GetComponent<Renderer>().motionVectors = false;

        // Vertex 0 is a top vertex, so its recalculated normal is up only when the top triangles
        // face upward; otherwise the object is destroyed at once and the caller receives null.
        if(msh.normals[0]!=Vector3.up)//Il mesh si è ruotato, non è piano
        {
            DestroyImmediate(floorobj);
            return null;
        }
        return floorobj;
    }

    /// <summary>
    /// Clockwise means a negative signed shoelace area with y pointing up; for example,
    /// (0,0),(1,0),(1,1),(0,1) gives +1, so that outline is not clockwise.
    /// </summary>
    public bool IsClockwise(Vector2[] punti)
    {
        float area = CalcArea(punti, true);
        return area < 0;
    }

    /// <summary>
    /// Applies the shoelace formula to a copy closed by repeating the first point. The signed
    /// result is positive for counter-clockwise order; otherwise the absolute value is returned. At
    /// least one point is needed.
    /// </summary>
    public float CalcArea(Vector2[] punti, bool signed)
    {
        Vector2[] newpunti = new Vector2[punti.Length + 1];
        for (int i = 0; i < punti.Length; i++)
        {
            newpunti[i] = punti[i];
        }
        newpunti[punti.Length] = punti[0];

        float area = 0;
        float AreaUp = 0;
        float AreaDw = 0;
        for (int i = 0; i < punti.Length; i++)
        {
            AreaUp += newpunti[i].x * newpunti[i + 1].y;
            AreaDw += newpunti[i].y * newpunti[i + 1].x;
        }
        if (!signed)
        {
            area = Mathf.Abs((AreaUp - AreaDw) / 2);
        }
        else
        {
            area = (AreaUp - AreaDw) / 2;
        }
        return area;
    }

    /// <summary>
    /// Sums every edge, including the closing one from the last point back to the first; a single
    /// point gives 0, and an empty array throws.
    /// </summary>
    public float CalcPerim(Vector2[] punti)
    {
        float tmp = 0;
        for (int i = 0; i < punti.Length - 1; i++)
        {
            tmp += Vector2.Distance(punti[i], punti[i + 1]);
        }
        tmp += Vector2.Distance(punti[punti.Length - 1], punti[0]);
        return tmp;
    }

    /// <summary>
    /// Joins the local-space mesh bounds of the object and its descendants without applying their
    /// transforms. With several meshes, ICONA ones are skipped except the first, which always seeds
    /// the result. A single ICONA mesh yields default zero-size bounds at the origin. At least one
    /// MeshFilter is required.
    /// </summary>
    public Bounds CalcBounds(GameObject o)
    {
        Bounds newbound = new Bounds();
        MeshFilter[] meshes = o.GetComponentsInChildren<MeshFilter>();
        if (meshes.Length > 1)
        {
            newbound = meshes[0].mesh.bounds;
            for (int i = 1; i < meshes.Length; i++)
            {
                if (meshes[i].gameObject.tag != "ICONA")
                {
                    newbound.Encapsulate(meshes[i].mesh.bounds);
                }
            }
        }
        else
        {
            if (meshes[0].gameObject.tag != "ICONA")
            {
                newbound = meshes[0].mesh.bounds;
            }
        }


        return newbound;
    }

    /// <summary>
    /// With more than one direct child, returns the mesh bounds of a descendant named "cornice"
    /// (the last one found), or default bounds if there is none. Otherwise it returns the root's
    /// own mesh bounds, so the root then needs a MeshFilter.
    /// </summary>
    public Bounds CalcWDBounds(GameObject o)
    {
        Bounds newbound = new Bounds();
        MeshFilter[] meshes = o.GetComponentsInChildren<MeshFilter>();
        if (o.transform.childCount > 1)
        {
            foreach (MeshFilter child in meshes)
            {
                if (child.gameObject.name == "cornice")
                {
                    newbound = child.mesh.bounds;
                }
            }
        }
        else
        {
            newbound = o.GetComponent<MeshFilter>().mesh.bounds;
        }
        return newbound;
    }

    /// <summary>
    /// Prepares first-person movement. It deselects everything and sets colliders: mesh colliders
    /// on for INFISSO, ARREDO with no collision entry off, floors and ceilings on. It then enables
    /// teleport, places the player at osservatore and configures the camera and sun.
    /// </summary>
    public void PulsanteVirtual()
    {
        mylog = mylog + "PulsanteVirtual()\n";


        showmain = false;
        SelectNone(); //Deseleziona qualsiasi cosa (ARREDO/INFISSO)

        InfissiMeshColl(true); //Collider infissi
        NoCollisionObjects(false);
        ZoccoliniCollider(false);
        PavimCollider(true);
        CeilingCollider(true);


        TeleportActive(true);

        // strDefFloor is parsed with the invariant culture, so a decimal point reads the same on
        // every locale; "30" lowers desktop by 0.3 units.
        desktop.transform.position = desktop.transform.position - new Vector3(0, float.Parse(strDefFloor, CultureInfo.InvariantCulture) / 100, 0);//Abbasso a terra3dmini
        desktop.SetActive(true); //VR
        sole.GetComponent<Light>().flare = myflare; //VR


        // Only the yaw of osservatore is copied, so the player stays upright.
        player.transform.position = osservatore.transform.position;
        player.transform.eulerAngles = new Vector3(0, osservatore.transform.eulerAngles.y, 0);

        // The controller is enabled only after the player has been moved, because an active
        // CharacterController can override direct transform moves.
        player.GetComponent<CharacterController>().enabled = true;

        MainCam.clearFlags = CameraClearFlags.Skybox;
        MainCam.transform.localEulerAngles = Vector3.zero;

        // Hard shadows when sunshadow is set, none otherwise.
        sole.GetComponent<Light>().shadows = sunshadow ? LightShadows.Hard : LightShadows.None;
    }

    /// <summary>
    /// Clears every panel request flag and showmain, then raises the flag named by selector and
    /// sets guifac to its scale (1 or 1.5). An unknown selector leaves all flags off and guifac
    /// unchanged. An empty selector also clears the warning title, message and type.
    /// </summary>
    public void SetSelector(string selector)
    {
        microtutreq = false;
        changematreq = false;
        variantsreq = false;
        pretutorialreq = false;
        navireq = false;
        warnreq = false;
        welcomereq = false;
        loginreq = false;
        logorsignreq = false;
        signinreq = false;
        logoutreq = false;
        loadreq = false;
        LoadRevMode = false;
        settingsreq = false;
        showmain = false;
        ratereq = false;
        sharereq = false;
        vrnavireq = false;

        switch (selector)
        {
            case "warn":
                guifac = 1.5f;
                warnreq = true;
                break;
            case "login":
                guifac = 1.5f;
                loginreq = true;
                break;
            case "logorsign":
                guifac = 1;
                logorsignreq = true;
                break;
            case "signin":
                guifac = 1.5f;
                signinreq = true;
                break;
            case "logout":
                guifac = 1.5f;
                logoutreq = true;
                break;
            case "welcome":
                guifac = 1.5f;
                welcomereq = true;
                break;
            // "load" and "loadrev" both reset the list scroll; they differ only in LoadRevMode.
            case "load":
                LoaderScrollPosition = Vector2.zero;
                guifac = 1;
                LoadRevMode = false;
                loadreq = true;
                break;
            case "showsettings":
                guifac = 1.5f;
                settingsreq = true;
                break;
            case "loadrev":
                LoaderScrollPosition = Vector2.zero;
                guifac = 1;
                loadreq = true;
                LoadRevMode = true;
                break;
            case "shownavi":
                guifac = 1;
                navireq = true;
                break;
            case "rate":
                guifac = 1.5f;
                ratereq = true;
                break;
            case "share":
                guifac = 1;
                sharereq = true;
                break;
            case "vrnavi":
                guifac = 1.5f;
                vrnavireq = true;
                break;
            case "pretutorial":
                guifac = 1.5f;
                pretutorialreq = true;
                break;
            case "microtutorial":
                guifac = 1.5f;
                microtutreq = true;
                break;
            case "changemat":
                guifac = 1.5f;
                changematreq = true;
                break;
            case "variants":
                guifac = 1.5f;
                variantsreq = true;
                break;
            case "":
                guifac = 1;
                warntitle = string.Empty;
                warnmessage = string.Empty;
                warntype = string.Empty;
                break;
        }
    }

    //www call to ask for localization
    public IEnumerator LoadLang(string lang)
    {
        // Yields until the request finishes. Success sets internetReady and parses the reply into
        // Loc. Failure shows a warning at GUI scale 1.5 and leaves internetReady and Loc as they
        // were.
        string url = "https://services.example/rest/services.php?m=sy_localemobile&lang=" + lang; //URL of localization (json) from server
        WWW www = new WWW(url); //WWW call
        yield return www;

        if (string.IsNullOrEmpty(www.error)) //ALL OK
        {
            internetReady = true;
            Loc = JSON.Parse(www.text);
        }
        else //NO INTERNET?
        {
            guifac = 1.5f;
            DisplayErrorWithTitle("Internet or TorleRen Services not available, check your internet connection, or try again later...", "WARNING", true);
        }
    }


    public IEnumerator LoadPlants()
    {
        // On success, replaces JSONImpianti with the parsed array; on error, keeps the previous
        // value without any message.
        string url = "https://services.example/rest/services.php?m=get_plants";
        WWW www = new WWW(url); //WWW call
        yield return www;

        if (string.IsNullOrEmpty(www.error)) //ALL OK
        {
            JSONImpianti = JSON.Parse(www.text).AsArray;
        }
    }

    public void WakeupFromURL(string data)
    {
        // The "url" preference is deleted and saved before the coroutine starts, so the key is
        // already gone when this method returns, even though loading continues over later frames.
        PlayerPrefs.DeleteKey("url");
        PlayerPrefs.Save();

        StartCoroutine(RealWakeupFromURL(data));
    }

    public IEnumerator RealWakeupFromURL(string data)
    {
        // Acts only on non-empty data. The token is the last '/'-separated segment, so "a/b/XYZ"
        // gives "XYZ", and a trailing '/' gives an empty token that does nothing. After
        // getidfromsharing finishes, StartingFromUrl is set only if ftl differs from the file open
        // before, navireq is false and tutmode is 0.
        mylog += "WakeupFromURL " + data + "\n";
        mylog += "Intent " + GvrIntent.GetData() + "\n";

        if (data.Length > 0)
        {
            string actualfile = fileid;

            string[] param = data.Split("/"[0]); //Break all parameters
            String token = param[param.Length - 1]; //Last params is the ID of torleren

            if (token != string.Empty)//New file to load
            {
                yield return StartCoroutine(getidfromsharing(token)); //Go ahead, read the id of project from the share id

                if (ftl != actualfile && !navireq && tutmode == 0)
                {
                    StartingFromUrl = true;
                }
            }
        }
    }

    public GameObject findinlibrary(string nome)
    {
        // Linear search by name; the first match wins, and null means the model is not cached.
        for (int i = 0; i < libreria.Count; i++)
        {
            if (libreria[i].name == nome)
            {
                return libreria[i];
            }
        }
        return null;
    }

    public IEnumerator FindOrLoadH3D(string modtoload)
    {
        // Downloads only when libreria lacks modtoload; nothing is returned, and the result is
        // left in libreria. With nocache, a random query value makes each request address
        // different.
        string url = "https://models.example/modelnew/" + modtoload + ".h3d" + (nocache ? "?rnd=" + UnityEngine.Random.value : string.Empty);

        GameObject toload = findinlibrary(modtoload);
        //HO FINITO, CARICO IL RISULTATO
        if (toload == null)
        {
            WWW download = new WWW(url);
            yield return download;

            if (string.IsNullOrEmpty(download.error))
            {
                // On success, the data is LZMA-decompressed, parsed by ReadMeshV1, renamed and
                // deactivated; the model whose name matches defzoccid is also kept in defzoccGO.
                byte[] bytes = download.bytes;
                byte[] decompressed_data = DecompressFileLZMA(bytes);

                toload = ReadMeshV1(decompressed_data);
                toload.name = modtoload;
                
                toload.SetActive(false);
                if (toload.name == defzoccid)
                {
                    defzoccGO = toload;
                }

                // Checked again because other coroutines run while this one waits on the download
                // and may have added the same name.
                if (findinlibrary(modtoload) == null)
                {
                    libreria.Add(toload);
                    toload = findinlibrary(modtoload);
                }
            }
            else
            {
                // On failure, a half-scale sphere with a random colour, alpha 0 and no collider is
                // cached under the same name, and the name is added to missingmodels. The model is
                // then not requested again while that sphere stays in libreria.
                toload = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                toload.name = modtoload;
                toload.GetComponent<Renderer>().material.shader = Shader.Find("Diffuse");
                toload.GetComponent<Renderer>().material.color = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, 0);
                toload.transform.localScale = Vector3.one * 0.5f;
                DestroyImmediate(toload.GetComponent<Collider>());
                toload.SetActive(false);

                if (findinlibrary(modtoload) == null)
                {
                    libreria.Add(toload);
                    toload = findinlibrary(modtoload);
                }

                missingmodels = missingmodels + modtoload + "\n";
            }
        }
    }

    //3.9.0 GUARDA ReadMeshV1 - Versione v1
    public static byte[] DecompressFileLZMA(byte[] inData)
    {
        // Reads the LZMA-alone header: 5 property bytes, then an 8-byte uncompressed length read
        // with BitConverter in the platform's byte order. It then decodes the rest of the stream
        // into memory and returns the decoded bytes.
        SevenZip.Compression.LZMA.Decoder decoder = new SevenZip.Compression.LZMA.Decoder();
        MemoryStream inStream = new MemoryStream(inData);
        MemoryStream outStream = new MemoryStream();

        byte[] properties = new byte[5];
        inStream.Read(properties, 0, 5);
        byte[] fileLengthBytes = new byte[8];
        inStream.Read(fileLengthBytes, 0, 8);
        long fileLength = BitConverter.ToInt64(fileLengthBytes, 0);
        decoder.SetDecoderProperties(properties);
        decoder.Code(inStream, outStream, inStream.Length, fileLength, null);

        byte[] decompressed_data = outStream.ToArray();

        outStream.Flush();
        outStream.Close();

        return decompressed_data;
    }

    private static void ReadVector3Array16bit(Vector3[] arr, BinaryReader buf)
    {
        // Dequantises one vector per array slot. A 24-byte header holds min and max for x, then y,
        // then z, followed by three UInt16 values (6 bytes) per vector. q/65535 maps 0 to min and
        // 65535 to max; with min 0 and max 2, q 32768 gives about 1.00002. An empty array reads
        // nothing, not even the header.
        int len = arr.Length;
        if (len == 0) return;

        Vector3 vMin, vMax;
        vMin.x = buf.ReadSingle();//Lower x
        vMax.x = buf.ReadSingle();//Upper x
        vMin.y = buf.ReadSingle();
        vMax.y = buf.ReadSingle();
        vMin.z = buf.ReadSingle();
        vMax.z = buf.ReadSingle();


        for (int i = 0; i < len; i++)
        {
            UInt16 qx = buf.ReadUInt16();
            UInt16 qy = buf.ReadUInt16();
            UInt16 qz = buf.ReadUInt16();

            float x = ((float)qx) / 65535.0f * (vMax.x - vMin.x) + vMin.x;
            float y = ((float)qy) / 65535.0f * (vMax.y - vMin.y) + vMin.y;
            float z = ((float)qz) / 65535.0f * (vMax.z - vMin.z) + vMin.z;
            arr[i] = new Vector3(x, y, z);
        }
    }
}
