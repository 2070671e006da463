/*
 * Unity component exposing an ObjectiveMarkerContainer transform; its Start and Update methods do
 * nothing.
 */
using UnityEngine;

public class GatlinGun : MonoBehaviour
{
    public Transform ObjectiveMarkerContainer;

    void Start()
    {
    
    }

    void Update()
    {
    
    }
}
