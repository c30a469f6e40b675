/*
 * Serializable sell entry: the item, its lookup name, and a payout multiplier on scrap value.
 */
using System;
using UnityEngine;

namespace DrameTec
{
	[Serializable]
	public class NPCShopSell
	{
		public Item sell;
		public string sellByName;
		public float sellMulti = 1f;
	}

}
