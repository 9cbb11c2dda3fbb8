/*
 * Tracks the screen's aspect ratio and moves positions laid out for a 4:3 screen eight world units
 * high to fit the current aspect. Awake publishes the singleton and records the starting
 * resolution. Each Update compares the live resolution with it, and on a change recomputes the
 * aspect and realigns. Screens register an IGUIAlign element with AddScreen and are opened or
 * closed separately, and AlignElements is called only for screens that are both open and
 * registered.
 */
using System;
using System.Collections;
using UnityEngine;

public class AlignManager : MonoBehaviour
{
    private static AlignManager instance;

    public static AlignManager Instance
    {
        get { return instance; }
    }

    private Resolution oldResolution;
    private float aspect;

    public float Aspect
    {
        get { return aspect; }
    }

    readonly float SCREENSIZE = 8f;
    readonly float ORIGINALASPECT = (4f/3f);
    readonly float aspectAccuracy = 0.05f;
    
    private Hashtable screenElements = new Hashtable();
    private Hashtable openScreens = new Hashtable();

    private void Awake()
    {
        instance = this;

        oldResolution = new Resolution();
        oldResolution.width = Screen.width;
        oldResolution.height = Screen.height;
        // The width is converted to float first so the division isn't integer division.
        aspect = Convert.ToSingle(Screen.width) / Screen.height;
    }

    public void CheckResolutionChanges()
    {
        if (Screen.width != oldResolution.width || Screen.height != oldResolution.height)
        {

            oldResolution.width = Screen.width;
            oldResolution.height = Screen.height;
            aspect = Convert.ToSingle(Screen.width) / Screen.height;

            RealignOpenScreens();
        }
    }

    public bool IsAspect(float w, float h)
    {
        return Mathf.Abs(w / h - aspect) < aspectAccuracy;
    }

    public float AspectDifference(float w, float h)
    {
        return w / h - aspect;
    }

    public float AspectRatioFromNative()
    {
        return ORIGINALASPECT / aspect;
    }

    /// <summary>
    /// Return aligned position, assumes that the original position (x or y) is centered by the axis given.
    /// </summary>
    public float LeftAlignedPosition(float original)
    {
        // Shifts by half the width gained over the 4:3 layout: at 16:9 with original 0, tmp is
        // -5.333 and the result is 7.111 - 5.333 = 1.778.
        float tmp = original - SCREENSIZE * ORIGINALASPECT / 2;
        return SCREENSIZE * aspect / 2 + tmp;


    }

    public float RightAlignedPosition(float original)
    {
        // Mirrors the left case, so at 16:9 an original of 0 gives -1.778.
        return -LeftAlignedPosition(-original);
    }

    public void AddScreen(GUIScreens scr, IGUIAlign el)
    {
        screenElements[scr] = el;
    }

    public void OpenScreen(GUIScreens scr)
    {
        if (scr == GUIScreens.None) return;

        // The Hashtable indexer yields null for an absent key, so a screen already open isn't
        // added twice.
        if (openScreens[scr] == null)
        {
            openScreens[scr] = scr;
        }
    }

    public void CloseScreen(GUIScreens scr)
    {
        if (scr == GUIScreens.None) return;

        openScreens.Remove(scr);
    }

    public void RealignOpenScreens()
    {
        // Size 4 is half of SCREENSIZE, because an orthographic size is half the view's height.
        GUIControllerObsolete.Instance.GUICamera.orthographicSize = 4;
        foreach (DictionaryEntry scr in openScreens)
        {
            // Screens opened without a registered element look up null and are skipped.
            IGUIAlign element = screenElements[scr.Key] as IGUIAlign;
            if (element != null)
            {
                element.AlignElements();
            }
        }
    }

    private void Update()
    {
        CheckResolutionChanges();
    }
}
