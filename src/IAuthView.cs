using System;

namespace BackOfficeSDK
{
	internal interface IAuthView
	{
		event Action ConnectViaFacebookButtonClickEvent;
		event Action ConnectViaAppleButtonClickEvent;

		/// <summary>
		/// The whole social block and the Apple button are switched separately.
		/// </summary>
		void UpdateVisibility(bool value);
		void UpdateAppleButtonVisibility(bool value);
		void StartFacebookAuthLoading();
		void FinishFacebookAuthLoading();
		void StartAppleAuthLoading();
		void FinishAppleAuthLoading();
	}
}
