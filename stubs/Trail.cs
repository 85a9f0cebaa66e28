// Stand-in for the bought trail asset (PigeonCoopToolkit.Effects.Trails), which can't be had
// here: the members the snake uses. Nothing is drawn.
using System;
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
    public class Trail : MonoBehaviour
    {
        public TrailData TrailData = new TrailData();
        public int MaxNumberOfPoints = 50;

        public void ClearSystem(bool emitState)
        {
        }
    }

    [Serializable]
    public class TrailData
    {
        public Material TrailMaterial = new Material();
    }
}
