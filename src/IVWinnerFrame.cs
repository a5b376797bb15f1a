/*
 * Fills a winner card with the player's name, color and a profile sprite looked up by name in the
 * atlas.
 */
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class IVWinnerFrame : MonoBehaviour
{
    [SerializeField]
    private Image ProfileImage;
    [SerializeField]
    private Image ProfileColorCircle;
    [SerializeField]
    private TMP_Text PlayerNameText;
    [SerializeField]
    private TMP_Text ScoreText;

    [Space]
    [SerializeField]
    private SpriteAtlas _profileAtalas;

	public void SetPlayerInfo(string name, int score, string profileImage, Color playerColor)
	{
        PlayerNameText.text = name;
        // SpriteAtlas.GetSprite returns null when no sprite has that name.
        ProfileImage.sprite = _profileAtalas.GetSprite(profileImage);
        ProfileColorCircle.color = playerColor;
	}


}
