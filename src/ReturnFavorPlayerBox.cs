/*
 * One friend row in the social rewards pane, with buttons to send that player fuel or a power
 * boost. As a requester row, each button is greyed out unless the player's id is in SocialMedia's
 * matching ask list; otherwise the buttons return favours. Sent state is stored in PlayerPrefs
 * under a prefix plus the player id, so a row restores its "sent" look when initialised again.
 * SendSuccess, subscribed only while the row is enabled, records each confirmed send. In
 * return-favour mode, ticking one checkbox clears the other and the pane's opposite check-all
 * toggle.
 */
using UnityEngine;



public class ReturnFavorPlayerBox : MonoBehaviour, IVersusAvatarFetcher
{
    /// <summary>
    /// Chooses the requester (ask) mode or the return-favour mode, both for Init and for the
    /// PlayerPrefs keys that SendSuccess writes.
    /// </summary>
    public bool isRequester;

    public MeshRenderer playerPictureMesh;
    public TextMesh playerName;

    /// <summary>
    /// Builds every PlayerPrefs key for this row and is matched against the URL passed to
    /// SendSuccess, so it must be set, for example through SetPlayer, before Init runs.
    /// </summary>
    public string playerId;

    public GameObject sendFuelCheckbox;
    public GameObject sendPowerBoostCheckbox;

    public MenuButton sendFuelBtn;
    public MenuButton sendPowerBoostBtn;

    public GameObject fuelSentTxt;
    public GameObject powerBoostSentTxt;

    /// <summary>
    /// Static, so every row shares it. SendSuccess reads it to decide whether fuel or a power boost
    /// was sent, so it must be set before a send completes.
    /// </summary>
    public static bool isSendingfuel;

    public Renderer sendFuelGrayBtn;
    public Renderer sendPbGrayBtn;

    public GameObject buttonSendFuel;
    public GameObject buttonSendPowerBoost;

    public GameObject buttonSendFuelGray;
    public GameObject buttonSendPowerBoostGray;

