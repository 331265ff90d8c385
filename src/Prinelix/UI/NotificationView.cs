/*
 * Holds the inspector references for one notification's icon, label and label scale tween.
 */
using MovementEffects;
using UnityEngine;
using uTools;

namespace Prinelix.UI
{
    public class NotificationView : MonoBehaviour
    {
        public ImageViewAdapter IconImage;
        public TextViewAdapter Label;
        public uTweenScale LabelScaleTweener;
    }
}
