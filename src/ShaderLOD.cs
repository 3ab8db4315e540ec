/*
 * Every period seconds, checks whether the main camera is within dist of a point offset 16 units
 * on each axis from this object, and swaps the renderer's materials between the close and far sets
 * when that changes.
 */
using System.Collections;
using UnityEngine;

public class ShaderLOD : MonoBehaviour
{
    public Material[] close;
    public Material[] far;
    public float dist = 30;
    public float period = 3;

    private Transform tr;
    private Renderer rd;

    private void Start()
    {
        tr = transform;
        rd = renderer;
        StartCoroutine(adjustMaterial());
    }

    float calculateDist2()
    {
        Vector3 viewpoint = tr.position + new Vector3(16, 16, 16);
        return Vector3.SqrMagnitude(viewpoint - Camera.main.transform.position);
    }

    IEnumerator adjustMaterial()
    {
        // Starts as close, so the first check changes materials only if the camera is already far.
        bool wasClose = true;
        while (true)
        {
            yield return new WaitForSeconds(period);
            bool isClose = calculateDist2() < dist * dist;
            if (isClose && !wasClose)
            {
                rd.materials = close;
            }
            else if (!isClose && wasClose)
            {
                rd.materials = far;
            }
            wasClose = isClose;
        }
    }
}
