// Replacement for the HSBColor helper (outside code, not served by a registry): hue, saturation and brightness
// to an RGB Color. The hue wraps into 0..1, since callers pass values below 0 and above 1.
using UnityEngine;

public static class HSBColor
{
	public static Color ConvertToColor(float h, float s, float b)
	{
		h = h - Mathf.Floor(h);
		s = Mathf.Clamp01(s);
		b = Mathf.Clamp01(b);
		float sector = h * 6f;
		int i = Mathf.FloorToInt(sector) % 6;
		float f = sector - Mathf.Floor(sector);
		float p = b * (1f - s);
		float q = b * (1f - s * f);
		float t = b * (1f - s * (1f - f));
		switch (i)
		{
			case 0: return new Color(b, t, p, 1f);
			case 1: return new Color(q, b, p, 1f);
			case 2: return new Color(p, b, t, 1f);
			case 3: return new Color(p, q, b, 1f);
			case 4: return new Color(t, p, b, 1f);
			default: return new Color(b, p, q, 1f);
		}
	}

	// With brighten, each channel is lifted a sixth of the way toward the brightness, so that dark hues
	// (blue, violet) read as bright as the others.
	public static Color ConvertToColorBrighten(float h, float s, float b, bool brighten)
	{
		Color c = ConvertToColor(h, s, b);
		if (!brighten) return c;
		float v = Mathf.Clamp01(b);
		return new Color(c.r + (v - c.r) / 6f, c.g + (v - c.g) / 6f, c.b + (v - c.b) / 6f, 1f);
	}
}
