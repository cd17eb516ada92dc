/*
 * Shows one shop entry for a ball theme and keeps its buttons in step with bit flags in GameData.
 * Refresh reads the owned mask to show either the buy or the select button, and enlarges the icon
 * when this entry is the selected theme. Buy spends 200 coins, sets the owned bit, selects the
 * theme and refreshes the shop view.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopThemeItem : MonoBehaviour {

    public enum ShopThemeType
    {
        ball1,
        ball2,
        ball3,
        ball4,
        ball5,
        ball6,
        ball7,
        ball8,
        ball9,
        random
    }


    public ShopThemeType shopThemeType;

    public Image iconImage;

    public Image selectBGImage;

    public GameObject buyGO;
    public GameObject selectGO;

    public GameObject selected;


    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void Refresh()
    {
        // The random entry keeps its buttons as they are, since ownership is never checked for it.
        if (shopThemeType != ShopThemeType.random)
        {
            
            // Each enum value maps to bit 1 << index; for example ball3 has index 2, giving bit 4.
            if ((GameData.ThemeList & 1 << (int)shopThemeType) > 0)
            {
                buyGO.SetActive(false);
                selectGO.SetActive(true);
            }
            else
            {
                buyGO.SetActive(true);
                selectGO.SetActive(false);
            }
        }


        // SelectTheme holds one bit, so this is an equality test rather than a mask test; random
        // is index 9, giving 512.
        if (GameData.SelectTheme == 1 << (int)shopThemeType)
        {
            iconImage.transform.localScale = Vector3.one * 1.2f;
            selected.SetActive(true);
        }
        else
        {
            iconImage.transform.localScale = Vector3.one;
            selected.SetActive(false);
        }
    }


    public bool hasBuy
    {
        get
        {
            return (GameData.ThemeList & 1 << (int)shopThemeType) > 0;
        }
        set
        {
            // Only this entry's bit is set or cleared, and the other owned themes keep their bits.
            if (value)
                GameData.ThemeList |= 1 << (int)shopThemeType;
            else
                GameData.ThemeList &= ~(1 << (int)shopThemeType);
        }
    }

    public void Buy()
    {
        // With fewer than 200 coins, the view shows its coin feedback, a sound plays and the coin
        // count stays unchanged.
        if (GameData.Coin < 200)
        {
            View<ShopView>.Current.DoCoin();
            SoundManager.Play(SoundManager.SoundType.getItem, 1f);
        }
        else
        {
            GameData.Coin -= 200;
            hasBuy = true;
            Select();
            View<ShopView>.Current.Refresh();
            SoundManager.Play(SoundManager.SoundType.color_coins, 1f);
        }
       
    }


    public void Select()
    {
        // The random entry can be selected without being bought.
        if(hasBuy || shopThemeType==ShopThemeType.random)
            GameData.SelectTheme = 1 << (int)shopThemeType;

        View<ShopView>.Current.Refresh();
    }

}
