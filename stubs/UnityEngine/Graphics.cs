// Stand-in for the engine's animation and texture types. There is no art: an Animation has no
// clips (playing a missing clip plays nothing), an Animator only keeps its bool parameters, and a
// Texture2D keeps the bytes it was given (size read from a PNG header when there is one).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
	}

	public class Animation : Behaviour
	{
		public bool isPlaying
		{
			get { return false; }
		}

		public void Play(string animation)
		{
		}

		public void PlayQueued(string animation)
		{
		}

		public void Stop()
		{
		}

		public bool IsPlaying(string name)
		{
			return false;
		}

		public AnimationClip GetClip(string name)
		{
			return null;
		}
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value)
		{
			m_Bools[name] = value;
		}

		public bool GetBool(string name)
		{
			return m_Bools.TryGetValue(name, out var value) && value;
		}
	}

	public class Texture : Object
	{
		public int width { get; internal set; }

		public int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		internal byte[] m_Data;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return false;
			}
			m_Data = data;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			}
			return true;
		}
	}
}
