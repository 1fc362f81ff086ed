// Stand-in for Unity's UnityEngine.UI.Graphic, Text, Image and RawImage (engine stand-in; UI state kept, nothing drawn).
namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
	}

	public class Text : Graphic
	{
		private string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public int fontSize { get; set; } = 14;
	}

	public class Image : Graphic
	{
		private float m_FillAmount = 1f;

		public Sprite sprite { get; set; }

		/// <summary>Fraction shown, clamped to 0..1.</summary>
		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}
}
