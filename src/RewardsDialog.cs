/*
 * Shows queued session rewards one at a time and animates their counts into the inventory. Build
 * takes and removes the first entry of session.Rewards, so the queue must not be empty when it is
 * called. Build clears old items and lays out current holdings on the left and reward items on the
 * right. OnTakeButton starts the animation. Update then moves the counts over ANIM_DURATION and
 * holds for ANIM_PAUSE. After that, OnAnimEnded builds the next reward, or destroys the dialog and
 * raises OnClose when none remain.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class RewardsDialog : MonoBehaviour
{
    private static readonly float ANIM_DURATION = 0.5f;
    private static readonly float ANIM_PAUSE = 1f;

    public TMP_Text Title;
    public GameObject Inventory;
    public GameObject Left;
    public GameObject Right;
    public Button TakeButton;
    public Image RewardImage;
    public InventoryItem InventoryItemPrefab;
    public UnityEvent OnClose;
    public Sprite[] Images;

    private Session session;
    private float startTime;
    /// <summary>
    /// 0 while waiting for the take button, 1 while animating.
    /// </summary>
    private int state;

    private RewardMessage rewardMessage;
    
    public void Build()
    {
        session = Main.Instance.GetSession();

        rewardMessage = session.Rewards[0];
        session.Rewards.RemoveAt(0);

        TakeButton.interactable = true;
        
        var title = "Reward!";
        // Unknown codes keep the generic title and whatever sprite was shown before.
        switch (rewardMessage.rewardCode) {
        case "match_win":
            title = "You won a match!";
            RewardImage.sprite = Images[0];
            break;
        case "league_promoted":
            title = "Your team has been promoted!";
            RewardImage.sprite = Images[1];
            break;
        }

        Title.text = title;

        state = 0;

        foreach (InventoryItem item in Inventory.GetComponentsInChildren<InventoryItem>(true)) {
            // Detached before the end-of-frame Destroy so that later searches of Inventory and
            // Right do not find the old items.
            item.gameObject.transform.SetParent(null, false);
            UnityEngine.GameObject.Destroy(item.gameObject);
            UnityEngine.GameObject.Destroy(item);
        }
        foreach (InventoryItem item in Right.GetComponentsInChildren<InventoryItem>(true)) {
            item.gameObject.transform.SetParent(null, false);
            UnityEngine.GameObject.Destroy(item.gameObject);
            UnityEngine.GameObject.Destroy(item);
        }

        //Add items to the reward that we didn't already have
        foreach (var assetType in rewardMessage.rewardAssets.Keys) {
            // Adds a zero holding for each rewarded asset not yet owned, so every rewarded asset
            // gets an inventory entry and is covered by UpdateAnimation. This changes
            // rewardMessage itself.
            if (!rewardMessage.beforeAssets.ContainsKey(assetType)) {
                rewardMessage.beforeAssets[assetType] = 0f;
            }
        }

        foreach (var assetType in rewardMessage.beforeAssets.Keys) {
            var beforeCount = (int)rewardMessage.beforeAssets[assetType];

            var item = UnityEngine.GameObject.Instantiate<InventoryItem>(InventoryItemPrefab);
            item.name = "InventoryItem(" + assetType + "," + beforeCount + ")";
            item.gameObject.transform.SetParent(Inventory.transform, false);
            item.Set(assetType, beforeCount);
        }

        //Add items to the claim cube that the reward contains
        foreach (var assetType in rewardMessage.rewardAssets.Keys) {
            // Counts are truncated to whole numbers for display.
            var cnt = (int)rewardMessage.rewardAssets[assetType];

            var item = UnityEngine.GameObject.Instantiate<InventoryItem>(InventoryItemPrefab);
            item.name = "InventoryItem(" + assetType + "," + cnt + ")";
            item.gameObject.transform.SetParent(Inventory.transform, false);
            item.Set(assetType, cnt);

            // Created under Inventory and then moved to Right, so in the end these items sit only
            // under Right.
            item.transform.SetParent(Right.transform, false);
        }
    }

    public void Update()
    {
        if (this.state != 1) {
            return;
        }        

        // Uses fixedTime. Up to 0.5 s the counts animate, up to 1.5 s they hold at their final
        // values, and after that the reward ends.
        var dt = UnityEngine.Time.fixedTime - this.startTime;
        if (dt > ANIM_DURATION + ANIM_PAUSE) {
            this.OnAnimEnded();
            return;
        } else if (dt > ANIM_DURATION) {
            dt = ANIM_DURATION;
        }

        this.UpdateAnimation(dt);
    }

    private void UpdateAnimation(float dt)
    {
        // dt 0.25 gives a progress of 0.5.
        var progress = dt / ANIM_DURATION;
        //Move the Reward to the Inventory
        foreach (var assetType in rewardMessage.beforeAssets.Keys) {
            var beforeCount = rewardMessage.beforeAssets[assetType];
            float rewardCount = 0f;
            if (rewardMessage.rewardAssets.ContainsKey(assetType)) {
                rewardCount = rewardMessage.rewardAssets[assetType];
            }
            var afterCount = beforeCount + rewardCount;
            // With 10 held, 4 rewarded and progress 0.5, the inventory shows 12 and the right side
            // shows 2.
            var inventoryCount = beforeCount + progress * (afterCount - beforeCount);

            // Update Inventory Item
            foreach (var item in Inventory.GetComponentsInChildren<InventoryItem>(true)) {
                if (item.GetAssetType().Equals(assetType)) {
                    item.SetAssetCount((int)inventoryCount, true);
                }
            }

            var rightCount = rewardCount - progress * rewardCount;

            // Update Right Side items
            foreach (var item in Right.GetComponentsInChildren<InventoryItem>(true)) {
                if (item.GetAssetType().Equals(assetType)) {
                    item.SetAssetCount((int)rightCount, false);
                }
            }
        }
    }

    private void OnAnimEnded()
    {
        if (this.session.Rewards.Count == 0) {
            this.gameObject.SetActive(false);
            // Destroy is deferred, so OnClose still runs in this call.
            UnityEngine.GameObject.Destroy(this.gameObject);
            OnClose.Invoke();
        } else {
            Build();
        }
    }

    public void OnTakeButton()
    {
        this.startTime = UnityEngine.Time.fixedTime;
        this.state = 1;
        // Disabling the button stops a second press from restarting the animation; Build enables
        // it again.
        this.TakeButton.interactable = false;
    }
}
