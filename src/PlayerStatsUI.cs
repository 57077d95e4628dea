/*
 * Single-instance display that writes player stats into five TextMeshPro labels. Both overloads
 * fill loonies, points and coins the same way and differ only in the special label and the welcome
 * banner. In Awake the first instance is kept and any later one destroys its GameObject.
 */
using UnityEngine;
using TMPro;

public class PlayerStatsUI : MonoBehaviour
{
    public static PlayerStatsUI Instance { get; private set; }

    public TMPro.TextMeshProUGUI looniesText;
    public TMPro.TextMeshProUGUI pointsText;
    public TMPro.TextMeshProUGUI coinsText;
    public TMPro.TextMeshProUGUI specialText;
	public TextMeshProUGUI welcomeText;
	

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);
    }

    public void UpdateStats(int loonies, int points, int coins, string special, string username)
{
    looniesText.text = $"Loonies: {loonies}";
    pointsText.text = $"Points: {points}";
    coinsText.text = $"Coins: {coins}";
    specialText.text = $"Welcome {username} ({special}) Coins: {coins}";
    welcomeText.text = $"Welcome {username}\nPoints: {points}\nCoins: {coins}"; // Big banner
}
    
	
	
/// <summary>
/// Without a username, the special string takes the name's place in the banner and gets its own
/// "Special:" label.
/// </summary>
public void UpdateStats(int loonies, int points, int coins, string special)
{
    looniesText.text = $"Loonies: {loonies}";
    pointsText.text = $"Points: {points}";
    coinsText.text = $"Coins: {coins}";
    specialText.text = $"Special: {special}";
        welcomeText.text = $"Welcome {special}\n Points: {points}\nCoins: {coins}"; // banner

}

}
