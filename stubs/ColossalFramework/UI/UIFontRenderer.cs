// Stand-in for the UI toolkit's UIFontRenderer: lays text out in (wrapped) lines and writes one quad per glyph (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ColossalFramework.UI
{
	public abstract class UIFontRenderer : IDisposable
	{
		// A laid-out piece of text: a word or a <sprite name> icon, at x on a line.
		private struct Item
		{
			public int line;

			public float x;

			public float width;

			public string word;

			public string sprite;
		}

		protected UIFontRenderer(UIFont font)
		{
			this.font = font;
		}

		public UIFont font { get; private set; }

		public Color32 defaultColor { get; set; } = new Color32(255, 255, 255, 255);

		public float textScale { get; set; } = 1f;

		public float pixelRatio { get; set; } = 1f;

		public bool processMarkup { get; set; }

		public bool multiLine { get; set; }

		public bool wordWrap { get; set; }

		public UIHorizontalAlignment textAlign { get; set; }

		public Vector2 maxSize { get; set; }

		public bool shadow { get; set; }

		public Color32 shadowColor { get; set; }

		public Vector2 shadowOffset { get; set; }

		public Vector3 vectorOffset { get; set; }

		private float lineHeight
		{
			get { return font.size * textScale * pixelRatio; }
		}

		// Width of the widest line and height of all lines.
		public Vector2 MeasureString(string text)
		{
			List<float> lineWidths;
			Layout(text, out lineWidths);
			return new Vector2(Max(lineWidths), lineWidths.Count * lineHeight);
		}

		// Glyph quads go to the destination, top-left at vectorOffset, each line aligned within maxSize.x.
		public void Render(string text, UIRenderData destination)
		{
			List<float> lineWidths;
			List<Item> items = Layout(text, out lineWidths);
			float blockWidth = maxSize.x > 0f ? maxSize.x : Max(lineWidths);
			float height = lineHeight;
			// Every glyph here is a box half the line height wide, mapped to the whole texture (uv
			// 0 to 1), whatever the character; the toolkit's renderer sizes and maps each glyph
			// from the font's character data.
			float charWidth = height * 0.5f;
			foreach (Item item in items)
			{
				float free = blockWidth - lineWidths[item.line];
				float left = textAlign == UIHorizontalAlignment.Center ? free * 0.5f : (textAlign == UIHorizontalAlignment.Right ? free : 0f);
				Vector3 topLeft = vectorOffset + new Vector3(left + item.x, -item.line * height, 0f);
				if (item.sprite != null)
				{
					RenderSprite(item.sprite, topLeft, height);
					continue;
				}
				for (int i = 0; i < item.word.Length; i++)
				{
					Vector3 glyph = topLeft + new Vector3(i * charWidth, 0f, 0f);
					if (shadow)
					{
						AddQuad(destination, glyph + new Vector3(shadowOffset.x, -shadowOffset.y, 0f), charWidth, height, shadowColor, new Rect(0f, 0f, 1f, 1f));
					}
					AddQuad(destination, glyph, charWidth, height, defaultColor, new Rect(0f, 0f, 1f, 1f));
				}
			}
		}

		protected virtual void RenderSprite(string spriteName, Vector3 topLeft, float spriteSize)
		{
		}

		public virtual void Dispose()
		{
		}

		// Two triangles over the rectangle that hangs down from topLeft.
		protected static void AddQuad(UIRenderData data, Vector3 topLeft, float quadWidth, float quadHeight, Color32 color, Rect uv)
		{
			int first = data.vertices.Count;
			data.vertices.Add(topLeft + new Vector3(0f, -quadHeight, 0f));
			data.vertices.Add(topLeft);
			data.vertices.Add(topLeft + new Vector3(quadWidth, 0f, 0f));
			data.vertices.Add(topLeft + new Vector3(quadWidth, -quadHeight, 0f));
			for (int i = 0; i < 4; i++)
			{
				data.colors.Add(color);
			}
			data.uvs.Add(new Vector2(uv.xMin, uv.yMin));
			data.uvs.Add(new Vector2(uv.xMin, uv.yMax));
			data.uvs.Add(new Vector2(uv.xMax, uv.yMax));
			data.uvs.Add(new Vector2(uv.xMax, uv.yMin));
			data.triangles.Add(first);
			data.triangles.Add(first + 1);
			data.triangles.Add(first + 3);
			data.triangles.Add(first + 3);
			data.triangles.Add(first + 1);
			data.triangles.Add(first + 2);
		}

		// Splits the text into words, spaces, line breaks and (with markup) sprites and tags, wrapping words past maxSize.x.
		private List<Item> Layout(string text, out List<float> lineWidths)
		{
			List<Item> items = new List<Item>();
			lineWidths = new List<float> { 0f };
			float charWidth = lineHeight * 0.5f;
			float limit = wordWrap && maxSize.x > 0f ? maxSize.x : float.MaxValue;
			float x = 0f;
			int i = 0;
			text = text ?? string.Empty;
			while (i < text.Length)
			{
				char ch = text[i];
				if (ch == '\n' && multiLine)
				{
					lineWidths.Add(0f);
					x = 0f;
					i++;
					continue;
				}
				if (char.IsWhiteSpace(ch))
				{
					x = x > 0f ? x + charWidth : x;
					i++;
					continue;
				}
				Item item = new Item();
				int close = processMarkup && ch == '<' ? text.IndexOf('>', i) : -1;
				if (close > i)
				{
					string tag = text.Substring(i + 1, close - i - 1).Trim();
					i = close + 1;
					// Any tag other than a sprite is skipped and changes nothing, so colour tags
					// have no effect here, unlike in the toolkit's markup.
					if (!tag.StartsWith("sprite "))
					{
						continue;
					}
					item.sprite = tag.Substring(7).Trim();
					item.width = lineHeight;
				}
				else
				{
					int end = i + 1;
					while (end < text.Length && !char.IsWhiteSpace(text[end]) && !(processMarkup && text[end] == '<'))
					{
						end++;
					}
					item.word = text.Substring(i, end - i);
					item.width = item.word.Length * charWidth;
					i = end;
				}
				if (x > 0f && x + item.width > limit)
				{
					lineWidths.Add(0f);
					x = 0f;
				}
				item.line = lineWidths.Count - 1;
				item.x = x;
				items.Add(item);
				x += item.width;
				lineWidths[item.line] = x;
			}
			return items;
		}

		private static float Max(List<float> values)
		{
			float max = 0f;
			foreach (float value in values)
			{
				max = Mathf.Max(max, value);
			}
			return max;
		}
	}
}
