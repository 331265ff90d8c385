/*
 * Contract with one read-only property of type Smoking.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.Crafting
{
    public interface ISmokable
    {
        Smoking Smoking { get; }
    }
}
