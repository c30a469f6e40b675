/*
 * Harmony patches on the game's startup, HUD, menu and save routines that add the NPC chat and
 * shop panels to the HUD, spawn the networked NPC spawner on the host, and load or save NPC node
 * state. On round start the node lists are sorted by asset name. Clients request state by list
 * index and the server replies by the same index, so every machine needs the same order. The host
 * loads saved state and pushes it out, and clients then ask the server for each node by index.
 */
using BepInEx;
using GameNetcodeStuff;
using HarmonyLib;
using System;
using Unity.Netcode;
using UnityEngine;

namespace DrameTec
{
    public class HarmonyPatches
    {
        static bool loaded = false;

        [HarmonyPostfix]
        [HarmonyPatch(typeof(StartOfRound), "Start")]
        static void PostStart()
        {
            // NPCChat.Awake destroys any earlier instance, so creating the panel here and again in
            // PostHUD leaves the newest copy as NPCChat.Instance.
            GameObject.Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/LorrolorNPC/Prefab/UI/NPCChat.prefab"), HUDManager.Instance.HUDContainer.transform);
            GameObject.Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/LorrolorNPC/Prefab/UI/NPCShop.prefab"), HUDManager.Instance.HUDContainer.transform);
            if (NPCManager.saveNPCs.Count != 0) NPCManager.saveNPCs.Sort((a, b) => a.name.CompareTo(b.name));
            if (NPCManager.savedResponses.Count != 0) NPCManager.savedResponses.Sort((a, b) => a.name.CompareTo(b.name));
            if (NPCManager.quests.Count != 0) NPCManager.quests.Sort((a, b) => a.name.CompareTo(b.name));
            if (GameNetworkManager.Instance.isHostingGame)
            {
                GameObject spawner = GameObject.Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/LorrolorNPC/Prefab/MMNPCSpawn.prefab"), Vector3.zero, Quaternion.identity);
                // destroyWithScene false keeps the spawner alive across scene loads.
                spawner.GetComponent<NetworkObject>().Spawn(destroyWithScene: false);

                foreach (NPCNode node in NPCManager.saveNPCs) node.LoadData();
                foreach (NPCChatSaveNode node in NPCManager.savedResponses) node.LoadData();
            }
            if (!loaded)
            {
                // Reward nodes resolve their item by name from the game's item list. The list is
                // then cleared, so these nodes are not processed again until they re-register.
                foreach (NPCChatRewardNode node in NPCManager.chatReward) node.LoadData();
                foreach (NPCQuestNode node in NPCManager.quests) node.LoadData();
                NPCManager.chatReward.Clear();
            }
            if (!GameNetworkManager.Instance.isHostingGame)
            {
                // Clients pull each node's state from the server by index, relying on the sorted
                // order above.
                for (int n = 0; n < NPCManager.saveNPCs.Count; n++) NPCManager.Instance.NPCServerRpc(n);
                for (int n = 0; n < NPCManager.savedResponses.Count; n++) NPCManager.Instance.ChatServerRpc(n);
                for (int n = 0; n < NPCManager.quests.Count; n++) NPCManager.Instance.QuestServerRpc(n);
            }
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(HUDManager), "Start")]
        static void PostHUD(HUDManager __instance)
        {
            GameObject.Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/LorrolorNPC/Prefab/UI/NPCChat.prefab"), __instance.HUDContainer.transform);
            GameObject.Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/LorrolorNPC/Prefab/UI/NPCShop.prefab"), __instance.HUDContainer.transform);
            foreach (NPCQuestNode node in NPCManager.quests) node.LoadData();
            // Only a host with no existing NPCManager goes on to spawn the spawner, so it is not
            // spawned twice.
            if (!GameNetworkManager.Instance.isHostingGame || NPCManager.Instance != null) return;

            GameObject spawner = GameObject.Instantiate(Plugin.bundle.LoadAsset<GameObject>("Assets/LorrolorNPC/Prefab/MMNPCSpawn.prefab"), Vector3.zero, Quaternion.identity);
            spawner.GetComponent<NetworkObject>().Spawn(destroyWithScene: false);

            foreach (NPCChatSaveNode node in NPCManager.savedResponses) node.LoadData();
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(HUDManager), "CloseSpecialMenus")]
        static void PostCloseMenu(HUDManager __instance)
        {
            NPCChat.Instance.gameObject.SetActive(false);
            NPCShop.Instance.gameObject.SetActive(false);
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(GameNetworkManager), "SaveGameValues")]
        static void SaveNPCNodes()
        {
            if (!StartOfRound.Instance.IsServer) return;
            // Exceptions are logged and swallowed, so the game's own save, which runs after this
            // prefix, still goes ahead.
            try
            {
                foreach(NPCChatSaveNode node in NPCManager.savedResponses) node.SaveData();
                foreach(NPCQuestNode node in NPCManager.quests) node.SaveData();
                foreach(NPCNode node in NPCManager.saveNPCs) node.SaveData();
            }
            catch
            {
                Plugin.mls.LogError("Issue in NPC save patch. Aborting to prevent save break.");
            }
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(GameNetworkManager), "Start")]
        static void NetworkPatch(ref GameNetworkManager __instance)
        {
            // Netcode spawns only prefabs the NetworkManager knows, so the spawner is registered
            // here.
            __instance.GetComponent<NetworkManager>().AddNetworkPrefab(Plugin.bundle.LoadAsset<GameObject>("Assets/LorrolorNPC/Prefab/MMNPCSpawn.prefab"));
        }
    }
}
