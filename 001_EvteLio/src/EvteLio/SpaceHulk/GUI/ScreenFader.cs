/*
 * Fades a screen sprite's alpha between minTarget and maxTarget at fadeSpeed per second. FadeOut
 * raises it to maxTarget and FadeIn lowers it to minTarget, and each new fade stops the one
 * already running.
 */
using System.Collections;
using UnityEngine;
using EvteLio.SpaceHulk.GUI;

namespace EvteLio.SpaceHulk.GUI
{
	public class ScreenFader : MonoBehaviour
	{
		[SerializeField]
		private UISprite sprite;
		[SerializeField]
		private float fadeSpeed;
		[SerializeField]
		private float minTarget = 0f;
		[SerializeField]
		private float maxTarget = 1f;
		private IEnumerator fader;

		private IEnumerator Fade(float alphaTarget)
		{
			if (sprite.alpha == alphaTarget)
			{
				yield break;
			}

			// Gives only the direction, +1 to raise and -1 to lower; with fadeSpeed 2, alpha goes
			// from 0 to 1 in about half a second.
			float increment = Mathf.Sign(alphaTarget - sprite.alpha);

			while (true)
			{
				
				sprite.alpha += increment * Time.deltaTime * fadeSpeed;

				if (increment > 0 && sprite.alpha >= maxTarget)
				{
					sprite.alpha = maxTarget;
					break;
				}
				if (increment < minTarget && sprite.alpha <= minTarget)
				{
					sprite.alpha = minTarget;
					break;
				}

				yield return null;
			}
		}

		private void StartFaderCoroutine(IEnumerator routine)
		{
			if (fader != null)
			{
				StopCoroutine(fader);
			}
			fader = routine;
			StartCoroutine(fader);
		}

		public void FadeOut()
		{
			StartFaderCoroutine(Fade(maxTarget));
		}

		public void FadeIn()
		{
			StartFaderCoroutine(Fade(minTarget));
		}

	}
}
