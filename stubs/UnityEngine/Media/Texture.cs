// Part of a stand-in for Unity's engine API: textures, sprites and materials.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	/// <summary>
	/// Pixels kept as RGBA bytes, top row first; decoded and encoded with StbImageSharp/StbImageWriteSharp.
	/// </summary>
	public class Texture2D : Texture
	{
		private byte[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.format = textureFormat;
			this.Resize(width, height);
		}

		public TextureFormat format { get; private set; }

		private void Resize(int w, int h)
		{
			this.width = w;
			this.height = h;
			this.pixels = new byte[w * h * 4];
		}

		/// <summary>
		/// Takes the size of the decoded PNG or JPEG; false (texture unchanged) on bytes that are not an image.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0)
				return false;
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			if (image == null || image.Data == null)
				return false;
			this.width = image.Width;
			this.height = image.Height;
			this.pixels = image.Data;
			return true;
		}

		public byte[] EncodeToPNG()
		{
			MemoryStream ms = new MemoryStream();
			new ImageWriter().WritePng(this.pixels, this.width, this.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
			return ms.ToArray();
		}

		public byte[] EncodeToJPG(int quality = 75)
		{
			MemoryStream ms = new MemoryStream();
			new ImageWriter().WriteJpg(this.pixels, this.width, this.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
			return ms.ToArray();
		}

		/// <summary>
		/// Reads the screen into the texture at (destX, destY); nothing is rendered, so the screen is opaque black.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					int px = destX + x, py = destY + y;
					if (px < 0 || py < 0 || px >= this.width || py >= this.height)
						continue;
					int i = ((this.height - 1 - py) * this.width + px) * 4;
					this.pixels[i] = this.pixels[i + 1] = this.pixels[i + 2] = 0;
					this.pixels[i + 3] = 255;
				}
			}
		}

		public void Apply()
		{
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot };
		}
	}

	public class Material : Object
	{
	}
}
