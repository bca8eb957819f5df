/*
 * Fills a row of text meshes from positional strings and shows or hides all of them together.
 */
using UnityEngine;

namespace Loto
{
	public class InfoLineView : MonoBehaviour {
		public  TextMesh[] textMeshs;
		public static string skipFlag = "*skip";
		
		public void Set(params string[] messages) {
			for (int i=0; i<messages.Length; i++) {
				// A message equal to skipFlag keeps that mesh's current text.
				if (messages[i] == skipFlag) continue;
				textMeshs[i].text = messages[i];
			}
		}
		
		public void Visible(bool isVisible) {
			for (int i=0; i<textMeshs.Length; i++) {
				textMeshs[i].gameObject.SetActive(isVisible);
			}
		}
	}
}
