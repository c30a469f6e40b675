/*
 * Serializable buy entry: the item offered, its lookup name, and its credit cost.
 */
using System;
using UnityEngine;

namespace DrameTec
{
	[Serializable]
	public class NPCShopBuy
	{
		public Item buy;
		public string buyByName;
		public int buyCost;
	}

}
