using UnityEngine;

namespace UnityStandardAssets.Characters.FirstPerson
{
    /// <summary>
    /// The player. Other scripts move it by setting tpPos and then teleport.
    /// </summary>
    public class FirstPersonController : MonoBehaviour
    {
        public Vector3 tpPos;
        public bool teleport;

        private void Update()
        {
            if (teleport)
            {
                transform.position = tpPos;
                teleport = false;
            }
        }
    }
}
