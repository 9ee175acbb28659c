/*
 * Every frame, in edit mode too, sets the attached camera's orthographic size to mult times the
 * width-to-height ratio times a factor chosen by ratio band.
 */
using UnityEngine;

[ExecuteInEditMode]
public class camera_size : MonoBehaviour
{
    public float mult;
    public float p1 = 0.9f;
    public float p2 = 1.0f;
    public float p3 = 1.2f;
    public float p4 = 1.5f;

    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {
        float k = (float)Screen.width / (float)Screen.height;
        // The checks run in order and the last matching one wins: a ratio of 1.78 uses p1, 1.6
        // uses p2, 1.4 uses p3 and 1.33 uses p4.
        if (k >= 1.68f)
        {
            GetComponent<Camera>().orthographicSize = mult * k * p1;

        }
        if (k < 1.68f)
        {
            GetComponent<Camera>().orthographicSize = mult * k * p2;

        }
        if (k < 1.51f)
        {
            GetComponent<Camera>().orthographicSize = mult * k * p3;
        }
        if (k < 1.35f)
        {
            GetComponent<Camera>().orthographicSize = mult * k * p4;
        }
    }
}
