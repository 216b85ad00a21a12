// Stand-in for UnityEngine's text types: TextGenerator (sizes estimated from the font size; no glyphs), TextGenerationSettings and the text enums.
using System;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
	public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }

	public partial struct TextGenerationSettings
	{
		public int fontSize;
		public float lineSpacing;
		public bool richText;
		public HorizontalWrapMode horizontalOverflow;
		public Vector2 generationExtents;
	}

	// Without glyph data, a character is taken as half the font size wide and a line as the font
	// size times the line spacing high; words wrap at the extents' width when wrapping is on.
	public sealed partial class TextGenerator
	{
		public TextGenerator() { }
		public TextGenerator(int initialCapacity) { }

		static string Plain(string text, bool richText)
		{
			if (!richText || text.IndexOf('<') < 0) return text;
			return System.Text.RegularExpressions.Regex.Replace(text, "<[^<>]+>", "");
		}

		static int CountLines(string text, TextGenerationSettings settings)
		{
			float charWidth = settings.fontSize * 0.5f;
			float width = settings.generationExtents.x;
			bool wrap = settings.horizontalOverflow == HorizontalWrapMode.Wrap && width > 0f && charWidth > 0f;
			int perLine = wrap ? Math.Max(1, (int)(width / charWidth)) : int.MaxValue;
			int lines = 0;
			foreach (string paragraph in Plain(text, settings.richText).Split('\n'))
			{
				int used = 0;
				lines++;
				foreach (string word in paragraph.Split(' '))
				{
					int need = used == 0 ? word.Length : used + 1 + word.Length;
					if (need <= perLine) { used = need; continue; }
					if (used > 0) lines++;
					used = word.Length;
					while (used > perLine) { lines++; used -= perLine; }
				}
			}
			return lines;
		}

		public float GetPreferredHeight(string str, TextGenerationSettings settings)
		{
			if (string.IsNullOrEmpty(str)) return 0f;
			float spacing = settings.lineSpacing > 0f ? settings.lineSpacing : 1f;
			return CountLines(str, settings) * settings.fontSize * spacing;
		}
	}
}
