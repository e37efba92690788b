/*
 * Animates one reward droplet through a small state machine run from Update. In state 0 it eases
 * toward a point just left of "DropletButton", and gotoPotion (state 1) sends it to the chosen
 * potion. On arrival, atTarget asks WorldManager to level that potion up. The droplet then spins
 * and shrinks away (state 3) or drops off screen (state 2). setPotiontype must run before
 * gotoPotion so potionTarget and the sprites exist, and the particle trail spawned in gotoPotion
 * is repositioned and recoloured every frame.
 */
using UnityEngine;

public class DropletAwardController : MonoBehaviour {

	private Vector2 homeTarget;
	private Vector2 potionTarget;
	
	public GameObject pParticlePreFab;
	private GameObject pParticle;
	private ParticleSystem ps;
	
	/// <summary>
	/// 0 is idle at home, 1 is flying to the potion, 2 is settling then falling, and 3 is spinning
	/// and shrinking; only gotoPotion and atTarget change it.
	/// </summary>
	private int state = 0;
	
	private GameObject worldmanager;
	private WorldManager wm;
	
	private int potionType = -1;
	
	private dfSprite dfs;
	private dfSprite ring;
	
	private float movmentSpeed = 2;
	
	private bool isFalling;
	private float fallpower = 0.02f;
	private float fallgrav = 0.001f;
	
	private float scalepower = 0.001f;
	private float scaledeg = 0.001f;
	private float scale = 1;
	private float rotationalvec;
	
	// Use this for initialization
	void Start () {
		
		GameObject go = GameObject.Find("DropletButton");
		
		homeTarget = (Vector2)(go.transform.position + new Vector3(-0.15f,0,0));
		
		// Starts below the view at y -2.5, the same height at which state 2 destroys it, and eases
		// up to homeTarget from there.
		transform.position = new Vector3(homeTarget.x,-2.5f,0);
		
		worldmanager = GameObject.Find("World Manager");
		wm = (WorldManager)worldmanager.GetComponent("WorldManager");
		
	}
	
	// Update is called once per frame
	void Update () {
		 
		contorlParticles();

		if(state==0){
			// Lerping by a per-frame fraction gives an ease-out: each frame covers a share of the
			// remaining distance, so the droplet slows as it nears home.
			transform.position = Vector3.Lerp(this.transform.position,homeTarget,Time.deltaTime*movmentSpeed*4);
					
			}
			
		if(state==1){
			
			transform.position = Vector3.Lerp(this.transform.position,potionTarget,Time.deltaTime*movmentSpeed);	
			
				float dist = Vector3.Distance(this.transform.position,potionTarget);
				// atTarget changes state away from 1, so this fires only once per flight.
				if(dist <0.2){
					atTarget();
					}
				
			
		}
		
		if(state==2){
			if(!isFalling){
				transform.position = Vector3.Lerp(this.transform.position,potionTarget,Time.deltaTime*movmentSpeed);	
			
					float dist = Vector3.Distance(this.transform.position,potionTarget);
					// This threshold is tighter than state 1's 0.2, so the droplet keeps easing in
					// for a while before the fall begins.
					if(dist<0.06){
						isFalling = true;
						ring.IsVisible = false;
						}
				}
			
			if(isFalling){
				
				dfs.Color = new Color(0.8f,0.8f,0.8f);
				
				// fallpower starts at +0.02 and loses 0.001 per frame, so the droplet rises
				// briefly, turns around after about 20 frames, then speeds downward; the tilt
				// tracks it, e.g. 0.02 gives 20 degrees.
				fallpower -= fallgrav;
				
				Vector3 fall = new Vector3(0,fallpower,0);
				transform.position+= fall;
				
                Quaternion targetRotation = Quaternion.Euler(0, 0, (fallpower*1000));
                transform.rotation = targetRotation;
				
				dfs.Opacity-=0.001f;
				if(transform.position.y<-2.5){
					Destroy(this.gameObject);
					}
				}
			
					
		}
		
		
		if(state==3){
			transform.position = Vector3.Lerp(this.transform.position,potionTarget,Time.deltaTime*movmentSpeed*2f);
		
			// Spin speed is proportional to scale, so rotation slows as the droplet shrinks.
			rotationalvec -= scale*20f;
			
			Quaternion targetRotation = Quaternion.Euler(0, 0, rotationalvec);
            transform.rotation = targetRotation;
			
			// The shrink step itself grows by 0.001 each frame, giving 1, 0.999, 0.997, 0.994 and
			// so on; scale passes 0 after about 44 frames and -10 after about 148, and it stays
			// clamped invisible in between.
			scale -= scaledeg;
			scaledeg+= scalepower ;
			
			float fscale = scale;
			
			if(fscale<-10){
					Destroy(this.gameObject);
					}
			
			if(fscale<0){
				fscale = 0;
					
				}
			Vector3 newScale = new Vector3(fscale,fscale,fscale);
			
			 transform.localScale = newScale;
		}
	
		contollParticleColour();
	}
	
	
	public void setPotiontype(int id){
		// A negative id skips all lookups and only resets the position, so potionTarget and both
		// sprites stay unset.
		if(id>-1){
			potionType = id;
			// The target and sprites are found by the names "Potion <id>" and "Drop <id>", so ids
			// must match those scene names.
			GameObject go = GameObject.Find("Potion "+potionType);
			potionTarget = go.transform.position;
			
			GameObject go2 = GameObject.Find("UI Root/DropletReward/Drop "+potionType);
			dfs = (dfSprite)go2.GetComponent("dfSprite");
			dfs.IsVisible = true;
			
			GameObject go3 = GameObject.Find("UI Root/DropletReward/RingPiece");
			ring = (dfSprite)go3.GetComponent("dfSprite");
		}
		transform.position = new Vector3(homeTarget.x,-2.5f,0);
	}
	
