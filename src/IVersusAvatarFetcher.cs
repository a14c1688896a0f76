/*
 * Callback that receives an avatar id together with its loaded Texture2D.
 */
using UnityEngine;

public interface IVersusAvatarFetcher
{
    void VersusAvatarReceived(string avatarId, Texture2D avatarTexture);
}
