/*
 * Shows or hides an element by setting the Animator bool Visible; the Animator's transitions do
 * the actual animation.
 */
using UnityEngine;

namespace BackOfficeSDK
{
	internal class AnimatedElement : MonoBehaviour
	{
		private const string ANIMATION_PARAMETER_NAME_VISIBLE = "Visible";

		[SerializeField] private Animator _animator;

		public void Show()
		{
			_animator.SetBool(ANIMATION_PARAMETER_NAME_VISIBLE, true);
		}

		public void Hide()
		{
			_animator.SetBool(ANIMATION_PARAMETER_NAME_VISIBLE, false);
		}
	}
}
