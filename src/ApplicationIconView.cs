using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace BackOfficeSDK
{
	internal class ApplicationIconView : MonoBehaviour
	{
		[SerializeField] private RawImage _iconImage;

		/// <summary>
		/// A failed download leaves the former icon in place.
		/// </summary>
		public void SetIconUrl(string url)
		{
			UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
			request.SendWebRequest().completed += operation =>
			{
				if (request.result == UnityWebRequest.Result.Success)
				{
					_iconImage.texture = DownloadHandlerTexture.GetContent(request);
				}
				// The request is disposed on success and failure alike. Each call sends its own
				// request, and whichever finishes last sets the texture.
				request.Dispose();
			};
		}
	}
}
