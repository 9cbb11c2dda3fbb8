/*
 * Shows a claw slash 0.6 seconds after an impact. It attaches the slash to the attacker at a fixed
 * local offset and fades its "_TintColor" alpha from 1 to 0 over fadeTime seconds, then hides it.
 */
using System.Collections;
using UnityEngine;

public class GSClawsFX : MonoBehaviour
{
    public GameObject slash;

    private readonly float delayBefore = 0.6f;
    private readonly float fadeTime = 1f;
    private readonly string colorName = "_TintColor";

    private void Awake()
    {
        slash.SetActive(false);
    }

    public void PlayImpact(UnitManager attacker)
    {
        StartCoroutine(PlayImpactCoroutine(attacker));
    }

    private IEnumerator PlayImpactCoroutine(UnitManager attacker)
    {
        yield return new WaitForSeconds(delayBefore);

        slash.SetActive(true);
        // The slash stays parented to the attacker after it is hidden.
        slash.transform.parent = attacker.transform;
        slash.transform.localPosition = new Vector3(0, 0.8f, -1.2f);
        slash.transform.localEulerAngles = new Vector3(270, 0, 0);

        float fadeSpeed = 1 / fadeTime;
        float t = 1.0f;

        while (t > 0)
        {
            Color col = slash.renderer.material.GetColor(colorName);
            // Lerp from 0 to 1 at t gives alpha equal to t; with fadeTime 1, alpha drops by 1 per
            // second of frame time.
            col.a = Mathf.Lerp(0.0f, 1.0f, t);
            slash.renderer.material.SetColor(colorName, col);
            t -= (Time.deltaTime * fadeSpeed);
            yield return new WaitForEndOfFrame();
        }

        slash.SetActive(false);
    }
}
