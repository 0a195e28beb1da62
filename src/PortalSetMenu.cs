/*
 * Carries out portal requests that other scripts signal by setting the public flags. menu arranges
 * the children into rows of 12, optionally teleports, then toggles inMenu; original sends every
 * child back and closes the menu.
 */
using UnityEngine;

public class PortalSetMenu : MonoBehaviour
{

    public bool inMenu=false;
    public bool menu=false;
    public bool original=false;
    public bool teleport = false;
    public Vector3 pos;
    // Start is called before the first frame update
    void Start()
    {   

    }

    // Update is called once per frame
    void Update()
    {
        if(menu){
            int currentN=0;
            int currentY=0;
            int xN = 12;
            // Child k gets column k mod 12 and row k div 12, so the 14th child lands at (1, 1).
            foreach (Transform child in transform){
                child.gameObject.transform.GetComponent<SetPortalVisible>().inMenu(currentN,currentY);
                currentN++;
                if(currentN == xN){
                    currentN=0;
                    currentY++;
                }
            }
            foreach(Transform child in transform){
                if(teleport){
                    child.gameObject.transform.GetComponent<SetPortalVisible>().teleport(pos);
                }
            }
            // The toggle comes after the teleport calls, so they see the previous inMenu; an
            // original flag they raise is handled further down this same Update.
            inMenu=!inMenu;
            menu=false;
            teleport=false;
        }
        if(original){
            foreach (Transform child in transform){
                child.gameObject.transform.GetComponent<SetPortalVisible>().inOriginal();
            }
            inMenu=false;
            original=false;
        }
    }
}
