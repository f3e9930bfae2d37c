// Stand-in for the engine's built-in components and assets: renderers and sprites (no drawing:
// art is a blank placeholder), the orthographic Camera, Animator (parameters and the current
// state, no clips; the host may give it a timed transition), AudioSource (no sound), colliders
// and Physics2D's point test.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		[NonSerialized] Material materialValue;

		// Each renderer gets its own material on first use, as in the engine.
		public Material material
		{
			get { return materialValue ?? (materialValue = new Material()); }
			set { materialValue = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
		public Sprite sprite;
	}

	public enum TextureFormat { RGB24 = 3 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		byte[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGB24, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 3];
		}

		// Nothing is drawn here, so what is read from the screen is blank.
		public void ReadPixels(Rect source, int destX, int destY) { }

		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int row = 0; row < height; row++)
			{
				raw.WriteByte(0);
				raw.Write(pixels, row * width * 3, width * 3);
			}
			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);

			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new byte[13];
			WriteInt(header, 0, width);
			WriteInt(header, 4, height);
			header[8] = 8;
			header[9] = 2;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", packed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// The size of a PNG image; other images (and what no decoder is here for) are blank.
		internal static Texture2D FromImageBytes(byte[] data)
		{
			if (data.Length >= 24 && data[0] == 137 && data[1] == 80 && data[2] == 78 && data[3] == 71)
				return new Texture2D(ReadInt(data, 16), ReadInt(data, 20));
			return new Texture2D(8, 8);
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			var chunk = new byte[data.Length + 12];
			WriteInt(chunk, 0, data.Length);
			for (int i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
			Buffer.BlockCopy(data, 0, chunk, 8, data.Length);
			WriteInt(chunk, 8 + data.Length, (int)Crc32(chunk, 4, data.Length + 4));
			s.Write(chunk, 0, chunk.Length);
		}

		static uint Crc32(byte[] data, int offset, int count)
		{
			uint crc = 0xFFFFFFFF;
			for (int i = offset; i < offset + count; i++)
			{
				crc ^= data[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			return ~crc;
		}

		static void WriteInt(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static int ReadInt(byte[] b, int at) { return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3]; }
	}

	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite();
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; private set; }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.LiveComponents<Camera>())
					if (c.tag == "MainCamera") return c;
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			float unitsPerPixel = 2f * orthographicSize / Screen.height;
			Vector3 offset = new Vector3((screen.x - Screen.width / 2f) * unitsPerPixel, (screen.y - Screen.height / 2f) * unitsPerPixel, screen.z);
			return transform.position + transform.rotation * offset;
		}

		public Ray ScreenPointToRay(Vector3 screen)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0));
			return new Ray(near, transform.rotation * new Vector3(0, 0, 1));
		}
	}

	public struct AnimatorStateInfo
	{
		internal int hash;

		public int nameHash { get { return hash; } }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		string state = string.Empty;
		// The host's stand-in for a controller's transition: a bool parameter set true leads to a
		// state once its clip's seconds have passed.
		string transitionParameter, transitionState;
		float transitionSeconds, transitionAt = -1;

		public static int StringToHash(string name)
		{
			unchecked
			{
				int hash = (int)2166136261;
				foreach (char c in name) hash = (hash ^ c) * 16777619;
				return hash;
			}
		}

		public void SetBool(string name, bool value)
		{
			parameters[name] = value;
			if (value && name == transitionParameter) transitionAt = Time.time + transitionSeconds;
		}

		public bool GetBool(string name)
		{
			object value;
			return parameters.TryGetValue(name, out value) && value is bool && (bool)value;
		}

		public void SetInteger(string name, int value) { parameters[name] = value; }

		public void SetTrigger(string name) { parameters[name] = true; }

		public void Play(string stateName) { state = stateName; }

		public void CrossFade(string stateName, float transitionDuration) { state = stateName; }

		public void Rebind()
		{
			parameters.Clear();
			state = string.Empty;
			transitionAt = -1;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (transitionAt >= 0 && Time.time >= transitionAt)
			{
				state = transitionState;
				transitionAt = -1;
			}
			return new AnimatorStateInfo { hash = StringToHash(state) };
		}

		#region Host hooks

		/// <summary>Once the bool parameter is set true, the current state becomes toState after the seconds.</summary>
		public void SetTransition(string parameter, string toState, float seconds)
		{
			transitionParameter = parameter;
			transitionState = toState;
			transitionSeconds = seconds;
		}

		#endregion
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
	}

	public class Collider : Behaviour { }

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		public Vector2 offset;

		internal bool Contains(Vector2 point)
		{
			Vector3 scale = transform.lossyScale;
			Vector3 center = transform.TransformPoint(offset);
			float halfWidth = Math.Abs(size.x * scale.x) / 2f, halfHeight = Math.Abs(size.y * scale.y) / 2f;
			return Math.Abs(point.x - center.x) <= halfWidth && Math.Abs(point.y - center.y) <= halfHeight;
		}
	}

	public static class Physics2D
	{
		// The game casts with a zero direction only: a test of the point against active colliders.
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
		{
			var hits = new List<RaycastHit2D>();
			foreach (BoxCollider2D box in Engine.LiveComponents<BoxCollider2D>())
				if (box.Contains(origin)) hits.Add(new RaycastHit2D { hit = box });
			return hits.ToArray();
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			RaycastHit2D[] hits = RaycastAll(origin, direction);
			return hits.Length > 0 ? hits[0] : new RaycastHit2D();
		}
	}
}
