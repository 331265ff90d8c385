/*
 * Enables the first value drop icons and hides the rest.
 */
using UnityEngine;
using Prinelix.Utilities;
using Prinelix.UI;

using UnityEngine.UI;

using Prinelix.Crafting;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Player;
using Prinelix.Player.UI;

public class PlotUI : MonoBehaviour
{
    [SerializeField]
    private Image[] _dropSprites;

    public void Refresh(int value)
    {
        for (int i = 0; i < _dropSprites.Length; i++)
        {
            // With value 2 and four icons, icons 0 and 1 show, and a value of 0 or less hides all
            // of them.
            _dropSprites[i].enabled = value - 1 >= i;
        }
    }
}
