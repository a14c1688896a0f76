/*
 * Shows the avatar for one id on an optional renderer, requesting it from VersusManager's
 * avatarKeeper and releasing it again. A request goes out only when the id changes, replies for
 * ids that are no longer current are ignored, and ClearAvatar, which also runs on destroy, hides
 * the renderer and releases the current id.
 */
using UnityEngine;

public class VersusAvatarFetcher : MonoBehaviour, IVersusAvatarFetcher
{
	[SerializeField] private Renderer avatarRenderer;
	public Texture2D avatarTexture;
	
	private string currentId;

	public void FetchAvatar(string id)
	{
		if (string.IsNullOrEmpty(id))
		{
			ClearAvatar();
		}
		else if (currentId != id)
		{
			ClearAvatar();

			currentId = id;
			VersusManager.Instance.avatarKeeper.GetAvatar(id, this);
		}
	}

	public void VersusAvatarReceived(string avatarId, Texture2D avatarTexture)
	{
		if (currentId == avatarId)
		{
			if (avatarRenderer)
			{
				avatarRenderer.material.mainTexture = avatarTexture;

				avatarRenderer.enabled = avatarTexture;
			}

			this.avatarTexture = avatarTexture;
		}
	}

	public void ClearAvatar()
	{
		if (avatarRenderer)
		{
			avatarRenderer.material.mainTexture = null;
			avatarRenderer.enabled = false;
		}

		avatarTexture = null;
		VersusManager.Instance.avatarKeeper.ReleaseAvatar(currentId, this);
		currentId = null;
	}


	private void OnDestroy()
	{
		ClearAvatar();
	}
}
