using UnityEngine;

public class MousePressed : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // True only on the frame the Return key is released.
        if (Input.GetKeyUp(KeyCode.Return))
        {
            PortalSetMenu portals = GameObject.Find("Portals").GetComponent<PortalSetMenu>();
            if (!portals.inMenu)
            {
                portals.menu = true;
                return;
            }
            // With the ring open, teleport to the portal under the mouse; a miss keeps it open.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit) && hit.transform.GetComponent<SetPortalVisible>() != null)
            {
                portals.pos = hit.transform.GetComponent<SetPortalVisible>().originalPos;
                portals.teleport = true;
                portals.menu = true;
            }
        }
    }
}
