/*
 * Moves the object along world X at 10 units per second, scaled by Time.deltaTime.
 */
using UnityEngine;

public class Mover : MonoBehaviour
{

    private float speed = 10;

    void Update()
    {
        transform.position += new Vector3(speed * Time.deltaTime, 0, 0);
    }
}
