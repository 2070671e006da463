/*
 * Spins the object about Y at 100 degrees per second, keeping its starting X and Z.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    private Vector3 angle;

    private void Start()
    {
        angle = transform.eulerAngles;
    }

    private void Update()
    {
        angle.y += Time.deltaTime * 100;
        transform.eulerAngles = angle;
    }
}
