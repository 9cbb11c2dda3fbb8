using UnityEngine;
using System.Collections.Generic;

namespace EvteLio.SpaceHulk.GUI
{
	/// <summary>
	/// Class arranges objects vertically, one below the other, with a fixed spacing
	/// </summary>
	public class ObjectListSorter : MonoBehaviour
	{
		#region Private members
		[SerializeField]
		private List<GameObject> objects;

		/// <summary>
		/// Gets or sets the leading.
		/// </summary>
		/// <value>
		/// The leading.
		/// </value>
		[SerializeField]
		private float leading = 5f;

		/// <summary>
		/// Gets or sets the size of the object.
		/// </summary>
		/// <value>
		/// The size of the object.
		/// </value>
		[SerializeField]
		private float objectSize = 50f;

		#endregion


		#region MonoBehaviour implementation
		/// <summary>
		/// Awakens this instance.
		/// </summary>
		private void Awake()
		{
			this.Arrange();
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Arranges this instance.
		/// </summary>
		private void Arrange()
		{
			float offset = 0f;
			for (int i = 0; i < objects.Count; i++)
			{
				// Only y changes; x and z keep their scene values.
				objects[i].transform.localPosition = new Vector3(objects[i].transform.localPosition.x, offset, objects[i].transform.localPosition.z);
				// Each step moves down by leading plus objectSize: with 5 and 50 the y values are
				// 0, -55, -110.
				offset -= (leading + objectSize);
			}
		}
		#endregion
	}
}
