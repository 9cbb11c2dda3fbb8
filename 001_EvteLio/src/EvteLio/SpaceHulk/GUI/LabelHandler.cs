/*
 * Stacks labels downward from y 0 in Start, leaving spaceBetweenRows between rows; GetTextSize
 * returns the stack's height. Example: two labels of height 20 at scale 1 with gap 5 sit at 0 and
 * -25, total 45.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
	public class LabelHandler : MonoBehaviour {

		[SerializeField]
		private UILabel[] labels;

		[SerializeField]
		private float spaceBetweenRows = 5f;

		void Start() 
		{
			float localPosY = 0;
			for (int i = 0; i < labels.Length; i++)
			{
				Vector3 pos = Vector3.zero;
				pos.y = localPosY;
				labels[i].transform.localPosition = pos;

				localPosY -= (labels[i].height * labels[i].transform.localScale.y + spaceBetweenRows);
			}
		}

		public float GetTextSize()
		{
			float result = 0;
			for (int i = 0; i < labels.Length; i++)
			{
				// The gap is added only between rows, not before the first.
				result += (labels[i].height * labels[i].transform.localScale.y + (i > 0 ? spaceBetweenRows : 0));
			}

			return result;
		}

	}

}
