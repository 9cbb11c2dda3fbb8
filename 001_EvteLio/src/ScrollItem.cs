/*
 * Scales a list item toward a target size and hides its renderers when it is far from the centered
 * item. The list controller pushes the centered index in through AjustView, and LateUpdate then
 * eases the scale, but only while the GUI is idle on the screen that controller belongs to.
 */
using UnityEngine;

public class ScrollItem : MonoBehaviour, IScrollListItem
{
	private float originalScale;

	public static int lastScaleIndex = -1;

	private float scaleSpeed = 6f;

	private float scale = 1f;

	private float targetScale = 1f;

	private Transform thisTransform;

	private GameObject obj;

	private GUIScreens currentScreen;

	
	private void Awake()
	{
		this.obj = base.gameObject;
		this.thisTransform = base.transform;
		this.originalScale = base.transform.localScale.x;
	}

	
	private void LateUpdate()
	{
		if (GUIControllerObsolete.Instance.State != GUIController.States.Idle || GUIControllerObsolete.Instance.CurrentScreen != this.currentScreen)
		{
			return;
		}
		if (Mathf.Abs(this.scale - this.targetScale) > 0.05f)
		{
			// Eases by a fraction dt*6 of the gap each frame: from 1 toward 1.6 at dt 0.016 the
			// scale becomes 1.0576. Easing stops once within 0.05 of the target, so the final
			// scale lands just short of it.
			this.scale = Mathf.Lerp(this.scale, this.targetScale, Time.deltaTime * this.scaleSpeed);
			this.thisTransform.localScale = Vector3.one * this.originalScale * this.scale;
		}
	}

	
	public void AjustView(ScrollListController controller, int mainIndex, int i, bool fixedAjustment)
	{
		this.currentScreen = controller.currentScreen;
		int num = i - mainIndex;
		// Only items within two slots of the main one stay drawn: with mainIndex 3, items 1 to 5
		// are visible.
		if (num > 2 || num < -2)
		{
			this.DeactivateRenderers();
		}
		else
		{
			this.ActivateRenderers();
		}
		if (i == mainIndex)
		{
			this.targetScale = 1.6f;
		}
		else
		{
			this.targetScale = 1f;
		}
	}

	
	private void DeactivateRenderers()
	{
		Component[] componentsInChildren = this.obj.GetComponentsInChildren(typeof(Renderer));
		foreach (Renderer renderer in componentsInChildren)
		{
			renderer.enabled = false;
		}
	}

	
	private void ActivateRenderers()
	{
		Component[] componentsInChildren = this.obj.GetComponentsInChildren(typeof(Renderer));
		foreach (Renderer renderer in componentsInChildren)
		{
			renderer.enabled = true;
		}
	}
}
