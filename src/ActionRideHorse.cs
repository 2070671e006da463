using UnityEngine;
using BelmeZa;
using com.garrarel.coltexpress;

/// <summary>
/// This has empty lifecycle methods; there is no horse-riding logic here.
/// </summary>
public class ActionRideHorse : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
