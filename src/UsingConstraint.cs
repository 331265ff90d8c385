/*
 * Global enum of use constraints, None, Floating or Underwater, with None as the default.
 */
using UnityEngine;

public enum UsingConstraint
{
    None,
    Floating,
    Underwater
}
