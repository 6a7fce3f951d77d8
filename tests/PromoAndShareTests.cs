/*
 * Builds Full_ads and ShareGame behaviours on their own objects, then calls their Start, Awake and
 * click methods directly, filling private fields through reflection. Constants is static, so the
 * constructor turns ads and sharing back on, since two tests switch one off. Each system gets five
 * sprites whose links end in the sprite's name, so a test can tell which link belongs to a
 * button's icon.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PromoAndShareTests
{
    public PromoAndShareTests()
    {
        Constants.isFullAds = true;
        Constants.isShareGame = true;
    }

    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    static ShareGame NewShare()
    {
        var share = new GameObject("share").AddComponent<ShareGame>();
        share.btnShareIcon = Row();
        share.btnShareIcon2 = Row();
        share.sprAndroid = Sprites("android");
        share.urlAndroid = share.sprAndroid.Select(sprite => "https://store/" + sprite.name).ToArray();
        share.sprIOS = Sprites("ios");
        share.urlIOS = share.sprIOS.Select(sprite => "https://store/" + sprite.name).ToArray();
        // Awake is sent after WhatOS is set to 2, and the next test expects it to hold 1
        // afterwards.
        share.WhatOS = 2;
        share.gameObject.SendMessage("Awake");
        return share;
    }

    static Button[] Row() => Enumerable.Range(0, 4).Select(i =>
    {
        var button = new GameObject("share button").AddComponent<Button>();
        button.gameObject.AddComponent<Image>();
        return button;
    }).ToArray();

    static Sprite[] Sprites(string os) => Enumerable.Range(0, 5).Select(i => new Sprite { name = os + i }).ToArray();

    /// <summary>
    /// A button whose image never got a sprite yields null.
    /// </summary>
    static string[] Icons(Button[] row) => row.Select(button => button.image.sprite?.name).ToArray();

    [Fact]
    public void PanelShowsEarlyThenByChanceAndOnlyWhileAdsAreOn()
    {
        var ads = new GameObject("promo").AddComponent<Full_ads>();
        var panel = new GameObject("panel body");
        Set(ads, "Panel_body", panel);
        panel.SetActive(false);
        // At Time.time 1, Start shows the panel; at 5, the field's own chance keeps it hidden, and
        // ChanceToShow 100 shows it. With ads off, Show_Hide_Panel(false) leaves it shown.
        Time.time = 1;
        ads.gameObject.SendMessage("Start");
        Assert.True(panel.activeSelf);
        Time.time = 5;
        ads.gameObject.SendMessage("Start");
        Assert.False(panel.activeSelf);
        Set(ads, "ChanceToShow", 100);
        ads.gameObject.SendMessage("Start");
        Assert.True(panel.activeSelf);
        Constants.isFullAds = false;
        ads.Show_Hide_Panel(false);
        Assert.True(panel.activeSelf);
    }

    [Fact]
    public void GoButtonOpensTheGameUrl()
    {
        var ads = new GameObject("promo").AddComponent<Full_ads>();
        Set(ads, "GameURL", "https://store/game");
        ads.OnClick_Go_Game();
        Assert.Equal("https://store/game", Application.lastOpenedURL);
    }

    [Fact]
    public void ShareRowsShowFourConsecutiveIconsOfTheChosenOs()
    {
        var share = NewShare();
        Assert.Equal(1, share.WhatOS);
        // The first icon varies between runs, so fifty runs check the rule across many starts.
        for (int run = 0; run < 50; run++)
        {
            share.gameObject.SendMessage("Start");
            var icons = Icons(share.btnShareIcon);
            int first = int.Parse(icons[0].Substring("android".Length));
            // A row continues from its first icon and wraps past the fifth, so a first icon of 3
            // gives android3, android4, android0 and android1.
            Assert.Equal(Enumerable.Range(first, 4).Select(i => "android" + i % 5), icons);
            Assert.Equal(icons, Icons(share.btnShareIcon2));
        }
        share.WhatOS = 2;
        share.gameObject.SendMessage("Start");
        Assert.All(Icons(share.btnShareIcon).Concat(Icons(share.btnShareIcon2)), icon => Assert.StartsWith("ios", icon));
    }

    [Fact]
    public void SharingOffHidesBothRowsAndLeavesTheIcons()
    {
        // With sharing off, Start hides all eight buttons and sets no sprite.
        Constants.isShareGame = false;
        var share = NewShare();
        share.gameObject.SendMessage("Start");
        Assert.All(share.btnShareIcon.Concat(share.btnShareIcon2), button => Assert.False(button.gameObject.activeSelf));
        Assert.All(Icons(share.btnShareIcon), Assert.Null);
    }

    [Fact]
    public void ShareButtonOpensTheLinkOfItsIcon()
    {
        var share = NewShare();
        foreach (int os in new[] { 1, 2 })
        {
            share.WhatOS = os;
            share.gameObject.SendMessage("Start");
            for (int i = 0; i < 4; i++)
            {
                share.btnShare(i);
                Assert.Equal("https://store/" + share.btnShareIcon[i].image.sprite.name, Application.lastOpenedURL);
            }
        }
    }
}
