// Telling a downloaded texture from the engine's stand-in for bytes that were not an image.
using UnityEngine;

namespace UnityExtensions
{
	public static class TextureExtensions
	{
		/// <summary>
		/// Bytes that are not a PNG or JPEG leave the engine's 8x8 error texture, so an 8x8 texture
		/// (or none) counts as bogus.
		/// </summary>
		public static bool isBogus(this Texture2D texture)
		{
			return texture == null || (texture.width == 8 && texture.height == 8);
		}
	}
}
