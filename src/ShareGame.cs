/*
 * Fills two rows of four share buttons with sprites from one platform list, starting at a random
 * position and wrapping around, and opens the matching URL on click. When Constants.isShareGame is
 * off, every button is hidden and nothing else runs. Awake sets WhatOS to 1, so the Android lists
 * are the ones used.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareGame : MonoBehaviour
{
    public Button[] btnShareIcon, btnShareIcon2;
    public Sprite[] sprAndroid;
    public string[] urlAndroid;
    public Sprite[] sprIOS;
    public string[] urlIOS;
    public int WhatOS;
    /// <summary>
    /// Four consecutive list positions, one per button slot.
    /// </summary>
    int[] index = new int[4];

    void Awake()
    {
         // Replaces any value set in the Inspector.
         WhatOS = 1;
    }
    void Start()
    {
        Check_Sharegame_enable();
        if(!Constants.isShareGame)
        {
            return;
        }
        RandomIndex();
        changeImage();

    }
    void Check_Sharegame_enable()
    {
        if (!Constants.isShareGame)
        {
            foreach(var item in btnShareIcon)
            {
                item.gameObject.SetActive(false);
            }
            foreach(var item in btnShareIcon2)
            {
                item.gameObject.SetActive(false);
            }
        }
    }
    void RandomIndex()
    {
        if (WhatOS == 0 || WhatOS == 1)
        {
            index[0] = Random.Range(0, sprAndroid.Length);
            // Each slot takes the next position and wraps to zero at the end; with 5 sprites and a
            // start of 3 the slots get 3, 4, 0, 1.
            index[1] = index[0] + 1;
            index[1] = index[1] >= sprAndroid.Length ? 0 : index[1];
            index[2] = index[1] + 1;
            index[2] = index[2] >= sprAndroid.Length ? 0 : index[2];
            index[3] = index[2] + 1;
            index[3] = index[3] >= sprAndroid.Length ? 0 : index[3];
        }
        if (WhatOS == 2)
        {
            index[0] = Random.Range(0, sprIOS.Length);
            index[1] = index[0] + 1;
            index[1] = index[1] >= sprIOS.Length ? 0 : index[1];
            index[2] = index[1] + 1;
            index[2] = index[2] >= sprIOS.Length ? 0 : index[2];
            index[3] = index[2] + 1;
            index[3] = index[3] >= sprIOS.Length ? 0 : index[3];
        }
    }
    /// <summary>
    /// i is the slot from 0 to 3, and both rows share the same indexes, so the URL lists must line
    /// up with the sprite lists.
    /// </summary>
    public void btnShare(int i)
    {
        if (WhatOS == 0 || WhatOS == 1)
        {
            Application.OpenURL(urlAndroid[index[i]]);
        }
        else if (WhatOS == 2)
        {
            Application.OpenURL(urlIOS[index[i]]);
        }
    }
    void changeImage()
    {
        if (WhatOS == 0 || WhatOS == 1)
        {
            // Both button arrays need at least four entries.
            for (int i = 0; i <= 3; i++)
            {
                btnShareIcon[i].GetComponent<Image>().sprite = sprAndroid[index[i]];
                btnShareIcon2[i].GetComponent<Image>().sprite = sprAndroid[index[i]];
            }
        }
        else if (WhatOS == 2)
        {
            for (int i = 0; i <= 3; i++)
            {
                btnShareIcon[i].image.sprite = sprIOS[index[i]];
                btnShareIcon2[i].image.sprite = sprIOS[index[i]];
            }
        }
    }
}
