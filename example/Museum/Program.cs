// The start: plays Unity's part for the game. It serves the placeholder media from stubs/media on
// loopback (the address is the first argument, default http://127.0.0.1:8765 as the gallery data
// names it), registers the scenes, loads the boot scene and runs frames until the start menu shows.
using System;
using System.IO;
using System.Linq;
using Museum;
using NFTStreaming;
using UnityEngine;
using UnityEngine.SceneManagement;

var mediaUrl = args.Length > 0 ? args[0] : "http://127.0.0.1:8765";
var media = MediaHost.Start(Path.Combine(AppContext.BaseDirectory, "media"), mediaUrl);
Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "museum-" + Guid.NewGuid().ToString("N"));

Scenes.Register(media.Address());
Host.LoadScene(Scenes.Boot);

float lastProgress = -1;
bool MenuShown() => UnityEngine.Object.FindObjectOfType<MainMenuController>() is MainMenuController menu && menu.startMenuOpen;
Host.RunUntil(() =>
{
    var loading = UnityEngine.Object.FindObjectOfType<LoadingProgress>();
    if (loading != null && loading.nftDownloadCount != lastProgress)
    {
        lastProgress = loading.nftDownloadCount;
        Console.WriteLine($"Loading: {lastProgress} artworks downloaded");
    }
    return MenuShown() && !SceneManager.GetSceneByName(Scenes.Loader).IsValid();
}, 60);

var gallery = UnityEngine.Object.FindObjectOfType<NFTStreamManager>();
foreach (var nft in gallery.NFTDataList)
{
    var texture = nft.Images.GetKeyTexturePair(TextureKeys.NFT_IMAGE)?.Texture;
    var streamer = nft.GetComponent<DataArrayBasedMedia>();
    Console.WriteLine($"Frame {nft.FrameID,-5} {nft.FrameData.Format,-6} {nft.MediaType,-8} " +
        (texture != null ? $"texture {texture.width}x{texture.height}" : "no texture") +
        (streamer != null ? $", streamer {streamer.GetType().Name}" : ""));
}
var mainMenu = UnityEngine.Object.FindObjectOfType<MainMenuController>();
Console.WriteLine($"Start menu open: {mainMenu.startMenuOpen}, canvas {(mainMenu.MainMenuCanvas.enabled ? "shown" : "hidden")}, " +
    $"game paused: {PauseManager.paused}, loader scene unloaded: {!SceneManager.GetSceneByName(Scenes.Loader).IsValid()}");
media.StopAsync().GetAwaiter().GetResult();
return MenuShown() ? 0 : 1;
