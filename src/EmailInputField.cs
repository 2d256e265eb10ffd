using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
	internal class EmailInputField : MonoBehaviour
	{
		/// <summary>
		/// One @ with text before it and a dotted domain after it, no spaces.
		/// </summary>
		private static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

		public event Action ValueChangedEvent;

		[SerializeField] private InputField _inputField;

		private void Awake()
		{
			_inputField.onValueChanged.AddListener(OnValueChanged);
		}

		public void SetText(string text)
		{
			_inputField.text = text;
		}

		public string GetText()
		{
			return _inputField.text;
		}

		public bool IsTextValid()
		{
			return EmailRegex.IsMatch(_inputField.text);
		}

		public void SetInteractable(bool value)
		{
			_inputField.interactable = value;
		}

		private void OnValueChanged(string value)
		{
			ValueChangedEvent?.Invoke();
		}
	}
}
