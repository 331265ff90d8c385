using UnityEngine;

/// <summary>
/// The log pieces a felled palm is rebuilt from: trunk segments (index 0 the base, 1 and 2 the
/// middle pieces) and the crown on top.
/// </summary>
public class TreeManager : Singleton<TreeManager>
{
    [SerializeField]
    private InteractiveObject_PALM_LOG[] _treeSegments;
    [SerializeField]
    private InteractiveObject_PALM_LOG _treeTopSegment;

    public InteractiveObject_PALM_LOG[] TreeSegments { get { return _treeSegments; } }
    public InteractiveObject_PALM_LOG TreeTopSegement { get { return _treeTopSegment; } }
}
