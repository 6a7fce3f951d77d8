/*
 * Decides at Start whether to show a full-screen promo panel: always in the first 2 seconds of
 * play, otherwise with ChanceToShow percent probability, and only while Constants.isFullAds is on.
 * Its button opens GameURL.
 */
using UnityEngine;

public class Full_ads : MonoBehaviour
{

    [Range(0, 100)][SerializeField] private int ChanceToShow;
    [SerializeField] private GameObject Panel_body;
    [SerializeField] private string GameURL;

    void Start()
    {
        if (Time.time <= 2)
        {
            Show_Hide_Panel(true);
        }
        else
        {
            // The roll is an integer from 0 to 99, so a ChanceToShow of 30 shows the panel on
            // rolls 0 to 29, which is 30 percent.
            if (ChanceToShow > Random.Range(0, 100))
            {
                Show_Hide_Panel(true);
            }
            else
            {
                Show_Hide_Panel(false);
            }
        }
    }
    public void Show_Hide_Panel(bool _isShow)
    {
        if (Constants.isFullAds)
        {
            Panel_body.SetActive(_isShow);
        }
    }
    public void OnClick_Go_Game()
    {
        Application.OpenURL(GameURL);
    }
}
