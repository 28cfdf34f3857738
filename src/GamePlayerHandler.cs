/*
 * Loads the saved player state from the gameState file under LocalPath.GameStatePath, and reports
 * which player table the game should load.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using UnityExtensions;
using EvbeDor;

public class GamePlayerHandler : IGameState {

    public GamePlayerHandler() {
    }

    public Player GetPlayer() {
        string path = LocalPath.GameStatePath;
        string filePath = path + "gameState";
        // The file is decoded in reverse order: UTF-8 text, Decrypt, Base64, gunzip, then JSON
        // into a GamePlayer. A missing or empty file falls through to a new default GamePlayer.
        if (EvbeDorUtilities.CheckForExists(path, "gameState")) {
            try {
                byte[] data = File.ReadAllBytes(filePath);
                if (data != null && data.Length > 0) {
                    string encodedStr = System.Text.Encoding.UTF8.GetString(data);
                    string decodedStr = encodedStr.Decrypt();
					byte[] decodedData = EvbeDorUtilities.DecodeBase64String(decodedStr);
		            string dataStr = Ionic.Zlib.GZipStream.UncompressString(decodedData);
                    return new GamePlayer(JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(dataStr));
                }
            } catch (Ionic.Zlib.ZlibException) {
                throw new SystemException("Invalid Data compression");
            }
        }
        return new GamePlayer();
    }

    public Dictionary<string, string> GetFilesToLoad() {
        Dictionary<string, string> fileInfo = new Dictionary<string, string>();
        fileInfo.Add(GameConstant.TABLE_PLAYER, typeof (GamePlayer).Name);
        return fileInfo;
    }
}
