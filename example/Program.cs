// Plays the engine's part: builds the level as its scene holds it, runs one second of frames,
// prints what the scene shows, then clicks the buttons named on standard input.
// Usage: dotnet run --project example [-- BIKE]
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// Sets up the objects in the order the scripts need them, then plays the scene. The menu and
// camera holder carry the tags the bike looks up in Start. The bike prefabs leave the scene before
// the level bike is built. The promo and share behaviours get their fields before the first frame
// runs their Start. After the frames, only the console loop drives the game, calling straight into
// ShareGame and Full_ads.
if (args.Length > 0)
{
    // int.Parse throws on an argument that is not a number; the level bike's showSelectedBike
    // reads this key.
    PlayerPrefs.SetInt("selectedBike", int.Parse(args[0]));
}

new GameObject("game menu") { tag = "gamemnu" }.AddComponent<SceneConrtoller>();
var followCam = new GameObject("camera holder") { tag = "cameholder" }.AddComponent<tk2dTileMapDemoFollowCam>();

var prefabs = new[] { Bike("bike1", 1), Bike("bike2", 2), Bike("bike3", 3) };
foreach (var prefab in prefabs)
{
    // Outside the scene, Engine.Frame gives these copies no Start or Update, but they stay
    // reachable through the level bike's fields.
    Engine.scene.Remove(prefab.gameObject);
}
var levelBike = Bike("bike", 1);
levelBike.bike1 = prefabs[0].gameObject;
levelBike.bike2 = prefabs[1].gameObject;
levelBike.bike3 = prefabs[2].gameObject;

var ads = new GameObject("promo").AddComponent<Full_ads>();
var panel = new GameObject("promo panel");
panel.SetActive(false);
// Set writes private fields by reflection; a misspelt field name makes GetField give null, and
// SetValue then throws.
Set(ads, "Panel_body", panel);
Set(ads, "ChanceToShow", 50);
Set(ads, "GameURL", "https://store.example/apps/bike-race");

var share = new GameObject("share").AddComponent<ShareGame>();
share.btnShareIcon = Row();
share.btnShareIcon2 = Row();
var games = new[] { "truck", "racer", "jumper", "runner", "boat" };
// Five icons serve rows of four buttons, so which icons show depends on where ShareGame starts the
// row.
share.sprAndroid = games.Select(game => new Sprite { name = game }).ToArray();
// Both systems get the same sprites, so the printout does not depend on which one ShareGame picks.
share.sprIOS = share.sprAndroid;
share.urlAndroid = games.Select(game => "https://play.example/apps/" + game).ToArray();
share.urlIOS = games.Select(game => "https://apps.example/app/" + game).ToArray();

// Fifty frames of Time.deltaTime 0.02 advance Time.time by one second.
for (int frame = 0; frame < 50; frame++)
{
    Engine.Frame();
}

// The prefabs are no longer in the scene, so only the level bike or a bike spawned in its place
// can be found here.
var bikes = UnityEngine.Object.FindObjectsOfType<BikeController>();
Console.WriteLine(bikes.Length > 0 ? "bike: " + bikes[0].gameObject.name : "bike: removed by the bundle check");
// With no target set, the null-conditional prints an empty name.
Console.WriteLine("follow cam target: " + followCam.target?.gameObject.name);
Console.WriteLine("promo panel: " + (panel.activeSelf ? "shows" : "hidden"));
Console.WriteLine("share row 1: " + string.Join(" ", share.btnShareIcon.Select(button => button.image.sprite.name)));
Console.WriteLine("share row 2: " + string.Join(" ", share.btnShareIcon2.Select(button => button.image.sprite.name)));

string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Slots 0 to 3 match the four buttons of a row.
    if (words.Length == 2 && words[0] == "share" && int.TryParse(words[1], out int slot) && slot >= 0 && slot <= 3)
    {
        share.btnShare(slot);
    }
    else if (words.Length == 1 && words[0] == "go")
    {
        ads.OnClick_Go_Game();
    }
    else
    {
        Console.WriteLine("usage: share N (N 0 to 3) | go");
        // Skips the report, since nothing was clicked.
        continue;
    }
    // If the click opened no link, this repeats the previous one, or prints nothing before any.
    Console.WriteLine("opened " + Application.lastOpenedURL);
}

static BikeController Bike(string name, int number)
{
    var bikeObject = new GameObject(name);
    var bike = bikeObject.AddComponent<BikeController>();
    bike.myBikeNumber = number;
    bike.bikeBody = bikeObject.AddComponent<Rigidbody2D>();
    bike.pider = bikeObject.AddComponent<HingeJoint2D>();
    bike.backTire = new GameObject(name + " back tire").AddComponent<HingeJoint2D>();
    bike.backTire.gameObject.AddComponent<Rigidbody2D>();
    bike.groundChecker = new GameObject(name + " sensor").AddComponent<CheckForGround>();
    bikeObject.AddComponent<AudioSource>();
    bike.freeSpinSound = new AudioClip { name = "free spin" };
    bike.ridingSound = new AudioClip { name = "riding" };
    bike.fallingSound = new AudioClip { name = "falling" };
    return bike;
}

static Button[] Row() => Enumerable.Range(0, 4).Select(slot =>
{
    var button = new GameObject("share " + slot).AddComponent<Button>();
    button.gameObject.AddComponent<Image>();
    return button;
}).ToArray();

static void Set(object target, string field, object value) =>
    target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
