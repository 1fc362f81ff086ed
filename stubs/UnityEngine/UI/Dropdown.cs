// Stand-in for Unity's UnityEngine.UI.Dropdown (engine stand-in; options, value and its event, no popup list).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public OptionData()
			{
			}

			public string text { get; set; }
		}

		public class DropdownEvent : UnityEvent<int>
		{
		}

		private List<OptionData> m_Options = new List<OptionData>();
		private int m_Value;
		private DropdownEvent m_OnValueChanged = new DropdownEvent();

		public Text captionText { get; set; }

		public List<OptionData> options
		{
			get { return m_Options; }
			set
			{
				m_Options = value;
				RefreshShownValue();
			}
		}

		/// <summary>Setting a different value clamps it to the options and raises onValueChanged; with no options it is ignored.</summary>
		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || m_Options == null || m_Options.Count == 0)
				{
					return;
				}
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				RefreshShownValue();
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		public DropdownEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		/// <summary>Shows the selected option's text in captionText, when there is one.</summary>
		public void RefreshShownValue()
		{
			if (captionText == null)
			{
				return;
			}
			bool has = m_Options != null && m_Value >= 0 && m_Value < m_Options.Count && m_Options[m_Value] != null;
			captionText.text = has ? m_Options[m_Value].text : "";
		}
	}
}
