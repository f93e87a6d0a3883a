// The example host's scene: the objects and fields that the game's scene file and prefabs would hold,
// built out of src/'s classes. Objects have no art: a name and a place are all they need.
using System.Collections.Generic;
using System.Reflection;
using Archive;
using BeforeBigBang;
using GameControl;
using Shop;
using SkyObjects;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps handles on the built objects that a caller of Load may reach directly, set while Build
/// runs.
/// </summary>
public class Scene
{
    public GameManager GameManager;
    public GameObject MainCanvas;
    public Transform Grid;
    public Transform PalletButtons;
    public Button Explode;
    public ShopUI ShopUI;
    public Button ShopToggle;
    public Button ExpandGrid;
    public GameObject ShopPage;
    public Transform ShopItems;
    public TextMeshProUGUI Money;
    public Transform StardustPoint;
    public GameObject AfterExplosion;
    public Button IntoStardust;
    public Button Archive;
    public GameObject NamePrompt;
    public TMP_InputField NameField;
    public Button Confirm;
    public Button Cancel;
    public Button OpenArchive;
    public Button Back;
    public GameObject ArchivePage;
    public TextMeshProUGUI NameLabel;
    public Transform Shelf;
    public PrimalBox PrimalBox;

    /// <summary>Loads the scene in place of any other; its first frame is still to run.</summary>
    public static Scene Load()
    {
        var scene = new Scene();
        // Build runs inside Engine.Load, so no Awake runs until the whole tree exists and every
        // field set by Add is in place.
        Engine.Load(scene.Build);
        return scene;
    }

