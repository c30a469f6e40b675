/*
 * Single shop window that shows the buy, sell and trade lists of an NPCShopNode. OpenShop copies
 * the node's lists and quota flags, resets every page to zero and fills the fixed label slots,
 * hiding slots with no entry. The page methods move a list by five entries per page. Buy, Sell and
 * Trade turn a slot into an entry index the same way, check the local player's credits or held
 * item, and ask the server through NPCManager RPCs to spawn items, change credits or add quota.
 * Awake makes the newest shop the Instance and hides it until it is opened.
 */
using TMPro;
using UnityEngine;

namespace DrameTec
{
	public class NPCShop : MonoBehaviour
	{
		/// <summary>
		/// Only one shop is kept; Awake destroys the previous Instance's GameObject.
		/// </summary>
		public static NPCShop Instance { get; private set; }

		public TMP_Text[] buySelect;
		public TMP_Text[] sellSelect;
		public TMP_Text[] tradeSelect;

		[SerializeField] TMP_Text buyPageShow;
		[SerializeField] TMP_Text sellPageShow;
		[SerializeField] TMP_Text tradePageShow;
		private ushort buyPage = 0;
		private ushort sellPage = 0;
		private ushort tradePage = 0;

		public NPCShopBuy[] buy;
		public NPCShopSell[] sell;
		private bool sellAddQuota = false;
		[SerializeField] TMP_Text sellAddQuotaText;
		public NPCShopTrade[] trade;
		private bool tradeAddQuota = false;
		[SerializeField] TMP_Text tradeAddQuotaText;
		/// <summary>
		/// Spawn point passed to SpawnItemServerRpc for bought and traded items; it is internal and
		/// assigned outside this class.
		/// </summary>
		internal Vector3 spawnScrapPos;
		AudioClip purchase;
		const string noQuota = "Does NOT Progress Quota!";
		const string yesQuota = "Progresses Quota!";

		public void Buy(int index)
		{
			// A slot index becomes a list index through the page: slot 2 on page 1 is entry 2 + 1
			// * 5 = 7.
			index += buyPage * 5;
			// The credit check uses this client's terminal value; the deduction itself is sent as
			// a negative amount to the server.
			if (NPCManager.Instance.terminal.groupCredits >= buy[index].buyCost)
			{
				// The item is identified to the server by its position in the master item list.
				NPCManager.Instance.SpawnItemServerRpc(StartOfRound.Instance.allItemsList.itemsList.IndexOf(buy[index].buy), spawnScrapPos.x, spawnScrapPos.y, spawnScrapPos.z);
				NPCManager.Instance.CreditsServerRpc(-buy[index].buyCost);
				HUDManager.Instance.UIAudio.PlayOneShot(purchase);
			}
			else
				HUDManager.Instance.DisplayTip("Error:", "Not enough credits!", true, false, "LC_Tip1");
		}
		public void Sell(int index)
		{
			index += sellPage * 5;
			// Only an exact match of the held item's Item asset counts as the item being sold.
			if (GameNetworkManager.Instance.localPlayerController.isHoldingObject && GameNetworkManager.Instance.localPlayerController.currentlyHeldObjectServer.itemProperties == sell[index].sell)
			{
				if (sellAddQuota)
					NPCManager.Instance.QuotaServerRpc((int)(GameNetworkManager.Instance.localPlayerController.currentlyHeldObjectServer.scrapValue * sell[index].sellMulti));
				NPCManager.Instance.CreditsServerRpc((int)(GameNetworkManager.Instance.localPlayerController.currentlyHeldObjectServer.scrapValue * sell[index].sellMulti));
				HUDManager.Instance.UIAudio.PlayOneShot(purchase);
				// The held object is despawned only after the RPCs are sent, and only on the
				// success path.
				GameNetworkManager.Instance.localPlayerController.DespawnHeldObject();
			}
			else
				HUDManager.Instance.DisplayTip("Error:", "Not holding sell item!", true, false, "LC_Tip1");
		}
		public void Trade(int index)
		{
			index += tradePage * 5;
			if (GameNetworkManager.Instance.localPlayerController.isHoldingObject && GameNetworkManager.Instance.localPlayerController.currentlyHeldObjectServer.itemProperties == trade[index].tradeWant)
			{
				// Trades add the held item's raw scrap value to quota, with no multiplier.
				if (tradeAddQuota)
					NPCManager.Instance.QuotaServerRpc(GameNetworkManager.Instance.localPlayerController.currentlyHeldObjectServer.scrapValue);
				NPCManager.Instance.SpawnItemServerRpc(StartOfRound.Instance.allItemsList.itemsList.IndexOf(trade[index].tradeGive), spawnScrapPos.x, spawnScrapPos.y, spawnScrapPos.z);
				HUDManager.Instance.UIAudio.PlayOneShot(purchase);
				GameNetworkManager.Instance.localPlayerController.DespawnHeldObject();
			}
			else
				HUDManager.Instance.DisplayTip("Error:", "Not holding trade item!", true, false, "LC_Tip1");
		}

