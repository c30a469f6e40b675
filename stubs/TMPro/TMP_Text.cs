// Stand-in for TextMeshPro's text component: the text it holds and how many of its characters show.
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : Graphic
	{
		public string text;
		public int maxVisibleCharacters = 99999;

		public void SetText(string sourceText) => text = sourceText;
	}
}
