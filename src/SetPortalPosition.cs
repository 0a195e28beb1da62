/*
 * Drops a portal once onto the "Ground" layer while the menu is closed, stores the landing spot,
 * asks Portals to return its portals and teleports the player there.
 */
using UnityEngine;

public class SetPortalPosition : MonoBehaviour
{
    public bool positionSet=false;
    // Update is called once per frame
    void Update()
    {
        if(!positionSet){
            if(!transform.parent.GetComponent<PortalSetMenu>().inMenu){
                int layermask = LayerMask.GetMask("Ground");
                if (Physics.Raycast(transform.GetComponent<SetPortalVisible>().originalPos, Vector3.down, out RaycastHit hit, 2000, layermask)){
                    Vector3 pos = transform.position;
                    // For example, cast from y 600 onto ground at y 40 gives distance 560, so the
                    // portal ends at y 41. On a miss the cast repeats every frame.
                    transform.position = new Vector3(pos.x, pos.y - hit.distance +1, pos.z);
                    positionSet=true;
                    transform.GetComponent<SetPortalVisible>().originalPos = transform.position;
                    GameObject.Find("Portals").GetComponent<PortalSetMenu>().original=true;
                    transform.GetComponent<SetPortalVisible>().reteleport(transform.position);
                }   
            }
        }
    }
}
