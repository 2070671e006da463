/*
 * Holds inspector-set lists of bundle names and data to load, exposed through overridable getters.
 * PreLoad and UnLoad run overridable coroutines, and the base coroutines end at once, so
 * subclasses supply the actual work.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;


public class PreloaderData : MonoBehaviour
{
	public List<string> m_BundleToOpen =new List<string>();
	public List<RData> m_DataToLoad =new List<RData>();
	
	
	public virtual List<RData> GetRDataToLoad()
	{
		return m_DataToLoad;
	}
	
	public virtual List<string> GetBundleToOpen()
	{
		return m_BundleToOpen;
	}
	
	public virtual Coroutine PreLoad()
	{
		return this.StartCoroutineAdvanced(PreLoad_Internal());
	}
	
	protected virtual IEnumerator PreLoad_Internal()
	{
		yield break;
	}
	
	public virtual Coroutine UnLoad()
	{
		return this.StartCoroutineAdvanced(UnLoad_Internal());
	}
	
	protected virtual IEnumerator UnLoad_Internal()
	{
		yield break;
	}
}