    public void Init()
    {
        if (!isRequester)
        {
            InitSendButtons();
        }
        else
        {
            InitAskSendButtons();
        }
    }
	
    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable means only active rows react to send
        // events.
        SocialMedia.itemWasSend += SendSuccess;
    }
	
    private void OnDisable()
    {
        SocialMedia.itemWasSend -= SendSuccess;
    }

    private void InitAskSendButtons()
    {
        if (!SocialMedia.instance.fuelAskIds.Contains(playerId))
        {
            buttonSendFuel.SetActive(false);
            buttonSendFuelGray.SetActive(true);

            sendFuelGrayBtn.material.SetFloat("_GrayscaleFactor", 1);
        }
        else
        {
            buttonSendFuel.SetActive(true);
            buttonSendFuelGray.SetActive(false);
        }
		
        if (!SocialMedia.instance.powerBoostsAskIds.Contains(playerId))
        {
            buttonSendPowerBoost.SetActive(false);
            buttonSendPowerBoostGray.SetActive(true);

            sendPbGrayBtn.material.SetFloat("_GrayscaleFactor", 1);
        }
        else
        {
            buttonSendPowerBoost.SetActive(true);
            buttonSendPowerBoostGray.SetActive(false);
        }
		
        // Requester rows use the "SAF"/"SAPB" prefixes and return rows use "RFF"/"RFPB". A stored
        // 1 means already sent; a missing key reads as 0.
        int hasFuel = PlayerPrefs.GetInt("SAF" + playerId, 0);
        int hasPowerBoost = PlayerPrefs.GetInt("SAPB" + playerId, 0);

        if (hasFuel == 1)
        {
            sendFuelBtn.SetActive(false);
            fuelSentTxt.SetActive(true);
        }
		
        if (hasPowerBoost == 1)
        {
            sendPowerBoostBtn.SetActive(false);
            powerBoostSentTxt.SetActive(true);
        }
    }

    private void InitSendButtons()
    {
        int hasFuel = PlayerPrefs.GetInt("RFF" + playerId, 0);
        int hasPowerBoost = PlayerPrefs.GetInt("RFPB" + playerId, 0);

        if (hasFuel == 1)
        {
            sendFuelBtn.SetActive(false);
            fuelSentTxt.SetActive(true);
        }
		
        if (hasPowerBoost == 1)
        {
            sendPowerBoostBtn.SetActive(false);
            powerBoostSentTxt.SetActive(true);
        }
    }

    private void SendSuccess(string url)
    {
        // Any URL that contains this row's id counts as a send to this player; other rows ignore
        // the event.
        if (url.Contains(playerId))
        {
            if (!isRequester)
            {
                if (isSendingfuel)
                {
                    sendFuelBtn.SetActive(false);
                    fuelSentTxt.SetActive(true);
					
                    PlayerPrefs.SetInt("RFF" + playerId, 1);
                    PlayerPrefs.Save();
                }
                else
                {
                    sendPowerBoostBtn.SetActive(false);
                    powerBoostSentTxt.SetActive(true);
					
                    PlayerPrefs.SetInt("RFPB" + playerId, 1);
                    PlayerPrefs.Save();
                }
				
                // In return mode, one successful send of either item removes the player from the
                // list and tells the pane a favour was returned.
                SocialMedia.RemoveFromPlayerList(playerId, isRequester);
				
                MenuControl.instance.socialRewardsPane.ReturnFavorAction();
            }
            else
            {
                if (isSendingfuel)
                {
                    sendFuelBtn.SetActive(false);
                    fuelSentTxt.SetActive(true);
					
                    PlayerPrefs.SetInt("SAF" + playerId, 1);
                    PlayerPrefs.Save();
                }
                else
                {
                    sendPowerBoostBtn.SetActive(false);
                    powerBoostSentTxt.SetActive(true);
					
                    PlayerPrefs.SetInt("SAPB" + playerId, 1);
                    PlayerPrefs.Save();
                }
				
                // Both flags are read back from PlayerPrefs, so a send made in an earlier session
                // counts. The player is removed only once fuel and a power boost have both been
                // sent.
                int sendFuel = PlayerPrefs.GetInt("SAF" + playerId, 0);
                int sendPB = PlayerPrefs.GetInt("SAPB" + playerId, 0);
				
                if (sendFuel == 1 && sendPB == 1)
                {
                    SocialMedia.RemoveFromPlayerList(playerId, isRequester);
                }
            }
        }
    }

    public void SetPlayerPicture(Texture2D tex)
    {
        // Only the x scale is multiplied by the width/height ratio, so a 200×100 texture doubles
        // the current width. Each call multiplies the current scale again.
        float ratio = tex.width / (float)tex.height;

        playerPictureMesh.transform.localScale = new Vector3(playerPictureMesh.transform.localScale.x * ratio,
            playerPictureMesh.transform.localScale.y,
            playerPictureMesh.transform.localScale.z);

        playerPictureMesh.material.shader = Shader.Find("Unlit/Texture");

        playerPictureMesh.material.mainTexture = tex as Texture;
    }

    public void SetPlayerName(string playerName)
    {
        this.playerName.text = playerName;
    }

    public void SetPlayer(string playerId, string playerName)
    {
        this.playerName.text = playerName;
        this.playerId = playerId;

        // Passes this row as the receiver; the avatar arrives through VersusAvatarReceived.
        MonoSingleton<VersusManager>.Instance.avatarKeeper.GetAvatar(playerId, this);
    }

    public void SendFuelCheck()
    {
        // A greyed-out requester button means the player did not ask for fuel, so the tap is
        // ignored.
        if (isRequester && buttonSendFuelGray.activeSelf)
        {
            return;
        }
		

        // The tick flips only while the send button is still shown. The check-all and pane updates
        // below run either way.
        if (sendFuelBtn.gameObject.activeSelf)
        {
            sendFuelCheckbox.SetActive(!sendFuelCheckbox.activeSelf);
        }
		
        if (isRequester)
        {
            if (!sendFuelCheckbox.activeSelf)
            {
                SocialRewardsPane.instance.checkAllAskFuel.SetActive(false);
            }
        }
        else
        {
            if (!sendFuelCheckbox.activeSelf)
            {
                SocialRewardsPane.instance.checkAllFuel.SetActive(false);
            }
			
            // In return mode only one item type can be selected, so choosing fuel clears this
            // row's power-boost tick and the pane's power-boost check-all.
            sendPowerBoostCheckbox.SetActive(false);
			
            MenuControl.instance.socialRewardsPane.CheckIfAllCheckboxes(true);
            MenuControl.instance.socialRewardsPane.checkAllPowerBoost.SetActive(false);
        }
    }

    public void ForceFuelCheck(bool active)
    {
        if (isRequester && buttonSendFuelGray.activeSelf)
        {
            return;
        }

        // Sets the tick directly for a check-all action without looking at whether the send button
        // is still shown; ticking fuel clears the power-boost tick.
        sendFuelCheckbox.SetActive(active);
        if (active)
        {
            sendPowerBoostCheckbox.SetActive(false);
        }
    }

    public void SendPowerBoostCheck()
    {
        if (isRequester && buttonSendPowerBoostGray.activeSelf)
        {
            return;
        }
		
        if (sendPowerBoostBtn.gameObject.activeSelf)
        {
            // Mirrors SendFuelCheck with the roles of fuel and power boost swapped.
            sendPowerBoostCheckbox.SetActive(!sendPowerBoostCheckbox.activeSelf);
        }
		
        if (isRequester)
        {
            if (!sendPowerBoostCheckbox.activeSelf)
            {
                SocialRewardsPane.instance.checkAllAskPowerBoost.SetActive(false);
            }
        }
        else
        {
            if (!sendPowerBoostCheckbox.activeSelf)
            {
                SocialRewardsPane.instance.checkAllPowerBoost.SetActive(false);
            }
			
            sendFuelCheckbox.SetActive(false);
			
            MenuControl.instance.socialRewardsPane.CheckIfAllCheckboxes(false);
            MenuControl.instance.socialRewardsPane.checkAllFuel.SetActive(false);
        }
    }

    public void ForcePowerBoostCheck(bool active)
    {
        if (isRequester && buttonSendPowerBoostGray.activeSelf)
        {
            return;
        }

        sendPowerBoostCheckbox.SetActive(active);
        if (active)
        {
            sendFuelCheckbox.SetActive(false);
        }
    }
	
    public void VersusAvatarReceived(string avatarId, Texture2D avatarTexture)
    {
        // A null or destroyed texture leaves the current picture as it is.
        if (avatarTexture)
        {
            SetPlayerPicture(avatarTexture);
        }
    }
}
