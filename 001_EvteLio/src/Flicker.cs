using System;
using UnityEngine;

/// <summary>
/// Flicker the attached sprite.
/// </summary>
public class Flicker : MonoBehaviour
{
    public UISprite sprite;
    /// <summary>
    /// Alpha is also lerped toward 1, so values above 1, such as the default 255 to 200, give
    /// spikes that fade back down.
    /// </summary>
    public float From = 255f, To = 200f;

    private float next;
	
	// Update is called once per frame
    void Update()
    {
        // Return if still waiting to next flicker
        if (Time.realtimeSinceStartup < next)
        {
            // The frame-time rate of 7 eases alpha back between flickers, while the next flicker
            // is timed in real time.
            sprite.alpha = Mathf.Lerp(sprite.alpha, 1f, Time.deltaTime * 7f);
            return;
        }
		
        next = Time.realtimeSinceStartup + UnityEngine.Random.Range(0f, 0.5f);

        // Random the next alpha
        var toAlpha = UnityEngine.Random.Range(From, To);
        this.sprite.alpha = toAlpha;
    }
}
