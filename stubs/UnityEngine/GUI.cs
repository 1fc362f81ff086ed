// Stand-in for Unity's UnityEngine.GUI (no immediate-mode GUI is drawn: a button records its label and is never clicked).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		internal static readonly List<string> s_Buttons = new List<string>();

		public static bool Button(Rect position, string text)
		{
			s_Buttons.Add(text);
			return false;
		}
	}
}
