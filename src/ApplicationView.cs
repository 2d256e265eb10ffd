/*
 * Displays one user application: its title, a registered logo, one skin chosen by application
 * type, and its icon. Button clicks become events. The open and install events carry the id of the
 * data last passed to SetAppData, because the listeners read _data.id at click time, so that call
 * must come first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
	internal class ApplicationView : MonoBehaviour
	{
		public event Action SettingsButtonClickEvent;
		public event Action SignOutButtonClickEvent;
		public event Action<Int16> OpenAppButtonClickEvent;
		public event Action<Int16> InstallButtonClickEvent;
		
		[SerializeField] private Button _settingsButton;
		[SerializeField] private Button _signOutButton;
		[SerializeField] private Button _openAppButton;
		[SerializeField] private Button _installButton;
		[SerializeField] private Text _textElement;
		[SerializeField] private GameObject _dorberoIdLogo;
		[SerializeField] private GameObject[] _skins;
		[SerializeField] private ApplicationIconView _iconView;

		private UserApplicationData _data;
		
		private void Awake()
		{
			_settingsButton.onClick.AddListener(() =>
			{
				SettingsButtonClickEvent?.Invoke();
			});
			_signOutButton.onClick.AddListener(() =>
			{
				SignOutButtonClickEvent?.Invoke();
			});
			_openAppButton.onClick.AddListener(() =>
			{
				OpenAppButtonClickEvent?.Invoke(_data.id);
			});
			_installButton.onClick.AddListener(() =>
			{
				InstallButtonClickEvent?.Invoke(_data.id);
			});
		}

		public void SetAppData(UserApplicationData data, ApplicationType type)
		{
			_data = data;

			_textElement.text = _data.title;
			_dorberoIdLogo.SetActive(_data.isRegistered);

			// Only the skin whose index equals the type's numeric value stays active. For example,
			// type 1 turns on _skins[1] and the rest off, while a value outside the array turns
			// them all off.
			for (int i = 0; i < _skins.Length; i++)
			{
				_skins[i].SetActive(i == (int)type);
			}
			_iconView.SetIconUrl(data.iconUrl);
		}
	}
}
