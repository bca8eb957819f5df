// Stand-in for the community script ScrollRectSnap_CS: the theme carousel's current selection, next and previous, and image scales.
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectSnap_CS : MonoBehaviour
{
    public ScrollRect ScrollRect;
    public RectTransform panel;
    public RectTransform[] images;
    public bool Cycle;
    public bool IsHorizontal;
    public float SelectedScale = 1f;
    public float NotSelectedScale = 0.9f;

    public event Action<int> OnCurrentSelectionChanged;

    private int current;

    public void Init()
    {
        Select(0);
        Scale();
    }

    public void SelectNext()
    {
        if (current + 1 < images.Length)
        {
            Select(current + 1);
        }
        else if (Cycle)
        {
            Select(0);
        }
    }

    public void SelectPrev()
    {
        if (current > 0)
        {
            Select(current - 1);
        }
        else if (Cycle)
        {
            Select(images.Length - 1);
        }
    }

    private void Select(int index)
    {
        if (index == current)
        {
            return;
        }
        // Unlike the community script, which scrolls the panel to snap the chosen image into view,
        // this only rescales the images and raises the event.
        current = index;
        Scale();
        if (OnCurrentSelectionChanged != null)
        {
            OnCurrentSelectionChanged(current);
        }
    }

    private void Scale()
    {
        for (int i = 0; i < images.Length; i++)
        {
            float s = i == current ? SelectedScale : NotSelectedScale;
            if (images[i] != null)
            {
                images[i].localScale = new Vector3(s, s, 1f);
            }
        }
    }
}
