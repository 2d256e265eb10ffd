/*
 * Shows and hides a loading indicator by passing each call to its serialized animated element.
 */
using UnityEngine;

namespace BackOfficeSDK
{
	internal class LoaderView : MonoBehaviour
	{
		[SerializeField] private AnimatedElement _animatedElement;

		public void ShowLoader()
		{
			_animatedElement.Show();
		}

		public void HideLoader()
		{
			_animatedElement.Hide();
		}
	}
}
