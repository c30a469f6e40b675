/*
 * Shop definition asset holding buy, sell and trade entries and whether sales and trades add to
 * quota. GetItems fills each entry's Item fields by matching its name strings against the game's
 * master item list, once per asset. NPCShop.OpenShop reads these lists and flags when a shop is
 * shown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrameTec
{
	[CreateAssetMenu(menuName = "ScriptableObjects/DrameTec/NPCShopNode")]
	public class NPCShopNode : ScriptableObject
	{
		public List<NPCShopBuy> buyList = [];

		public List<NPCShopSell> sellList = [];
		public bool sellAddQuota = false;

		public List<NPCShopTrade> tradeList = [];
		public bool tradeAddQuota = false;

		private bool foundItems = false;
		internal void GetItems()
		{
			if (foundItems)
				return;

			// The first item whose itemName matches wins; an unmatched name leaves the entry's
			// Item as it was.
			foreach (NPCShopBuy buy in buyList)
				foreach (Item obj in StartOfRound.Instance.allItemsList.itemsList)
					if (obj.itemName == buy.buyByName)
					{
						buy.buy = obj;
						break;
					}
			foreach (NPCShopSell sell in sellList)
				foreach (Item obj in StartOfRound.Instance.allItemsList.itemsList)
					if (obj.itemName == sell.sellByName)
					{
						sell.sell = obj;
						break;
					}
			foreach (NPCShopTrade trade in tradeList)
				foreach (Item obj in StartOfRound.Instance.allItemsList.itemsList)
				{
					// Because of the else-if, an item whose name matches both strings fills only
					// tradeWant.
					if (obj.itemName == trade.tradeWantByName)
						trade.tradeWant = obj;
					else if (obj.itemName == trade.tradeGiveByName)
						trade.tradeGive = obj;
					if (trade.tradeWant != null && trade.tradeGive != null)
					{
						break;
					}
				}

			// Set even when some names matched nothing, so later calls never retry the lookup.
			foundItems = true;
		}
	}
}
