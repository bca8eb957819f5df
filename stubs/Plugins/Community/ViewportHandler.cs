// Stand-in for the community script ViewportHandler: keeps the viewport's size and constraint and reports resolution changes.
using System;
using UnityEngine;

public class ViewportHandler : MonoBehaviour
{
    public enum Constraint
    {
        Portrait,
        Width,
        Height
    }

    public float UnitsSize = 1f;

    public Constraint constraint = Constraint.Portrait;

    public event Action OnResolutionChange;

    private int width;
    private int height;

    private void Update()
    {
        ComputeResolution();
    }

    public void ComputeResolution()
    {
        if (Screen.width != width || Screen.height != height)
        {
            ForceComputeResolution();
        }
    }

    /// <summary>
    /// Unlike the community script, this never resizes the camera; UnitsSize and constraint go
    /// unused.
    /// </summary>
    public void ForceComputeResolution()
    {
        width = Screen.width;
        height = Screen.height;
        if (OnResolutionChange != null)
        {
            OnResolutionChange();
        }
    }
}
