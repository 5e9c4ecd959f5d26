// Stand-in for the engine's textures and drawing: Texture2D and RenderTexture hold real pixels (row 0
// at the bottom), PNG goes through BigGustave, Graphics.Blit makes a scaled copy, temporary render
// textures come from a pool. Renderers, cameras, particles and colliders hold state only: nothing is
// drawn.
using System;
using System.Collections.Generic;
using System.IO;
using BigGustave;

namespace UnityEngine
{
	public class Texture : Object
	{
		[NonSerialized] internal Color[] _pixels;

		public int width { get; protected set; }
		public int height { get; protected set; }

		internal void Resize(int w, int h)
		{
			width = w;
			height = h;
			_pixels = new Color[w * h];
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			Resize(width, height);
		}

		public Color[] GetPixels()
		{
			return (Color[])_pixels.Clone();
		}

		public Color GetPixel(int x, int y)
		{
			return _pixels[y * width + x];
		}

		public void SetPixels(Color[] colors)
		{
			Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length));
		}

		public void Apply()
		{
		}

		/// <summary>Copies the rectangle of RenderTexture.active into this texture at (destX, destY).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture from = RenderTexture.active;
			if (from == null)
			{
				return;
			}
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
					if (sx < from.width && sy < from.height && dx < width && dy < height)
					{
						_pixels[dy * width + dx] = from._pixels[sy * from.width + sx];
					}
				}
			}
		}

		public bool LoadImage(byte[] data)
		{
			Png png;
			try
			{
				png = Png.Open(data, (IChunkVisitor)null);
			}
			catch (Exception)
			{
				return false;
			}
			Resize(png.Width, png.Height);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					Pixel p = png.GetPixel(x, height - 1 - y);
					_pixels[y * width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
				}
			}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			PngBuilder builder = PngBuilder.Create(width, height, true);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					Color c = _pixels[y * width + x];
					builder.SetPixel(new Pixel(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a), false), x, height - 1 - y);
				}
			}
			using (var stream = new MemoryStream())
			{
				builder.Save(stream);
				return stream.ToArray();
			}
		}

		static byte ToByte(float v)
		{
			return (byte)Math.Round(Mathf.Clamp01(v) * 255f);
		}
	}

	public enum RenderTextureFormat
	{
		Default
	}

	public enum RenderTextureReadWrite
	{
		Default,
		Linear
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			Resize(width, height);
		}

		static readonly List<RenderTexture> _released = new List<RenderTexture>();

		/// <summary>Temporary textures handed out and not yet released.</summary>
		internal static int TemporaryInUse { get; private set; }

		/// <summary>Hands back a released texture of the same size, else a new one.</summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
		{
			TemporaryInUse++;
			RenderTexture pooled = _released.Find(t => t.width == width && t.height == height);
			if (pooled == null)
			{
				return new RenderTexture(width, height, depthBuffer);
			}
			_released.Remove(pooled);
			return pooled;
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			TemporaryInUse--;
			_released.Add(temp);
		}
	}

	public static class Graphics
	{
		/// <summary>Scales source onto dest, each dest pixel taking the source pixel under its centre.</summary>
		public static void Blit(Texture source, RenderTexture dest)
		{
			for (int y = 0; y < dest.height; y++)
			{
				for (int x = 0; x < dest.width; x++)
				{
					int sx = (int)((x + 0.5f) * source.width / dest.width);
					int sy = (int)((y + 0.5f) * source.height / dest.height);
					dest._pixels[y * dest.width + x] = source._pixels[sy * source.width + sx];
				}
			}
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, name = texture.name };
		}
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		public int sortingOrder;
		[NonSerialized] Material _material;

		/// <summary>Each renderer has a material of its own, made on first use.</summary>
		public Material material
		{
			get { return _material ?? (_material = new Material()); }
			set { _material = value; }
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class Camera : Behaviour
	{
		/// <summary>The first active camera of the scene.</summary>
		public static Camera main
		{
			get { return FindObjectOfType<Camera>(); }
		}
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}

	public class ParticleSystem : Component
	{
		[NonSerialized] bool _playing;

		public bool isPlaying
		{
			get { return _playing; }
		}

		public void Play()
		{
			_playing = true;
			EngineLoop.Print("[particle] " + name);
		}

		public void Stop()
		{
			_playing = false;
		}
	}

	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
	}
}
