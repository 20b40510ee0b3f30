// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems) and TextMesh Pro
// (TMPro): images, buttons, pointer clicks and text. Nothing is drawn; button clicks are the
// host's part, which calls the handlers as a button's OnClick would.
using System;
using UnityEngine;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		[NonSerialized] CanvasRenderer renderer;

		public CanvasRenderer canvasRenderer { get { return renderer ?? (renderer = new CanvasRenderer()); } }

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			canvasRenderer.CrossFade(alpha, duration, ignoreTimeScale);
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class Button : Behaviour { }
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData { }

	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}

namespace TMPro
{
	public enum TextAlignmentOptions { TopLeft = 257, Center = 514 }

	public class TMP_FontAsset : ScriptableObject
	{
		/// <summary>The characters that the font can draw.</summary>
		public string characters = string.Empty;

		public bool HasCharacter(char character) { return characters.IndexOf(character) >= 0; }
	}

	public class TMP_Text : UnityEngine.UI.Graphic
	{
		public string text { get; set; }
		public float fontSize { get; set; } = 36f;
		public float alpha { get; set; } = 1f;
		public TMP_FontAsset font { get; set; }
		public Color32 color { get; set; }
		public TextAlignmentOptions alignment { get; set; }

		public void SetText(string sourceText) { text = sourceText; }
	}

	public class TextMeshPro : TMP_Text { }
}
