// Stand-in for the engine's UnityEngine.UI widgets: plain state holders with their events. Nothing
// is drawn; a host "clicks" by invoking onClick or setting Toggle.isOn / InputField.text.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Text : MonoBehaviour
	{
		public string text = "";
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField]
		private bool m_IsOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
				{
					return;
				}
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField]
		private string m_Text = "";

		public OnChangeEvent onValueChanged = new OnChangeEvent();

		public string text
		{
			get { return m_Text; }
			// Unlike Unity's InputField, this setter applies no character limit, content type or
			// validation; it only maps null to "" and fires on change.
			set
			{
				value = value ?? "";
				if (m_Text == value)
				{
					return;
				}
				m_Text = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class RawImage : MonoBehaviour
	{
		public Texture texture;
	}
}
