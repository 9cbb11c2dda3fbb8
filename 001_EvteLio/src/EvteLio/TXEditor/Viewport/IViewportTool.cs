using UnityEngine;
using GarroTix.NetworkedCombatSystem;

namespace EvteLio.TXEditor.Viewport
{
	/// <summary>
	/// Only the currently selected tool receives the input callbacks, between OnSelect and
	/// OnDeselect.
	/// </summary>
	public interface IViewportTool
	{
		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update();

		/// <summary>
		/// Raises the select event.
		/// </summary>
		void OnSelect();

		/// <summary>
		/// Raises the deselect event.
		/// </summary>
		void OnDeselect();

		/// <summary>
		/// Ons the click event.
		/// </summary>
		/// <param name="mouseButton">The mouse button raising the click event.</param>
		void OnClick(int mouseButton);

		/// <summary>
		/// Ons the key event.
		/// </summary>
		/// <param name="keyCode">The key that is being pressed.</param>
		void OnKey(KeyCode keyCode);

		/// <summary>
		/// Ons the drag start event.
		/// </summary>
		/// <param name="mouseButton">The mouse button raising the drag start event.</param>
		void OnDragStart(int mouseButton);
		
		/// <summary>
		/// Ons the drag end event.
		/// </summary>
		void OnDragEnd(bool isInViewport);

		/// <summary>
		/// Ons the double click event.
		/// </summary>
		/// <param name="mouseButton">The mouse button raising the click event.</param>
		void OnDoubleClick(int mouseButton);

		/// <summary>
		/// Gets the information text.
		/// </summary>
		string InfoText { get; }
	}
}
