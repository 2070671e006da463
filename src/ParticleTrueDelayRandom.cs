/*
 * Every half second, sets the attached ParticleSystem's emission rate to a random value between
 * lowRange and highRange, looping while the coroutine runs.
 */
using System;
using System.Collections;
using UnityEngine;

public class ParticleTrueDelayRandom : MonoBehaviour
{
    public float lowRange;
    public float highRange = 5f;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(changeRate());
    }

    IEnumerator changeRate()
    {
        while (true)
        {
            float newRand = UnityEngine.Random.Range(lowRange, highRange);
            GetComponent<ParticleSystem>().emissionRate = newRand;
            yield return new WaitForSeconds(0.5f);
        }
    }
}
