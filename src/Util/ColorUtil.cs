// Named colours and colour helpers. Packed colours are 0xAARRGGBB.
using System.Collections.Generic;
using UnityEngine;

namespace Util {
  public static class ColorUtil {
    public static readonly Color CLEAR = new Color(0f, 0f, 0f, 0f);
    public static readonly Color BLACK = new Color(0f, 0f, 0f);
    public static readonly Color WHITE = new Color(1f, 1f, 1f);
    public static readonly Color RED = new Color(1f, 0f, 0f);
    public static readonly Color GREEN = new Color(0f, 1f, 0f);
    public static readonly Color BLUE = new Color(0f, 0f, 1f);
    public static readonly Color YELLOW = new Color(1f, 1f, 0f);
    public static readonly Color CYAN = new Color(0f, 1f, 1f);
    public static readonly Color MAGENTA = new Color(1f, 0f, 1f);
    public static readonly Color ORANGE = new Color(1f, 0.5f, 0f);
    public static readonly Color TEAL = new Color(0f, 0.5f, 0.5f);
    public static readonly Color LIGHT_BLUE = new Color(0.3f, 0.65f, 1f);
    public static readonly Color LIGHT_GREEN = new Color(0.5f, 1f, 0.5f);
    public static readonly Color BRONZE = new Color(0.8f, 0.5f, 0.2f);
    public static readonly Color SILVER = new Color(0.75f, 0.75f, 0.75f);
    public static readonly Color VERY_LIGHT_GREY = new Color(0.875f, 0.875f, 0.875f);
    public static readonly Color LIGHT_GREY = new Color(0.7f, 0.7f, 0.7f);
    public static readonly Color GREY = new Color(0.5f, 0.5f, 0.5f);
    public static readonly Color DARK_GREY = new Color(0.25f, 0.25f, 0.25f);
    public static readonly Color VERY_DARK_GREY = new Color(0.125f, 0.125f, 0.125f);

    private static readonly Dictionary<uint, Texture2D> ColorTextures = new Dictionary<uint, Texture2D>();

    public static Color CreateColor(uint argb) {
      return new Color32((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24));
    }

    /// <summary>
    /// The colour with its alpha replaced.
    /// </summary>
    public static Color CreateColor(this Color color, float alpha) {
      return new Color(color.r, color.g, color.b, alpha);
    }

    /// <summary>
    /// RGB scaled by alpha, for premultiplied blending.
    /// </summary>
    public static Color CreatePreMultipliedColor(Color color, float alpha) {
      return new Color(color.r * alpha, color.g * alpha, color.b * alpha, alpha);
    }

    /// <summary>
    /// Moves RGB towards black by amount (0 keeps the colour, 1 gives black); alpha is kept.
    /// </summary>
    public static Color DarkenedCopy(this Color color, float amount) {
      return new Color(color.r * (1f - amount), color.g * (1f - amount), color.b * (1f - amount), color.a);
    }

    /// <summary>
    /// Moves RGB towards white by amount (0 keeps the colour, 1 gives white); alpha is kept.
    /// </summary>
    public static Color LightenedCopy(this Color color, float amount = 0.5f) {
      return new Color(color.r + (1f - color.r) * amount, color.g + (1f - color.g) * amount,
                       color.b + (1f - color.b) * amount, color.a);
    }

    public static Color LerpColor(Color from, Color to, float ratio) {
      return new Color(from.r + (to.r - from.r) * ratio, from.g + (to.g - from.g) * ratio,
                       from.b + (to.b - from.b) * ratio, from.a + (to.a - from.a) * ratio);
    }

    /// <summary>
    /// Channels are clamped to 0..1 and rounded to bytes.
    /// </summary>
    public static uint ToARGB(Color color) {
      Color32 c = color;
      return (uint)c.a << 24 | (uint)c.r << 16 | (uint)c.g << 8 | c.b;
    }

    /// <summary>
    /// Reads the decimal text of a packed colour, as written from ToARGB.
    /// </summary>
    public static Color Parse(string text) {
      return CreateColor(uint.Parse(text));
    }

    /// <summary>
    /// A shared 1x1 texture of the colour, made on first request.
    /// </summary>
    public static Texture2D GetColorTexture(Color color) {
      uint argb = ToARGB(color);
      Texture2D texture;
      if (!ColorTextures.TryGetValue(argb, out texture)) {
        texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        texture.SetPixels32(new Color32[] { color });
        texture.Apply();
        ColorTextures[argb] = texture;
      }
      return texture;
    }
  }
}