	public int getPotionType(){
		return potionType;
	}
	
	public void gotoPotion(){
		state = 1;
		this.gameObject.name = "is_Animating";
		transform.position = homeTarget;
		activateParticles();
		// The particles are created in local space and switched to world space here, so the
		// emitted particles stay behind as a trail instead of riding along with the droplet.
		ps.simulationSpace = ParticleSystemSimulationSpace.World;
		
		}
	
	public void atTarget(){
				// The returned flag picks the ending: true goes to the shrink-away state 3 and
				// false to the fall state 2; both stop particle looping so the trail dies out.
				bool isMax = wm.updatePotionToNextLevel(potionType);
				if(isMax){
					if(ps){
						ps.loop = false;
						}
					state = 3;
				}else{
					if(ps){
						ps.loop = false;
						}
					state = 2;
				}
		
		
		}
		
	private void activateParticles(){
		
		pParticle = (GameObject)Instantiate(pParticlePreFab);
		
		 // Treats x+0.5 and (y+1)/2 as fractions of screen width and height, then maps back to
		 // world space at depth 100; e.g. x 0, y 0 gives the screen centre.
		 Vector3 pParticlePosition = Camera.main.ScreenToWorldPoint (new Vector3 (((transform.position.x+0.5f) *Screen.width), ((transform.position.y+1f) / 2)* Screen.height, 100));
		 
		 pParticle.transform.parent = this.transform;
		 
        pParticle.transform.position = pParticlePosition;
		
		ps = (ParticleSystem)pParticle.GetComponent("ParticleSystem");
		ps.simulationSpace = ParticleSystemSimulationSpace.Local;
		contollParticleColour();
		
		}
		
	private void contorlParticles(){
		if(ps){
			 // Uses the same mapping as activateParticles but with a 0.68 x offset, reapplied
			 // every frame while the particle system exists.
			 Vector3 pParticlePosition = Camera.main.ScreenToWorldPoint (new Vector3 (((transform.position.x+0.68f) *Screen.width), ((transform.position.y+1f) / 2)* Screen.height, 100));
			 
			 pParticle.transform.position = pParticlePosition;
			 
			}
		}
		
	private void contollParticleColour(){
		if(ps){
			
			// Any potion type other than 0 to 3 keeps this transparent white base.
			Color col = new Color(1,1,1,0);
			if(potionType == 0){
				col = new Color(0.7f,0.7f,0.7f,0.5f);
				}
			if(potionType ==1 ){
				col = new Color(1,0,0,0.5f);
				
				}
			if(potionType ==2 ){
				col = new Color(0,0.6f,1,0.5f);
					
				}
			if(potionType ==3 ){
				col = new Color(0,1,0,0.5f);
					
				}
			
			// Each channel is jittered by up to ±v on every call, and Update calls this each
			// frame, so the start colour flickers; type 0 gets the wider ±0.5 range.
			float v = 0.2f;
			if(potionType==0){
				v = 0.5f;
				}
			
			float randR = Random.Range(-v,v);
			float randG = Random.Range(-v,v);
			float randB = Random.Range(-v,v);
			
			ps.startColor = new Color(col.r+randR,col.g+randG,col.b+randB,col.a);
			
			}
			
	}
}
