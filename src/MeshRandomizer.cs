/*
 * On Start, gives the MeshFilter a random mesh from meshList and a random scale between 0.75 and 1
 * with Y negated; an empty list changes nothing.
 */
using UnityEngine;

public class MeshRandomizer : MonoBehaviour
{

    public Mesh[] meshList;

    // Use this for initialization
    void Start()
    {
        if (meshList.Length == 0)
            return;
        GetComponent<MeshFilter>().mesh = meshList[com.garrarel.coltexpress.RandomUtils.NextInt(0, meshList.Length)];
        float vScale = com.garrarel.coltexpress.RandomUtils.NextFloat(0.75f, 1f);
        transform.localScale = new Vector3(vScale, -vScale, vScale);
    }
}
