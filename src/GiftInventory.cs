/*
 * Runs a daily gift offer. Start reads one PlayerPrefs int that packs the last gift date together
 * with the chosen gift index, then starts the Wait coroutine. Wait sleeps until 24 hours after
 * lastGiftDate, picks a random gift if none is pending, and shows the button through Activate.
 * Receive hands the gift to the collector and stores indexMax, which marks that no gift is
 * pending. lastGiftDate and lastGiftIndex are shared by all these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GiftInventory : MonoBehaviour {
    public Inventory settings;
    public InventoryCollector collector;
    public GameObject button;

    public UISlicedSprite icon;
    public UILabel count;
    public UILabel itemName;

    public List<InvDatabase.GameItem> gifts;
    private InvGameItem gift;
    private DateTime lastGiftDate;
    /// <summary>
    /// indexMax here means no gift has been chosen yet.
    /// </summary>
    private int lastGiftIndex = indexMax;

    private static int giftMask = 1071644672;
    private static int indexMax = 511; //ордер 9

    void Start() {
        int value = PlayerPrefs.GetInt("Gift Date", 0);
        if (value != 0) {
            lastGiftDate = Helper.DeserializeDate(value);
            // The index sits in the giftMask bits, so masking and shifting down by 21 recovers it.
            lastGiftIndex = (value & giftMask) >> 21;
        } else {
            // On first run the date is set 12 hours back, so the first gift appears after about 12
            // hours.
            lastGiftDate = DateTime.Now.AddHours(-12);
            SetGiftDate(Helper.SerializeDate(lastGiftDate), UnityEngine.Random.Range(0, gifts.Count));
        }

        StartCoroutine(Wait());
    }

    void SetGiftDate(int giftDate, int index) {
        lastGiftIndex = index;
        // Clears the mask bits before writing the index, so the date bits stay unchanged.
        giftDate -= giftDate & GiftInventory.giftMask;
        giftDate += lastGiftIndex << 21;
        PlayerPrefs.SetInt("Gift Date", giftDate);
        PlayerPrefs.Save();
    }

    private void Activate() {
        button.SetActive(true);
        
        gift = InvDatabase.CreateItem(gifts[lastGiftIndex]);
        // The item count is multiplied by its durability.
        gift.count *= gift.durability;

        icon.atlas = gift.iconAtlas;
        icon.spriteName = gift.iconName;
        icon.color = gift.color;

        int stackCount = gift.stackCount;
        count.text = stackCount.ToString();
        count.enabled = stackCount > 1;

        itemName.text = gift.itemName;
    }

    private void Receive() {
        if (collector.CanCollect(gift)) {
            collector.Collect(gift);

            lastGiftDate = DateTime.Now;
            // Saving indexMax marks the gift as claimed, so Wait will draw a new random gift next
            // time.
            SetGiftDate(Helper.SerializeDate(lastGiftDate), indexMax);
            button.SetActive(false);
        } else {
            Notify.Notification(T.Items("Collect_Failed", new object[] { gift.stackCount.ToString(), gift.itemName }), Color.white, 2);
        }

        settings.GameMode();
    }

    IEnumerator Wait() {
        while (true) {
            DateTime nextGiftDate = lastGiftDate.AddHours(24);
            // If the next gift date has already passed, the wait is zero or negative.
            yield return new WaitForSeconds((float)(nextGiftDate - DateTime.Now).TotalSeconds);
            // While the gift window or button is visible, the loop repeats without offering a
            // gift.
            if (!settings.giftWindow.activeInHierarchy && !button.activeInHierarchy) {
                if (lastGiftIndex == indexMax) {
                    SetGiftDate(Helper.SerializeDate(lastGiftDate), UnityEngine.Random.Range(0, gifts.Count));
                }
                Activate();
                lastGiftDate = DateTime.Now;
            }
        }
    }
}
