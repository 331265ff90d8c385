/*
 * MonoBehaviour whose only content is a public UnderwaterEffectBase field, underwaterEffect.
 */
using UnityEngine;

namespace Prinelix
{
    public class UnderwaterEffectContainer : MonoBehaviour
    {
        #region components

        public UnderwaterEffectBase underwaterEffect;

        #endregion
    }
}
