// Stands in for the HighlightingSystem plug-in (outline highlighting of objects): the Highlighter component, a holder.
using UnityEngine;

namespace HighlightingSystem
{
	public class Highlighter : MonoBehaviour
	{
	}
}
