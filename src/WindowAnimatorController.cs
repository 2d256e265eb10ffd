/*
 * Plays open and close clips on a legacy Animation component and invokes a callback once the clip
 * ends. Each play first waits for the opposite clip to finish, so an open requested during a close
 * runs afterwards instead of cutting it off. Portrait variants are chosen when the screen is
 * taller than it is wide and the clip exists.
 */
using System;
using System.Collections;
using UnityEngine;

namespace BackOfficeSDK
{
	[RequireComponent(typeof(Animation))]
	internal class WindowAnimatorController : MonoBehaviour
	{
		private const string ANIMATION_NAME_OPEN = "OpenWindow";
		private const string ANIMATION_NAME_CLOSE = "CloseWindow";
		private const string ANIMATION_NAME_OPEN_PORTRAIT = "OpenWindowPortrait";
		private const string ANIMATION_NAME_CLOSE_PORTRAIT = "CloseWindowPortrait";
		private const string ANIMATION_NAME_IDLE = "Idle";
		
		private Animation _animation;
		
		private void Awake()
		{
			_animation = GetComponent<Animation>();
		}

		public void PlayOpenAnimation(Action callback)
		{
			StartCoroutine(PlayOpenAnimationCoroutine(callback));
		}

		public void PlayCloseAnimation(Action callback)
		{
			StartCoroutine(PlayCloseAnimationCoroutine(callback));
		}

		/// <summary>
		/// Stopping makes IsPlaying false, so a running open or close coroutine goes on to its
		/// callback.
		/// </summary>
		public void StopAnimation()
		{
			_animation.Stop();
		}

		private IEnumerator PlayOpenAnimationCoroutine(Action callback)
		{
			string closeAnimationName = GetCloseAnimationName();
			while (_animation.IsPlaying(closeAnimationName))
			{
				yield return null;
			}
			string openAnimationName = GetOpenAnimationName();
			_animation.Play(openAnimationName);
			// Idle is optional; when it exists, it is queued to follow the open clip.
			if (_animation.GetClip(ANIMATION_NAME_IDLE) != null)
			{
				_animation.PlayQueued(ANIMATION_NAME_IDLE);
			}
			// Waits for the end of the frame so IsPlaying reflects the clip just started before
			// polling.
			yield return new WaitForEndOfFrame();
			while (_animation.IsPlaying(openAnimationName))
			{
				yield return null;
			}
			callback?.Invoke();
		}
		
		private IEnumerator PlayCloseAnimationCoroutine(Action callback)
		{
			string openAnimationName = GetOpenAnimationName();
			while (_animation.IsPlaying(openAnimationName))
			{
				yield return null;
			}
			string closeAnimationName = GetCloseAnimationName();
			_animation.Play(closeAnimationName);
			yield return new WaitForEndOfFrame();
			// Unlike the open case, this checks every clip, so the callback waits until nothing is
			// playing.
			while (_animation.isPlaying)
			{
				yield return null;
			}
			callback?.Invoke();
		}

		private string GetOpenAnimationName()
		{
			if (IsPortraitOrientation() && _animation.GetClip(ANIMATION_NAME_OPEN_PORTRAIT) != null)
			{
				return ANIMATION_NAME_OPEN_PORTRAIT;
			}
			return ANIMATION_NAME_OPEN;
		}

		private string GetCloseAnimationName()
		{
			if (IsPortraitOrientation() && _animation.GetClip(ANIMATION_NAME_CLOSE_PORTRAIT) != null)
			{
				return ANIMATION_NAME_CLOSE_PORTRAIT;
			}
			return ANIMATION_NAME_CLOSE;
		}

		private bool IsPortraitOrientation()
		{
			return Screen.width < Screen.height;
		}
	}
}
