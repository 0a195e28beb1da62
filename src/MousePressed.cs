using UnityEngine;

public class MousePressed : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // True only on the frame the Return key is released.
        if (Input.GetKeyUp(KeyCode.Return))
        {

        }
    }
}
