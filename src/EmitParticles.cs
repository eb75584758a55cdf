/*
 * Spawns sprite particles into a Particule system in two ways. Emit fires each configured part
 * once, or spreads the emissions over time with a coroutine that follows a curve. Explosion
 * shatters a UI image into triangular shards. It maps the sprite's corners into UV and polar form
 * and splits the largest triangle 30 times. Each shard is then launched outward from the image
 * centre. Positions passed to the particle system are in 0–1 units of its rect.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Sprites;

public class EmitParticles : MonoBehaviour {
    [System.Serializable]
    public class ParticulePart {
        public Sprite s;
        public Particule.PT pt1, pt2, pt3;
        public Vector2 pivot;
        public int n;
        public float RandomRotationSpeed;
        public float RandomRotationSpeed2;
        public float RandomderivateRayon;
        public AnimationCurve alpha;
        public AnimationCurve scale;
        public Vector2 gravity;
        public float gscale;

        /// <summary>
        /// f is how many emissions are asked for; each emission is n particles, and the return
        /// value is how many emissions were actually made.
        /// </summary>
        public float Emit(Particule p,Vector2 center,bool debug,float f = 1) {
            if(Maths.invalid(center))
                throw new System.Exception("Particule.invalid("+center+")");
            Vector4 outerUV = DataUtility.GetOuterUV(s);
            // Each template point is copied, moved back by the pivot scaled by its radius, and
            // scaled by gscale before being mapped into the sprite's outer UV rectangle.
            Particule.PT _pt1 = pt1.copy(p).move(-pivot*pt1.rayon)*gscale ,
                         _pt2 = pt2.copy(p).move(-pivot*pt2.rayon)*gscale ,
                         _pt3 = pt3.copy(p).move(-pivot*pt3.rayon)*gscale;

            _pt1 = _pt1.appUV(outerUV);
            _pt2 = _pt2.appUV(outerUV);
            _pt3 = _pt3.appUV(outerUV);

            // Truncates, e.g. n = 4 and f = 0.6 give N = 2.
            int N = (int)(n*f);

            // When f or n is zero this ratio is 0/0, so the error is logged and 0 is returned.
            if(Maths.invalid(f*N/(n*f))) {
                Debug.LogError("Particule.invalid : "+f+" * "+N+" / ("+n+" * "+f+")");
                return 0;
            }
            for(int i = 0; i < N; i++) {
                Vector2 deriv = Particule.ParticuleData.randomPtprime(RandomderivateRayon,0,2*Mathf.PI);
                if(debug)
                    Debug.Log("inject particule");
                p.AddBullet(gravity,alpha,scale,s,center,_pt1.copy(p),_pt2.copy(p),_pt3.copy(p),
                            deriv,Vector2.zero,
                            Random.Range(-RandomRotationSpeed,RandomRotationSpeed),
                            Random.Range(-RandomRotationSpeed2,RandomRotationSpeed2));
            }
            // Algebraically N/n, e.g. 2/4 = 0.5 of the 0.6 asked for; the 0.1 left over is carried
            // by the caller to the next frame.
            return f*N/(n*f);
        }
    }

    public ParticulePart[] emiters;
    public bool timed_emission;
    public int emissionsPerSeconds;

    public AnimationCurve repartition;
    public float timeEmissions;

    public bool debug;

    public Particule p;
    public bool test;
    public void Emit(Vector2 center) {

        // Run on p, so the coroutine belongs to the particle component and uses its clock.
        if(timed_emission)
            p.StartCoroutine(EmitC(p,center));
        else
            foreach(ParticulePart emiter in emiters) // on boucle sur les systemes de particules
                emiter.Emit(p,center,debug);
    }

    public void Update() {
        // Inspector toggle: fires one emission at the centre of the rect and resets itself.
        if(test) {
            test = false;
            Emit(new Vector2(0.5f,0.5f));
        }
    }

    IEnumerator EmitC(Particule p,Vector2 center) {
        if(Maths.invalid(center))
            throw new System.Exception("Particule.invalid("+center+")");

        float wantedEmissions = 0;
        float[] emissions = new float[emiters.Length];
        float startTime = p.time;
        while(p.time-startTime < timeEmissions) {
            // Accumulates the wanted number of emissions: frame time times the curve at the
            // elapsed time times the rate.
            wantedEmissions += p.deltatime*repartition.Evaluate(p.time-startTime)*emissionsPerSeconds;
            for(int i = 0; i < emiters.Length; i++) {
                // Parts already caught up are skipped, which keeps a zero request out of Emit.
                if(wantedEmissions == emissions[i])
                    continue;
                emissions[i] += emiters[i].Emit(p,center,debug,wantedEmissions-emissions[i]);
            }
            // Waits one frame; the loop stops once the elapsed time on p's clock reaches
            // timeEmissions.
            yield return 1;
        }
    }



    [Header("Explosions")]
    public float forceExplosion = 3;

    public Vector2 ExplosionGravity;
    public AnimationCurve Explosionalpha;
    public AnimationCurve Explosionscale;
    public float ExplosionRandomRotationSpeed;
    public float ExplosionRandomRotationSpeed2;


    void Cut(List<Tri> trs) {
        // Finds the triangle with the largest area, then replaces it with two triangles that share
        // pt3 and split edge pt1–pt2 at a random point between 10% and 90%.
        Tri tr = trs[0];
        float mx = tr.size;
        for(int i = 1; i < trs.Count; i++) {
            float x = trs[i].size;
            if(mx < x) {
                mx = x;
                tr = trs[i];
            }
        }
        trs.Remove(tr);
        float a = Random.Range(0.1f,0.9f);
        Particule.PT pt = tr.pt1*a+tr.pt2*(1-a);
        trs.Add(new Tri(pt,tr.pt1,tr.pt3));
        trs.Add(new Tri(pt,tr.pt2,tr.pt3));
    }

    struct Tri {
        public Particule.PT pt1, pt2, pt3;

        public Tri(Particule.PT pt1_,Particule.PT pt2_,Particule.PT pt3_) {
            pt1 = pt1_;
            pt2 = pt2_;
            pt3 = pt3_;

            // Rotates the vertices until a (pt1–pt2) is the longest side, then swaps pt1 and pt2
            // if needed, so that a ≥ b ≥ c; Cut therefore always splits the longest edge.
            while(a < b || a < c) {
                var tmp = pt1;
                pt1 = pt2;
                pt2 = pt3;
                pt3 = tmp;
            }
            if(b < c) {
                var tmp = pt1;
                pt1 = pt2;
                pt2 = tmp;
            }
        }
        public Vector2 center { get {return (pt1.pt+pt2.pt+pt3.pt)/3; } }
        public float a { get {return (pt1.pt-pt2.pt).magnitude; } }
        public float b { get {return (pt2.pt-pt3.pt).magnitude; } }
        public float c { get {return (pt3.pt-pt1.pt).magnitude; } }
        public float size {
            get {
                float h = (a+b+c)/2;
                // Heron's formula for the triangle's area.
                return Mathf.Sqrt(h*(h-a)*(h-b)*(h-c));
            }
        }
    }
    public struct SprRenderInfo {
        public Vector2[] uvs;
        public float[] angulars;
        public float[] dists;

        public SprRenderInfo(Vector2[] uvs,float[] angulars,float[] dists) {
            this.uvs = uvs;
            this.angulars = angulars;
            this.dists = dists;
        }
    }

    static List<Vector2> Corners(Vector4 outer) {
        // With UV vectors as (xMin, yMin, xMax, yMax), these run bottom-right, top-right,
        // top-left, bottom-left.
        return new List<Vector2>(new[] {
            new Vector2(outer.z,outer.y),
            new Vector2(outer.z,outer.w),
            new Vector2(outer.x,outer.w),
            new Vector2(outer.x,outer.y)
        });
    }
    static float angular(Vector2 d, Sprite s) {
        // Scales by the texture size so the angle is measured in pixels, not in UV units, which
        // can be stretched.
        return Mathf.Atan2(
            d.y*s.texture.height,
            d.x*s.texture.width);
    }


    public static SprRenderInfo computeapt(Sprite s) {
        if(!s)
            Debug.LogError("the sprite "+s+" is missing");
        Vector4 inner = DataUtility.GetInnerUV(s);
        Vector4 outer = DataUtility.GetOuterUV(s);

        // The pivot is converted to a 0–1 fraction of the sprite rect and mapped into the inner
        // UV, giving the centre that all corner offsets are measured from.
        Vector2 center = Particule.appuv(inner,new Vector2(s.pivot.x/s.rect.width,s.pivot.y/s.rect.height));
        var corners = Corners(outer);
        var corners2 = Corners(inner);


        var dists = corners.ConvertAll(p=>p-center);
        var dists2 = corners2.ConvertAll(p=>p-center);

        float md = 0;
        foreach(var p in dists2)
            md = Mathf.Max(md,p.magnitude);
        float[] a = dists.ConvertAll(p=>angular(p,s)).ToArray();
        // Distances are divided by the largest distance to an inner corner, so the farthest inner
        // corner has radius 1.
        float[] b = dists.ConvertAll(p=>p.magnitude/md).ToArray();
        return new SprRenderInfo(corners.ToArray(),a,b);
    }



    public Vector2 to01Position(Vector2 v) {
        Vector2 rectsize = (p.transform as RectTransform).rect.size;
        return  new Vector2(v.x/rectsize.x,v.y/rectsize.y);
    }
    public void Explosion(Image img) {
        Sprite s = img.sprite;

        RectTransform rectTr = p.transform as RectTransform;

        Vector2 rectsize = rectTr.rect.size; // pixel
        Vector2 imgpos = rectTr.InverseTransformPoint(img.transform.position);
        // From local pixels to 0–1 units of the rect; a point at the rect's pivot maps to (0.5,
        // 0.5) when that pivot is centred.
        imgpos = new Vector2(imgpos.x/rectsize.x,imgpos.y/rectsize.y)+new Vector2(0.5f,0.5f); // 01
        float rotation = img.transform.rotation.eulerAngles.z*Mathf.PI/180;
        // Half the image diagonal relative to the rect diagonal, e.g. 100×100 inside 1000×1000
        // gives 0.05.
        float sz = img.rectTransform.rect.size.magnitude/rectsize.magnitude/2;
        if(Maths.invalid(imgpos))
            throw new System.Exception("Particule.invalid("+imgpos+")");
        if(Maths.invalid(sz))
            throw new System.Exception("Particule.invalid("+sz+")");

        var spri = computeapt(s);


        var pts = new Particule.PT[4];
        for(int i = 0; i < 4; i++)
            pts[i] = new Particule.PT(p,spri.uvs[i], Color.white,spri.angulars[i]+rotation,spri.dists[i]*sz);

        var trs = new List<Tri>();
        trs.Add(new Tri(pts[0],pts[1],pts[2]));
        trs.Add(new Tri(pts[0],pts[2],pts[3]));
        // Each cut removes one triangle and adds two, so 2 + 30 = 32 shards.
        for(int i = 0; i < 30; i++)
            Cut(trs);

        for(int i = 0; i < trs.Count; i++) {
            Vector2 center = trs[i].center;
            if(Maths.invalid(center))
                throw new System.Exception("Particule.invalid("+center+")");
            // Each shard is centred on its centroid, and its velocity points away from the image
            // centre with a length that grows as the square root of the centroid's distance.
            p.AddBullet(ExplosionGravity,Explosionalpha,Explosionscale,s,center+imgpos,trs[i].pt1.move(-center),trs[i].pt2.move(-center),trs[i].pt3.move(-center),center,
                center.normalized*Mathf.Sqrt(center.magnitude)*forceExplosion,
                Random.Range(-ExplosionRandomRotationSpeed,ExplosionRandomRotationSpeed),
                Random.Range(-ExplosionRandomRotationSpeed2,ExplosionRandomRotationSpeed2)
            );
        }
    }
}