		public void OpenShop(NPCShopNode shop)
		{
			// Every page resets to zero so a new shop always opens on its first entries.
			buyPage = 0;
			sellPage = 0;
			tradePage = 0;
			buyPageShow.text = "0";
			sellPageShow.text = "0";
			tradePageShow.text = "0";
			buy = shop.buyList.ToArray();
			sell = shop.sellList.ToArray();
			sellAddQuota = shop.sellAddQuota;
			trade = shop.tradeList.ToArray();
			tradeAddQuota = shop.tradeAddQuota;

			for (int i = 0; i < buySelect.Length; i++)
			{
				if (i >= buy.Length)
					buySelect[i].transform.parent.gameObject.SetActive(false);
				else
				{
					buySelect[i].text = string.Format("[ {0} Credits -> {1} ]", buy[i].buyCost, buy[i].buy.itemName);
					buySelect[i].transform.parent.gameObject.SetActive(true);
				}
			}

			if (sellAddQuota)
				sellAddQuotaText.text = yesQuota;
			else
				sellAddQuotaText.text = noQuota;

			for (int i = 0; i < sellSelect.Length; i++)
			{
				if (i >= sell.Length)
					sellSelect[i].transform.parent.gameObject.SetActive(false);
				else
				{
					// sellMulti is shown as a percentage: 0.75 displays as 75% Value.
					sellSelect[i].text = string.Format("[ {0} -> {1}% Value ]", sell[i].sell.itemName, sell[i].sellMulti * 100f);
					sellSelect[i].transform.parent.gameObject.SetActive(true);
				}
			}

			if (tradeAddQuota)
				tradeAddQuotaText.text = yesQuota;
			else
				tradeAddQuotaText.text = noQuota;

			for (int i = 0; i < tradeSelect.Length; i++)
			{
				if (i >= trade.Length)
					tradeSelect[i].transform.parent.gameObject.SetActive(false);
				else
				{
					tradeSelect[i].text = "[ " + trade[i].tradeWant.itemName + " -> " + trade[i].tradeGive.itemName + " ]";
					tradeSelect[i].transform.parent.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Pages are ushort, so going back from page 0 wraps to 65535 and every slot is then
		/// hidden; moving past the last entry also hides all slots.
		/// </summary>
		public void BuyPage(bool next)
		{
			if (next)
				buyPage++;
			else
				buyPage--;
			buyPageShow.text = buyPage.ToString();

			// The stride is five entries per page whatever the number of label slots.
			int p = buyPage * 5;
			for (int i = 0; i < buySelect.Length; i++)
			{
				if (i + p >= buy.Length)
					buySelect[i].transform.parent.gameObject.SetActive(false);
				else
				{
					buySelect[i].text = string.Format("[ {0} Credits -> {1} ]", buy[i + p].buyCost, buy[i + p].buy.itemName);
					buySelect[i].transform.parent.gameObject.SetActive(true);
				}
			}
		}
		public void SellPage(bool next)
		{
			if (next)
				sellPage++;
			else
				sellPage--;
			sellPageShow.text = sellPage.ToString();

			int p = sellPage * 5;
			for (int i = 0; i < sellSelect.Length; i++)
			{
				if (i + p >= sell.Length)
					sellSelect[i].transform.parent.gameObject.SetActive(false);
				else
				{
					sellSelect[i].text = string.Format("[ {0} -> {1}% Value ]", sell[i + p].sell.itemName, sell[i + p].sellMulti * 100f);
					sellSelect[i].transform.parent.gameObject.SetActive(true);
				}
			}
		}
		public void TradePage(bool next)
		{
			if (next)
				tradePage++;
			else
				tradePage--;
			tradePageShow.text = tradePage.ToString();

			int p = tradePage * 5;
			for (int i = 0; i < tradeSelect.Length; i++)
			{
				if (i + p >= trade.Length)
					tradeSelect[i].transform.parent.gameObject.SetActive(false);
				else
				{
					tradeSelect[i].text = "[ " + trade[i + p].tradeWant.itemName + " -> " + trade[i + p].tradeGive.itemName + " ]";
					tradeSelect[i].transform.parent.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// The bundle must already be loaded by Plugin.Awake; the object then deactivates itself so
		/// the shop starts hidden.
		/// </summary>
		private void Awake()
		{
			if (Instance != null)
				Destroy(Instance.gameObject);
			Instance = this;
			purchase = Plugin.bundle.LoadAsset<AudioClip>("Assets/LorrolorNPC/Audio/PurchaseSFX.ogg");
			gameObject.SetActive(false);
		}
	}

}
