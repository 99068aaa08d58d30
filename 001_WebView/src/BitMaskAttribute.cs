/*
 * Empty Unity property attribute that only tags a serialized field.
 */
using UnityEngine;

public class BitMaskAttribute : PropertyAttribute
{
    public BitMaskAttribute()
    {

    }
}
