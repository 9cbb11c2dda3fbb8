/*
 * Feeds mouse-wheel input to an NGUI scroll view each LateUpdate, either all the time or only
 * while the pointer hovers over a collider. The scroll view must allow vertical movement.
 */
using System;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
	public class ScrollWithMouseWheel : MonoBehaviour
	{
		#region Private members
		[SerializeField]
		private UIScrollView scrollingPanel;
		[SerializeField]
		private Boolean useMouseOverCollider;
		[SerializeField]
		private ForwardEvent onHover;

		private Boolean mouseOver;

		#endregion

		#region MonoBehaviour overrides

		private void Scroll()
		{
			// Zero when the wheel has not moved this frame, and nothing is scrolled then.
			float rx = Input.GetAxis("Mouse ScrollWheel");

			if (rx != 0 && scrollingPanel.shouldMoveVertically)
			{
				scrollingPanel.Scroll(rx);
				// Scrollbars are refreshed after each scroll so they follow the wheel.
				scrollingPanel.UpdateScrollbars(true);
			}
		}

		private void LateUpdate()
		{
			if (this.gameObject.activeSelf)
			{
				// With useMouseOverCollider off, the wheel scrolls whatever the hover state.
				if (!useMouseOverCollider)
				{
					Scroll();
				}
				else if (mouseOver)
				{
					Scroll();
				}
			}
		}

		private void OnHover(bool isOver)
		{
			// Hover is treated as off while the scroll view's object is inactive.
			if (scrollingPanel.gameObject.activeSelf) {
				mouseOver = isOver;
			} else {
				mouseOver = false;
			}
		}

		#endregion
	}
}
