/*
 * Fades an NGUI element's alpha up or down between minAlpha and maxAlpha at fadeSpeed per second,
 * with one coroutine running at a time. FadingIn and FadingOut flag the direction until the fade
 * finishes.
 */
using System.Collections;
using EvteLio.Helpers;
using UnityEngine;

public class NGUIAlphaFader : MonoBehaviour
{
	[SerializeField]
	private float minAlpha;

	[SerializeField]
	private float maxAlpha = 1.0f;

	[SerializeField]
	private float fadeSpeed = 1.0f;

	[SerializeField]
	private UIRect target;

	private IEnumerator currentFader;

	public bool FadingOut { get; private set; }

	public bool FadingIn { get; private set; }

	void Fader(IEnumerator fader)
	{
		if (currentFader != null)
			StopCoroutine(currentFader);

		currentFader = fader;

		// On an inactive object the fade is stored but not started, so its flag stays set.
		if (gameObject.activeSelf)
			StartCoroutine(currentFader);
	}

	public void FadeIn()
	{
		FadingOut = false;
		FadingIn = true;
		Fader(FadeRect(target, fadeSpeed));
	}

	public void FadeOut()
	{
		FadingIn = false;
		FadingOut = true;
		Fader(FadeRect(target, -fadeSpeed));
	}

	public void Show()
	{
		target.alpha = 1.0f;
	}

	/// <summary>
	/// Sets alpha directly without stopping a running fade, which keeps adjusting from the new
	/// value.
	/// </summary>
	public void Hide()
	{
		target.alpha = 0.0f;
	}

	IEnumerator FadeRect(UIRect rect, float speed)
	{
		while (true)
		{
			rect.alpha += Time.deltaTime * speed;

			if (rect.alpha <= minAlpha)
			{
				rect.alpha = minAlpha;
				break;
			}

			if (rect.alpha >= maxAlpha)
			{
				rect.alpha = maxAlpha; 
				break;
			}

			yield return null;
		}

		FadingIn = false;
		FadingOut = false;
	}
}
