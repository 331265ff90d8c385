/*
 * Groups the text and image adapters that display one material's name, quantity and images.
 */
using UnityEngine;
using Prinelix.UI;

public class CombinationMaterial : MonoBehaviour
{

    public TextViewAdapter Name;
    public TextViewAdapter Quantity;
    public ImageViewAdapter PreviewImage;
    public ImageViewAdapter QuantityImage;
}
