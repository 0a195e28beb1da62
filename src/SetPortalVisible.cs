/*
 * Animates one portal. It is shown only near the viewer, and it bobs and tumbles about originalPos
 * while that lies below y 500. It eases toward newPos by a factor that inMenu raises and
 * inOriginal lowers over about ten frames. teleport and reteleport pass a target to the player's
 * FirstPersonController.
 */
using UnityEngine;

public class SetPortalVisible : MonoBehaviour
{
    public Transform viewer;
    GameObject Player;
    private float elapsedTime=0;
    public float maxViewDst = 25;
    public float yAmp = 0.4f;
    public float yPer = 1;
    public float xPer = 2.1f;
    public float zPer = 2.2f;
    public Vector3 originalPos;
    public Vector3 newPos;
    private float rx=0;
    private float rz=0;
    private float lerpTime=10;
    private float lerp=0;
    private float dir=0;


    void Start()
    {
        Player = GameObject.Find("FPSController");
        originalPos = gameObject.transform.position;
        viewer = GameObject.Find("FPSController_offset").transform;
        Material material = gameObject.transform.GetComponent<Renderer>().material;
        material.SetColor("_EmissionColor",Color.white);
    }

    // Update is called once per frame
    void Update()
    {
        
        elapsedTime+=Time.deltaTime;
        if(Vector3.Distance(gameObject.transform.position,viewer.position)<maxViewDst){
            gameObject.transform.localScale = new Vector3(0.4f,0.4f,0.4f);
        } else
            gameObject.transform.localScale = new Vector3(0,0,0);
        if(originalPos.y<500){
            float h = yAmp*Mathf.Sin(elapsedTime*(1/yPer));
            // Each frame adds 0 to 2 degrees to rx and 0 to 1 to rz.
            rx+=Mathf.Abs(Mathf.Sin(elapsedTime*(1/xPer))+1);
            rz+=Mathf.Abs(Mathf.Sin(elapsedTime*(1/zPer)));
            rx%=360;
            rz%=360;

            transform.localPosition = new Vector3(originalPos.x,originalPos.y+h,originalPos.z);

            transform.localRotation = Quaternion.Euler(rx,0,rz);
        } else
            originalPos.y=transform.position.y;

        if(lerp>=0 && lerp<=1){
            lerp+=dir;
        }
        if(lerp<=0)
            lerp=0;
        if(lerp>=1)
            lerp=1;
        // This runs after the bob write, so lerp 0 leaves the bob position and lerp 1 pins the
        // portal at newPos.
        transform.localPosition = Vector3.Lerp(transform.localPosition,newPos,lerp);
    }

    public void inMenu(int x,int y){
        Vector3 mid = Vector3.Lerp(viewer.position,viewer.parent.position,0.8f);
        float radius = Vector3.Distance(mid,viewer.parent.position);
        float phi = Mathf.PI/2;
        // Each column adds 100 radians to theta; with phi at pi/2 the point lies on a level circle
        // around mid, one unit higher per row. mid is 80% of the way from viewer to its parent, so
        // the radius is a fifth of that gap.
        float theta = x/(0.01f);
        newPos = new Vector3(mid.x+radius*Mathf.Cos(theta)*Mathf.Sin(phi),mid.y+y,mid.z+radius*Mathf.Sin(theta));
        dir=(1/lerpTime);
        lerp=0;
    }

    public void inOriginal(){
        // This captures the menu spot, so as lerp falls by 0.1 per frame the portal eases back to
        // its bob position.
        newPos=transform.localPosition;
        dir=-1/lerpTime;
        lerp=1;
    }
    public void teleport(Vector3 pos){
        if(GetComponentInParent<PortalSetMenu>().inMenu){
            Player.GetComponent<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>().tpPos=pos;
            Player.GetComponent<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>().teleport=true;
            GetComponentInParent<PortalSetMenu>().original=true;
        }
    }

    public void reteleport(Vector3 pos){
        Player.GetComponent<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>().tpPos=pos;
        Player.GetComponent<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>().teleport=true;
    }
}
