/*
 * A property attribute that keeps the type given to its constructor in propType.
 */
using UnityEngine;
 
public class BitMaskAttribute : PropertyAttribute
{
    public System.Type propType;
    public BitMaskAttribute(System.Type aType)
    {
        propType = aType;
    }
}
