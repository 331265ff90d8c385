using UnityEngine;

// God rays emanating from a specified or procedurely calculated location
public class Moonshafts : Sunshafts
{
}
