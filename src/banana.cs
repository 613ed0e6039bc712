/*
 * Extension methods: RGB inversion of a Color32, a string method that returns fixed text, and a
 * member-by-member copy of a Stair.
 */
using UnityEngine;

public static class banana {
    /// <summary>
    /// Alpha is forced to 255; example: (10,200,255,0) becomes (245,55,0,255).
    /// </summary>
    public static Color32 invert(this Color32 colore){
        return new Color32((byte)(255-colore.r),
                        (byte)(255-colore.g),
                        (byte)(255-colore.b),
                        (byte)255);

    }
    public static string bananize(this string nome){
        // The input is ignored, and the same text is returned for every string.
        return "Banana!!!!";
    }
    
    /// <summary>
    /// Null input returns null; otherwise a new Stair with sizes and elements copied one field at a
    /// time.
    /// </summary>
    public static Stair duplicate(this Stair origstair){

        if(origstair!=null) {

            Stair tempstair =new Stair();
            tempstair.ysize=origstair.ysize;
            tempstair.xsize = origstair.xsize;
            tempstair.htop = origstair.htop;
            tempstair.sptop = origstair.sptop;

            for (int i = 0; i < origstair.elementi.Count; i++)
            {
                // Index i refers to the element just added only if the new Stair's elementi starts
                // empty.
                tempstair.elementi.Add(new Stair.StairElem());
                tempstair.elementi[i].tipoelem = origstair.elementi[i].tipoelem;
                tempstair.elementi[i].filled = origstair.elementi[i].filled;
                tempstair.elementi[i].ccw =origstair.elementi[i].ccw;
                tempstair.elementi[i].NumGr = origstair.elementi[i].NumGr;
                tempstair.elementi[i].Pedata =origstair.elementi[i].Pedata;
                tempstair.elementi[i].SpazioGr = origstair.elementi[i].SpazioGr;
                tempstair.elementi[i].strNumGr = origstair.elementi[i].strNumGr;
                tempstair.elementi[i].strPedata = origstair.elementi[i].strPedata;
                tempstair.elementi[i].strSpazioGr = origstair.elementi[i].strSpazioGr;
            }
            for (int i = 0; i < origstair.snappoints.Count; i++)
            {
                // Snap points are appended in the original order.
                tempstair.snappoints.Add(origstair.snappoints[i]);
            }
            
            return tempstair;        
        }
            return null;
    }
}
