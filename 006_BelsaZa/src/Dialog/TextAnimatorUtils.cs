using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Dialog
{
	/// <summary>
	/// Writes a text into a label a few characters at a time. Rich-text tags ("balises") are
	/// written whole and count for no time. CompleteFill shows the whole text at once.
	/// </summary>
	public class TextAnimatorUtils
	{
		private const float CharactersPerSecond = 40f;

		private Text mLabel;
		private string mText;
		private int mRun;

		public bool IsPlaying { get; private set; }

		public IEnumerator AnimWriteText(Text label, string text)
		{
			// A newer call takes over; the older loop stops writing.
			int run = ++mRun;
			mLabel = label;
			mText = text ?? string.Empty;
			IsPlaying = true;
			label.text = string.Empty;

			float elapsed = 0f;
			int written = 0;
			while (IsPlaying && run == mRun)
			{
				elapsed += Time.deltaTime;
				int visible = Mathf.FloorToInt(elapsed * CharactersPerSecond);
				while (written < mText.Length && (visible > 0 || mText[written] == '<'))
				{
					if (mText[written] == '<')
					{
						int close = mText.IndexOf('>', written);
						if (close >= 0)
						{
							written = close + 1;
							continue;
						}
					}
					written++;
					visible--;
				}
				elapsed -= Mathf.FloorToInt(elapsed * CharactersPerSecond) / CharactersPerSecond;

				label.text = mText.Substring(0, written);
				if (written >= mText.Length)
				{
					IsPlaying = false;
				}
				else
				{
					yield return null;
				}
			}
		}

		public void CompleteFill()
		{
			if (!IsPlaying)
			{
				return;
			}

			IsPlaying = false;
			mLabel.text = mText;
		}

		/// <summary>
		/// The number of characters shown, rich-text tags left out.
		/// </summary>
		public static int GetCharacterLengthWithtoutBalise(string text)
		{
			int length = 0;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '<')
				{
					int close = text.IndexOf('>', i);
					if (close >= 0)
					{
						i = close;
						continue;
					}
				}
				length++;
			}
			return length;
		}
	}
}