    private void Build()
    {
        // The camera sits 20 units above the origin, so a screen point (x, y) maps to the world's
        // (x, z).
        Add<Camera>(Make("Main Camera", null, 0, 20, 0));
        int starsLayer = LayerMask.NameToLayer("StarsLayer");

        var prefabs = Make("Prefabs", null);
        // The prefab root is inactive, so the templates under it run no frames and stay out of
        // Show's listing.
        prefabs.SetActive(false);
        var line = Make("Tracking line", prefabs);
        Add<LineRenderer>(line);
        var trackingLine = Add<TrackingLine>(line);
        var star = Make("Star", prefabs);
        star.layer = starsLayer;
        // Damping of 1.5 scales the velocity by 1/(1 + 1.5·0.02) ≈ 0.971 each frame. After 50
        // frames (1 s) about 23% of it is left.
        Add<Rigidbody>(star, "linearDamping", 1.5f);
        Add<Star>(star);
        // Starts disabled, so this component gets no Start or Update until something enables it.
        Add<ConnectToClosestStars>(star, "_trackingLinePrefab", trackingLine).enabled = false;
        var gunpowder = Make("Gunpowder", prefabs);
        gunpowder.layer = starsLayer;
        Add<Rigidbody>(gunpowder, "linearDamping", 1.5f);
        Add<Gunpowder>(gunpowder);
        var tripleStar = Make("Triple star", prefabs);
        tripleStar.layer = starsLayer;
        Add<Rigidbody>(tripleStar, "linearDamping", 1.5f);
        Add<Star>(tripleStar);
        var bodies = new List<Transform>();
        // Three child bodies, each with its own Rigidbody and no damping. They go to TripleBody as
        // a list.
        for (int i = 1; i <= 3; i++)
        {
            var body = Make("Body " + i, tripleStar);
            body.layer = starsLayer;
            Add<Rigidbody>(body);
            bodies.Add(body.transform);
        }
        Add<TripleBody>(tripleStar, "bodies", bodies);
        var stardust = Add<ParticleMove>(Make("Stardust", prefabs));
        var archived = Make("Archived constellation", prefabs);
        // Arguments run left to right, so Inspect, Name and Contents become children 0, 1 and 2 of
        // the template.
        var archivedPrefab = Add<ArchivedConstellationButton>(archived, "_clickable", Button("Inspect", archived),
            "_constellationName", Text("Name", archived), "_contentsParent", Make("Contents", archived).transform);

        // Star and Gunpowder are free and owned from the start. Triple star costs 150 and starts
        // unbought.
        var catalogue = ScriptableObject.CreateInstance<ShopItemScriptable>();
        catalogue.shopItems = new List<ShopItem>
        {
            new ShopItem { Name = "Star", Price = 0, IsPurchased = true, SkyObj = star },
            new ShopItem { Name = "Gunpowder", Price = 0, IsPurchased = true, SkyObj = gunpowder },
            new ShopItem { Name = "Triple star", Price = 150, SkyObj = tripleStar },
        };

        var captureBox = Make("Capture box", null);
        PrimalBox = Add<PrimalBox>(Make("PrimalBox", captureBox), "ScatteredParticles", stardust);
        // The point at (12, 0, -6) is handed to GameManager as archiveAnimationEndPos.
        var archiveEnd = Make("Archive end point", null, 12, 0, -6);

        MainCanvas = Make("Main Canvas", null);
        var explosion = Make("ExplosionUI", MainCanvas);
        var placer = Make("BodyPlacer", explosion);
        Grid = Make("Grid", placer).transform;
        var palletObject = Make("Pallet", explosion, -10, -8);
        PalletButtons = Make("Pallet buttons", palletObject).transform;
        var pallet = Add<Pallet>(palletObject, "gunpowder", gunpowder, "container", PalletButtons.gameObject,
            "buttonPrefab", Button("Pallet button", palletObject));
        // The GridLayoutGroup is added in place and passed as the value of gridLayout.
        var bodyPlacer = Add<BodyPlacer>(placer, "gridLayout", Add<GridLayoutGroup>(placer), "container", Grid.gameObject,
            "placeButtonPrefab", Button("Cell", placer), "LockedButton", Button("Locked cell", placer), "pallet", pallet);
        Explode = Button("Explode", explosion);
        var explosionUI = Add<ExplosionUI>(explosion, "bodyPlacer", bodyPlacer, "pallet", pallet, "explodeButton", Explode);

        var shop = Make("ShopUI", MainCanvas);
        ShopToggle = Button("Shop", shop);
        var moneyObject = Make("MoneyDisplay", shop);
        Money = Text("Money", moneyObject);
        // This point at (8, 0, 6) is the one MoneyDisplay exposes as StardustTransform.
        StardustPoint = Make("Stardust point", moneyObject, 8, 0, 6).transform;
        var moneyDisplay = Add<MoneyDisplay>(moneyObject, "moneyText", Money, "stardustTransform", StardustPoint);
        ExpandGrid = Button("Expand grid", shop);
        ShopPage = Make("Shop page", shop);
        ShopItems = Make("Shop items", ShopPage, 10, -8).transform;
        var item = Make("Shop item", ShopPage);
        var itemButton = Add<ShopItemButton>(item, "clickable", Button("Select", item), "itemName", Text("Name", item),
            "itemPrice", Text("Price", item), "purchase", Button("Purchase", item));
        // Children run Select 0, Name 1, Price 2, Purchase 3, so this hides the Purchase button in
        // the template.
        item.transform.GetChild(3).gameObject.SetActive(false);
        ShopUI = Add<ShopUI>(shop, "toggleShopButton", ShopToggle, "moneyDisplay", moneyDisplay, "gridExpandButton", ExpandGrid,
            "shopItemButtonPrefab", itemButton, "shopListContainer", ShopItems.gameObject, "shopListPage", ShopPage);

        AfterExplosion = Make("AfterExplosionUI", MainCanvas);
        // The after-explosion panel and its name prompt both start hidden.
        AfterExplosion.SetActive(false);
        IntoStardust = Button("Into stardust", AfterExplosion);
        Archive = Button("Archive", AfterExplosion);
        NamePrompt = Make("Name prompt", AfterExplosion);
        NamePrompt.SetActive(false);
        NameField = Add<TMP_InputField>(Make("Name field", NamePrompt));
        Confirm = Button("Confirm", NamePrompt);
        Cancel = Button("Cancel", NamePrompt);
        var afterExplosionUI = Add<AfterExplosionUI>(AfterExplosion, "_intoStardustButton", IntoStardust, "_archiveButton", Archive,
            "_archiveCancelButton", Cancel, "_archiveConfirmParent", NamePrompt, "_archiveNameField", NameField,
            "_archiveConfirmButton", Confirm);

        var archiveCanvas = Make("Archive Canvas", null);
        var archive = Make("ArchiveUI", archiveCanvas);
        OpenArchive = Button("Open archive", archive);
        ArchivePage = Make("Archive page", archive);
        Back = Button("Back", ArchivePage);
        NameLabel = Text("Name label", ArchivePage);
        NameLabel.text = "Archive";
        // The shelf at (12, 0, 0) is the list container for archived constellations.
        Shelf = Make("Shelf", ArchivePage, 12, 0, 0).transform;
        var archiveUI = Add<ArchiveUI>(archive, "_openArchiveButton", OpenArchive, "_goBackButton", Back,
            "_archivedConstellationButtonPrefab", archivedPrefab, "_archivedListContainer", Shelf, "_archivedPage", ArchivePage,
            "_inspectParent", Make("Inspect", ArchivePage).transform, "_nameLabel", NameLabel);

        // GameManager is built last so that every object it refers to already exists.
        GameManager = Add<GameManager>(Make("GameManager", null), "_mainCanvas", MainCanvas, "_archiveButton", OpenArchive.gameObject,
            "ExpUI", explosionUI, "ShopUI", ShopUI, "AfterExplosionUI", afterExplosionUI, "ArchiveUI", archiveUI,
            "shopItems", catalogue, "primalBox", PrimalBox, "captureBox", captureBox.transform,
            "archiveAnimationEndPos", archiveEnd.transform);
    }

    /// <summary>
    /// With a null parent the object is a root, and its local position is its world position.
    /// Passing false keeps the given values local.
    /// </summary>
    private static GameObject Make(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent?.transform, false);
        gameObject.transform.localPosition = new Vector3(x, y, z);
        return gameObject;
    }

    /// <summary>Adds a component and sets its serialized fields, given as name and value pairs.</summary>
    private static T Add<T>(GameObject gameObject, params object[] fields) where T : Component
    {
        var component = gameObject.AddComponent<T>();
        // Pairs are read two at a time: fields[i] is a name and fields[i + 1] its value. An odd
        // count runs past the array's end.
        for (int i = 0; i < fields.Length; i += 2)
        {
            FieldInfo field = null;
            // GetField does not return private fields declared on a base class, so the walk climbs
            // base types. A name found nowhere ends the walk at a null type and throws.
            for (var type = typeof(T); field == null; type = type.BaseType)
                field = type.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A value whose type does not fit the field throws here.
            field.SetValue(component, fields[i + 1]);
        }
        return component;
    }

    private static Button Button(string name, GameObject parent) => Add<Button>(Make(name, parent));

    private static TextMeshProUGUI Text(string name, GameObject parent) => Add<TextMeshProUGUI>(Make(name, parent));
}
