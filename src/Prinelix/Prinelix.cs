/*
 * Declares two delegate types, one taking a single float and one taking a single bool.
 */
using UnityEngine;
using Prinelix.Utilities.UGUI;

namespace Prinelix
{
    public delegate void FloatEventHandler(float value);
    public delegate void BoolEventHandler(bool value);
}
