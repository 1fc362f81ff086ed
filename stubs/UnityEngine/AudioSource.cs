// Stand-in for Unity's UnityEngine.AudioSource (engine stand-in; a speaker that makes no sound but keeps its play position in game time).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private bool m_Playing;
		private bool m_Paused;
		// Play position at m_StartTime (game time) while playing, or the held position otherwise.
		private float m_Offset;
		private float m_StartTime;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }

		public bool isPlaying
		{
			get
			{
				Advance();
				return m_Playing;
			}
		}

		/// <summary>Play position in seconds, advancing with game time while playing.</summary>
		public float time
		{
			get
			{
				Advance();
				return m_Playing ? Position(Time.time) : m_Offset;
			}
			set
			{
				float length = clip != null ? clip.length : 0f;
				m_Offset = Mathf.Clamp(value, 0f, length);
				m_StartTime = Time.time;
			}
		}

		public void Play()
		{
			if (clip == null)
			{
				return;
			}
			if (m_Playing && !m_Paused)
			{
				m_Offset = 0f;
			}
			m_Playing = true;
			m_Paused = false;
			m_StartTime = Time.time;
		}

		public void Pause()
		{
			if (!m_Playing)
			{
				return;
			}
			Advance();
			if (m_Playing)
			{
				m_Offset = Position(Time.time);
				m_Playing = false;
				m_Paused = true;
			}
		}

		public void UnPause()
		{
			if (!m_Paused)
			{
				return;
			}
			m_Paused = false;
			m_Playing = true;
			m_StartTime = Time.time;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_Offset = 0f;
		}

		private float Position(float now)
		{
			float length = clip != null ? clip.length : 0f;
			float p = m_Offset + (now - m_StartTime);
			if (loop && length > 0f)
			{
				p = Mathf.Repeat(p, length);
			}
			return p;
		}

		// A clip that has played to its end (without loop) stops, back at position 0.
		private void Advance()
		{
			if (!m_Playing || loop)
			{
				return;
			}
			float length = clip != null ? clip.length : 0f;
			if (m_Offset + (Time.time - m_StartTime) >= length)
			{
				Stop();
			}
		}
	}
}
