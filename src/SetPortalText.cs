/*
 * Labels a portal with the X and Z of its originalPos, keeps the label turned toward
 * FPSController, and shows it below the portal only while the menu is open.
 */
using UnityEngine;
using TMPro;

public class SetPortalText : MonoBehaviour
{
    Quaternion iniRot;
    Vector3 iniPos;
    // Start is called before the first frame update
    public void Start()
    {
        TextMeshPro textMeshPro = GetComponent<TextMeshPro>();
        Vector3 pos = transform.parent.GetComponent<SetPortalVisible>().originalPos;
        string printOut = pos.x.ToString()+" "+pos.z.ToString();
        // The text is set only here, so later changes to originalPos do not show.
        textMeshPro.SetText(printOut);
        iniRot = transform.rotation;
        iniPos = transform.position;
    }

    public void LateUpdate()
    {
        transform.rotation = iniRot;
        transform.LookAt(GameObject.Find("FPSController").transform);
        // After LookAt points forward at the player, a half turn about world up reverses the
        // facing.
        transform.RotateAround(transform.position,Vector3.up,180);
        if(transform.parent.parent.GetComponent<PortalSetMenu>().inMenu ){
            transform.localScale = new Vector3(1,1,1);
            transform.position = new Vector3(transform.parent.transform.position.x,transform.parent.transform.position.y-0.6f,transform.parent.transform.position.z);
        } else
            transform.localScale = new Vector3(0,0,0);
        
    }

}
