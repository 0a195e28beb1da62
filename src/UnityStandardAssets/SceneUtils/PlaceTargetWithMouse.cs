using UnityEngine;

namespace UnityStandardAssets.SceneUtils
{
    /// <summary>
    /// On each left click, moves this object onto the surface under the mouse.
    /// </summary>
    public class PlaceTargetWithMouse : MonoBehaviour
    {
        public GameObject setTargetOn;
        /// <summary>
        /// Distance off the surface along its normal, e.g. floor hit at y = 0 with an upward normal
        /// puts the target at y = 1.5.
        /// </summary>
        public float surfaceOffset = 1.5f;
        // Update is called once per frame


        private void Update()
        {
            // if left button pressed...
            if (!Input.GetMouseButtonDown(0))
            {
                // GetMouseButtonDown is true only on the frame of the press, so holding the button
                // does not drag the target.
                return;
            }
            // ...create a ray from the camera passing through the mouse position...
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // The ray has no length limit and uses the default raycast layers, so the first such
            // collider along it counts.
            RaycastHit hit;
            // ...and if that ray hits a collider...
            if (!Physics.Raycast(ray, out hit))
            {
                // then return
                return;
            }
            // otherwise move this object to where the ray hit, and also move it away from 
            // the surface it hit, so it sits proud of the surface
            transform.position = hit.point + hit.normal*surfaceOffset;
            // and finally, if we have been assigned an object to notify of change, then do so
            if (setTargetOn != null)
            {
                // Unity's default SendMessage logs an error if no component on setTargetOn has a
                // SetTarget method.
                setTargetOn.SendMessage("SetTarget", transform);
            }
        }
    }
}
