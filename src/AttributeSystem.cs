/*
 * Casts character attribute enum values to ints for the base mask operations, and announces each
 * add or removal through OnAttributeChanged. The default attribute list is applied or withdrawn
 * one entry at a time, so listeners hear once per entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AttributeSystem : MaskAttribute
{
    public event Action<ECharacterAttribute> OnAttributeChanged;

    [HideInInspector, BitMask]
    public int Attributes;

    public List<ECharacterAttribute> DefaultAttribute { get; set; }

    public void AddAttribute(ECharacterAttribute aAttribute)
    {
        base.AddAttribute((int)aAttribute);
        // The event is raised after the base call returns, on every call, with the attribute that
        // was passed in.
        RaiseOnAttributeChanged(aAttribute);
    }

    public void RemoveAttribute(ECharacterAttribute aAttribute)
    {
        base.RemoveAttribute((int)aAttribute);
        RaiseOnAttributeChanged(aAttribute);
    }

    public bool HasAttribute(ECharacterAttribute aAttribute)
    {
        return base.HasAttribute((int)aAttribute);
    }

    public bool HaveAnyAttribute(ECharacterAttribute aAttribute)
    {
        return base.HaveAnyAttribute((int)aAttribute);
    }

    public bool AttributeAvailable(ECharacterAttribute aAttribute)
    {
        return base.AttributeAvailable((int)aAttribute);
    }

    private void RaiseOnAttributeChanged(ECharacterAttribute aAttribute)
    {
        if (OnAttributeChanged != null)
        {
            OnAttributeChanged(aAttribute);
        }
    }

    public void RemoveDefaultAttribute()
    {
        // DefaultAttribute must be assigned before this runs. An empty list changes nothing and
        // raises no event.
        for (int lIt = 0; lIt < DefaultAttribute.Count; lIt++)
        {
            RemoveAttribute(DefaultAttribute[lIt]);
        }
    }

    public void AddDefaultAttribute()
    {
        for (int lIt = 0; lIt < DefaultAttribute.Count; lIt++)
        {
            AddAttribute(DefaultAttribute[lIt]);
        }
    }
}
