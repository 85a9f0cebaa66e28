// Stand-in for the third-party spline script that Knot belongs to, which can't be had here:
// only the sub-knot type that Knot holds.
using System;

public class CatmullRomSpline
{
    [Serializable]
    public struct SubKnot
    {
    }
}
