// Stand-in for the TextMeshPro text plug-in: a text component with its colour. Nothing is drawn.
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : MonoBehaviour
	{
		public string text = string.Empty;
		public Color color = Color.white;
	}
}
